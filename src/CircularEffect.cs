/*
 * Drives one particle from the circular spawner. It drifts diagonally down and to the right, takes
 * on the player's active power while within 2 units of the player, and follows that power's
 * movement rule until a per-power timer runs out. PowerupProcess is a per-frame coroutine that
 * picks up a new power and starts a colour fade. FixedUpdate runs PowerupEffect, which moves the
 * particle and handles the timeout back to power 0. Both paths share the changingColor flag, so no
 * new power is picked up while a fade runs. While powered, touching an object whose name contains
 * "bola" deals damage and removes the particle.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CircularEffect : MonoBehaviour
{
    /// <summary>
    /// Base drift speed, set once in Start; under power 0 the velocity eases back to (speed,
    /// -speed).
    /// </summary>
    public float speed;
    public int powerupNumber;
    private int lastPowerup;
    private float powerupTimer;

    private SpriteRenderer spriteRenderer;
    private float alphaColor;
    private float alphaRange;
    private float alphaMinimum;
    private Color firstColor;
    private bool changingColor;

    private GameObject player;
    private GameObject spawner;
    private Rigidbody2D rb;
    private bool deleted;


    void Start()
    {
        // Counted here and uncounted in DeleteThis, so each spawned particle has to leave through
        // DeleteThis.
        Data.SquareCounter.Add();
        
        spriteRenderer = this.GetComponent<SpriteRenderer>();

        rb = this.GetComponent<Rigidbody2D>();
        rb.freezeRotation = true;

        changingColor = false;

        FindPlayer();

        spawner = GameObject.Find("SpawnerCircular");

        powerupNumber = 0;
        lastPowerup = 0;
        powerupTimer = 0f;

        // The random factor lies between 0.04 and 0.10, so speed is 2 to 5 times the spawner's
        // speed; a spawner speed of 1 gives 2 to 5.
        speed = spawner.GetComponent<CircularSpawner>().speed * (0.06f * Random.value + 0.04f) * 50f;
        // Equal x and y magnitudes give a 45-degree drift down and to the right.
        rb.velocity = new Vector3(1f * speed, -1f * speed);

        SetFirstColor();
        
        StartCoroutine(PowerupProcess());
        
    }

    // Update is called once per frame
    void Update()
    {

    }

    private void FixedUpdate()
    {
        // Leaves play outside x from -50 to 20 or y from -20 to 40.
        if (transform.position.x > 20f || transform.position.y < -20f || transform.position.x < -50f || transform.position.y > 40f)
        {
            DeleteThis();
        }

        PowerupEffect();
    }

    private void OnTriggerEnter2D(Collider2D col)
    {
        // Unpowered particles pass through; the name check ignores case, so "Bola" also matches.
        if ( powerupNumber != 0 && col.gameObject.name.ToUpper().Contains("bola".ToUpper()) )
        {
            // Damage is the relative speed of the two bodies: particle (3, -3) against enemy (-1,
            // 0) differ by (4, -3), giving damage 5.
            Vector2 deltaVelocity = rb.velocity - col.GetComponent<BasicEnemy>().GetVelocity();
            float velocity = Mathf.Sqrt(Mathf.Pow(deltaVelocity.x, 2f) + Mathf.Pow(deltaVelocity.y, 2f));
            col.gameObject.GetComponent<BasicEnemy>().DamageProcess(velocity, powerupNumber);
            DeleteThis();
        }
    }

    private void DeleteThis()
    {
        // Destroy takes effect at the end of the frame, so later calls in the same frame are
        // skipped to remove the particle from the count once.
        if (deleted)
            return;
        deleted = true;
        Data.SquareCounter.Remove();
        Destroy(gameObject);
    }

    private bool ChangePowerupNumber(int index)
    {
        // The same power, a negative index or one past the end of Data.powerups leaves the state
        // unchanged; the timer is not reset here.
        if (index != powerupNumber && index < Data.powerups.Length && index >= 0)
        {
            powerupNumber = index;

            if (powerupNumber == 1)
            {
                // Power 1 gives the particle the "Attack" tag; every other power clears it.
                this.gameObject.tag = "Attack";
            }
            else
            {
                this.gameObject.tag = "Untagged";
            }

        }

        return false;
    }

    private void PowerupEffect()
    {
        if (FindPlayer())
        {
            float powerupTimeLimit = 0f;
            if (powerupNumber == 1)
            {

                powerupTimeLimit = 0.5f;

                float distance = Mathf.Sqrt(Mathf.Pow(player.transform.position.x - this.transform.position.x, 2) + Mathf.Pow(player.transform.position.y - this.transform.position.y, 2));
                // The push falls off linearly to 0 at 3 units. At 1 unit with a 0.02 s step it is
                // (3 - 1) * 0.02 * 20 = 0.8, so 80% of the player's velocity is added that step.
                // Time.deltaTime inside FixedUpdate is the fixed step.
                float deltaVelocity = (3f - distance) * Time.deltaTime * 20f;

                if (deltaVelocity < 0f)
                {
                    deltaVelocity = 0f;
                }

                rb.velocity += player.GetComponent<Rigidbody2D>().velocity * deltaVelocity;

            }
            else if (powerupNumber == 2)
            {
                // Same push rule as power 1; only the tag differs.
                powerupTimeLimit = 0.5f;

                float distance = Mathf.Sqrt(Mathf.Pow(player.transform.position.x - this.transform.position.x, 2) + Mathf.Pow(player.transform.position.y - this.transform.position.y, 2));
                float deltaVelocity = (3f - distance) * Time.deltaTime * 20f;

                if (deltaVelocity < 0f)
                {
                    deltaVelocity = 0f;
                }

                rb.velocity += player.GetComponent<Rigidbody2D>().velocity * deltaVelocity;

            }
            else if (powerupNumber == 3)
            {
                powerupTimeLimit = 0.1f;

                float powerMultiplier = (Time.deltaTime) * 20f;

                float distance = Mathf.Sqrt(Mathf.Pow(player.transform.position.x - this.transform.position.x, 2) + Mathf.Pow(player.transform.position.y - this.transform.position.y, 2));
                Vector2 speedPerDistance = this.transform.position - player.transform.position;
                // Cubing each offset component pulls hard when far and barely when close: an
                // offset of 2 gives 24 and one of 0.5 gives 0.375, before step scaling.
                Vector2 vel = new Vector2(Mathf.Pow(speedPerDistance.x, 3) , Mathf.Pow(speedPerDistance.y, 3) ) * 3f;
                // Negating the offset points the pull toward the player; dividing the old velocity
                // by 1.15 keeps about 87% of it each step.
                Vector2 deltaVelocity = ( -1f * powerMultiplier * vel ) + ( rb.velocity / 1.15f);

                // Adds up to ±1 of random jitter per axis each step.
                deltaVelocity += new Vector2(Random.value - 0.5f, Random.value - 0.5f) * 2;

                rb.velocity = deltaVelocity;
            }
            else if (powerupNumber == 4)
            {
                powerupTimeLimit = 2f;

                if (Mathf.Abs(rb.velocity.x) > 0.001f || Mathf.Abs(rb.velocity.y) > 0f)
                {
                    float multiplierSpinner = -0.1f;
                    // With a 0.02 s step each component is scaled by 1 - 0.1 * 1.6 = 0.84, so
                    // speed decays geometrically.
                    float deltaTime = Time.deltaTime * 80f;
                    float newVelocityX, newVelocityY;
                    newVelocityX = rb.velocity.x + multiplierSpinner * rb.velocity.x * deltaTime;
                    newVelocityY = rb.velocity.y + multiplierSpinner * rb.velocity.y * deltaTime;

                    // Components under 0.01 snap to zero, so the decay ends at rest.
                    if( Mathf.Abs(newVelocityX) < 0.01f )
                    {
                        newVelocityX = 0f;
                    }

                    if (Mathf.Abs(newVelocityY) < 0.01f)
                    {
                        newVelocityY = 0f;
                    }

                    rb.velocity = new Vector2(newVelocityX, newVelocityY);
                }
            }
            else if( powerupNumber == 0 )
            {
                // Power 0 eases back to the base drift and fades toward firstColor. A new fade
                // starts whenever none is running.
                GoBackToDefaultSpeed();
                if (changingColor == false)
                {
                    StartCoroutine(ChangeColor(powerupNumber));
                }
            }

          

            // The timeouts are 0.5 s for powers 1 and 2, 0.1 s for 3 and 2 s for 4.
            if (powerupTimer > powerupTimeLimit )
            {
                ChangePowerupNumber(0);
            }



            // While the player is within 2 units and has a power active, the timer is held at 0
            // and the increment below is skipped. A power therefore only times out after the
            // particle leaves that range.
            if( IsNearPlayer() && player.GetComponent<Player>().GetActivePowerupNumber() != 0)
            {

                powerupTimer = 0f;
                return;
            }
        }
        
        // Also reached when no player exists, so a powered particle still moves toward its
        // timeout.
        if( powerupNumber != 0 )
        {
            powerupTimer += Time.deltaTime;
        }
    }
    private IEnumerator PowerupProcess()
    {
        while ( true )
        {
            // Waiting for the running fade to finish keeps two colour fades from overlapping.
            if ( changingColor == false )
            {
                // Out of range, the player's power reads as 0, and 0 never triggers a change.
                int activePowerup = 0;
                if ( IsNearPlayer() )
                {
                    activePowerup = player.GetComponent<Player>().GetActivePowerupNumber();
                }

                if (activePowerup != powerupNumber && activePowerup < Data.powerups.Length && activePowerup > 0)
                {
                    ChangePowerupNumber(activePowerup);
                    StartCoroutine(ChangeColor(powerupNumber));
                }
            }

            yield return null;
        }
    }

    private bool IsNearPlayer()
    {
        // The pick-up radius is 2 units, smaller than the 3-unit push radius of powers 1 and 2.
        float range = 2f;
        if( FindPlayer() )
        {
            float xDiff = player.transform.position.x - transform.position.x;
            float yDiff = player.transform.position.y - transform.position.y;

            float distance = Mathf.Sqrt(Mathf.Pow(xDiff, 2f) + Mathf.Pow(yDiff, 2f));

            if (distance < range)
            {
                return true;
            }
        }
        return false;
    }

    private void SetFirstColor()
    {
        alphaRange = 0.5f;
        alphaMinimum = 0.25f;
        if (alphaRange + alphaMinimum > 1 || alphaMinimum + alphaRange < 0f || alphaRange < 0f || alphaMinimum < 0f )
        {
            Debug.Log("Fix \"alpha values\" for the CircularEffect.cs script");
        }
        // With these values alphaColor is dz / 20 + 0.75, where dz is the z offset from the
        // spawner; at dz = 0 it is 0.75.
        alphaColor = ( this.transform.position.z - spawner.transform.position.z ) / ( 10 / alphaRange) + ( .5f + alphaMinimum);

        float rnd = UnityEngine.Random.value * 0.5f + 0.25f;
        // Red is 1, green is 0.25 to 0.75 and blue is 0, giving a random orange-to-yellow shade.
        // At dz = 0 alpha is 0.5 - 0.75 / 4 = 0.3125; a larger dz gives a more transparent
        // particle.
        spriteRenderer.color = new Color(1f, rnd, 0.0f, 0.5f - alphaColor / 4);
        firstColor = spriteRenderer.color;
    }

    private IEnumerator ChangeColor(int index)
    {
        changingColor = true;
        // Moves alpha 80% of the way toward 1; from 0.3125 that gives 0.6875 * 0.8 + 0.3125 =
        // 0.8625.
        float opacity = (1f - firstColor.a) * (4f / 5f) + firstColor.a;
        // Indexed by power number: 0 is the particle's own colour, and powers 1 to 4 are red,
        // yellow, green and cyan. The index must lie in 0 to 4.
        Color[] c = new Color[] { firstColor, new Color(1f, 0f, 0f, opacity), new Color(1f, 1f, 0f, opacity), new Color(0f, 1f, 0f, opacity), new Color(0f, 1f, 1f, opacity) };
        // The fade starts from the colour currently shown, so it also works from a part-way tint.
        Color startColor = spriteRenderer.color;
        Color endColor = c[index];
        
        float redDistance = endColor.r - startColor.r;
        float greenDistance = endColor.g - startColor.g;
        float blueDistance = endColor.b - startColor.b;
        float alphaDistance = endColor.a - startColor.a;
        
        float progress = 0f;

        while( true )
        {
            // At 10 per second the fade takes about 0.1 s; clamping at 1 makes the last frame land
            // exactly on endColor.
            progress += Time.deltaTime * 10f;

            if ( progress > 1f )
            {
                progress = 1f;
            }

            Color newColor = new Color(startColor.r + redDistance * progress, startColor.g + greenDistance * progress,
                                   startColor.b + blueDistance * progress, startColor.a + alphaDistance * progress);

            spriteRenderer.color = newColor;

            if ( progress >= 1f )
            {
                changingColor = false;
                yield break;
            }
            yield return null;
        }
    }

    private void GoBackToDefaultSpeed()
    {
        if (powerupNumber == 0)
        {
            // The target velocity is (speed, -speed); deltaY is the gap to -speed.
            float deltaX = rb.velocity.x - speed;
            float deltaY = rb.velocity.y - - 1 * speed;

            // Each axis closes dt * 5 of its gap per step, which is 10% at 0.02 s. For example, vx
            // 10 with speed 4 becomes 10 - 0.6 = 9.4; there is no overshoot while dt * 5 stays
            // below 1.
            float multiplier = Time.deltaTime * 5f;
            
            deltaX = Mathf.Abs(deltaX) * multiplier;
            deltaY = Mathf.Abs(deltaY) * multiplier;

            if( rb.velocity.x > speed )
            {
                rb.velocity -= new Vector2(deltaX, 0);
            }
            else if (rb.velocity.x < speed)
            {
                rb.velocity += new Vector2(deltaX, 0);
            }
            if (rb.velocity.y > -1 * speed)
            {
                rb.velocity -= new Vector2(0, deltaY);
            }
            else if (rb.velocity.y < -1 * speed)
            {
                rb.velocity += new Vector2(0, deltaY);
            }
        }
    }

    private bool FindPlayer()
    {
        // The name lookup runs only while no player is cached. Unity's null check also treats a
        // destroyed player as missing, so a replacement object named "player" is picked up.
        if( !player)
        {
            player = GameObject.Find("player");
        }

        if ( !player )
        {
            return false;
        }
        return true;
    }
}
