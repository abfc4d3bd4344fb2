/*
 * Tints an item's sprite with the power colour chosen by the parent Item. Each frame it spins the
 * sprite randomly on all three axes and flickers the tint around that colour.
 */
using UnityEngine;

public class VisualItem : MonoBehaviour
{

    Color color;

    private Rules rules;

    // Start is called before the first frame update
    void Start()
    {
        rules = GameObject.Find("Rules").GetComponent<Rules>();


        color = rules.powerupColors[this.GetComponentInParent<Item>().powerup];

        this.GetComponent<SpriteRenderer>().color = color;
    }

    // Update is called once per frame
    void Update()
    {
        // Each axis turns by a random 0 to 1000 degrees per second, chosen anew every frame.
        transform.Rotate( Time.deltaTime * 1000f * Random.value , Time.deltaTime * 1000f * Random.value , Time.deltaTime * 1000f * Random.value );
        this.GetComponent<SpriteRenderer>().color = new Color(GetNextColorForChannel(color.r), GetNextColorForChannel(color.g), GetNextColorForChannel(color.b));
    }

    float GetNextColorForChannel(float channel)
    {
        // Each channel is scaled by 0.8 to 1 and then raised by 0 to about 0.67, so a channel of 0
        // flickers between 0 and 0.67.
        return channel * (Random.value / 5f + 0.8f) + Random.value / 1.5f;
    }
}
