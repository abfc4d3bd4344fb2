/*
 * Child trigger that turns its parent BasicEnemy around when it overlaps something on layer 6 or
 * tagged "Enemy". The physics callback only raises a flag; the next Update does the turn and
 * restarts a 0.1 s cooldown. A lasting overlap therefore flips the enemy at most once per cooldown
 * instead of every step.
 */
using UnityEngine;

public class InvertSpeedCollider : MonoBehaviour
{
    private BasicEnemy basicEnemyParent;

    float timer;
    float cooldown;

    bool onTriggerStay;

    // Start is called before the first frame update
    void Start()
    {
        basicEnemyParent = this.gameObject.GetComponentInParent<BasicEnemy>();
        timer = 0f;
        cooldown = 0.1f;
    }

    // Update is called once per frame
    void Update()
    {
        if( timer < cooldown )
        {
            timer += Time.deltaTime;
        }

        if (onTriggerStay)
        {
            basicEnemyParent.InvertSpeed();
            timer = 0f;
            onTriggerStay = false;
        }
    }
    void OnTriggerStay2D(Collider2D collision)
    {
        if ( collision.gameObject.layer == 6 || collision.gameObject.CompareTag("Enemy") )
        {

            if( timer >= cooldown )
            {
                onTriggerStay = true;
            }

        }
    }
}
