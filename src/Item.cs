using UnityEngine;

public class Item : MonoBehaviour
{

    public int powerup;

    private Rules rules;

    // Start is called before the first frame update
    void Start()
    {
        rules = GameObject.Find("Rules").GetComponent<Rules>();

        // powerup is clamped to the range 1 to powerupColors.Length - 1, the last colour, so 0 or a
        // negative value becomes 1.
        if ( powerup < 1 )
        {
            powerup = 1; 
        }

        if ( powerup > rules.powerupColors.Length - 1 )
        {
            powerup = rules.powerupColors.Length - 1; 
        }
    }

    // Update is called once per frame
    void Update()
    {
    }

    private void OnTriggerEnter2D(Collider2D col)
    {
        // Only a live player can collect the item, and the player is matched by name.
        if( rules.CheckPlayerAlive()&& col.gameObject.name == rules.player.name )
        {
            Debug.Log("got it");
            Destroy(this.gameObject);
        }
    }


}
