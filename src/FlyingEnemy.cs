/*
 * Controls a ground enemy that walks left or right, turns at platform edges and reacts to power
 * hits. Start points it toward the player. Each physics step UpdateGrounded checks the ground
 * under both bottom corners and flips the direction at an edge, then UpdateSpeed writes the
 * horizontal velocity. DamageProcess lowers hp, retints the sprite by power and changes speed or
 * size. When hp reaches 0, DieProcess strips the enemy down to a fractured prefab. The speed field
 * carries the direction in its sign and the walking rate in its magnitude.
 */
using UnityEngine;
using UnityEngine.UI;

public class FlyingEnemy : MonoBehaviour
{
    /// <summary>
    /// The sign is the walking direction, negative meaning left; the magnitude is a rate
    /// multiplier, 1 at spawn.
    /// </summary>
    private float speed;
    private float deltaSpeed;

    private float redSpeedFactor;
    private float greenSizeFactor;
    private float blueSlowFactor;

    private bool defeated;
    private float hp;
    private float totalhp;
    /// <summary>
    /// Power of the previous hit, 0 until the first hit; drives the combo bonus.
    /// </summary>
    private int lastDamagedBy;


    private Rigidbody2D rb;

    private CircleCollider2D circCol;
    [SerializeField]
    private GameObject bolaFractured;
    [SerializeField]
    private GameObject invertSpeedCollider;
    [SerializeField]
    private DamagePopup damagePopup;

    private Rules rules;
    // onTrigger... damage calculations are in each powerup's script (they got different mecanics each one)
    void Start()
    {
        rules = GameObject.Find("Rules").GetComponent<Rules>();
        
        redSpeedFactor = 3f;
        greenSizeFactor = 2f;
        blueSlowFactor = .8f;
        
        speed = -1;
        // Starts walking left and turns if the player is further right, so it begins heading
        // toward the player's side.
        if (rules.player.transform.position.x > this.transform.position.x)
        {
            InvertSpeed();
        }
        
        defeated = false;
        totalhp = hp = 100f;
        lastDamagedBy = 0;

        rb = this.GetComponent<Rigidbody2D>();
        circCol = this.GetComponent<CircleCollider2D>();
    }

    // Update is called once per frame
    void Update()
    {

    }

    void FixedUpdate()
    {
        UpdateGrounded();
        
        if(!defeated)
        {
            UpdateSpeed();
        }

    }

    private void UpdateGrounded()
    {
        // Each probe is a zero-distance box cast, which acts as an overlap test. It checks a thin
        // box 0.02 below one bottom corner of the circle; turned 90 degrees, the box is radius / 5
        // wide and 0.01 tall.
        bool isLeftGrounded =
              BoxCast(circCol.bounds.center + new Vector3(-circCol.bounds.extents.x, -(circCol.bounds.extents.y + 0.02f)), // origen
              new Vector2(0.01f, circCol.radius / 5f), 90, Vector2.down, 0f, rules.layerMaskPlatform);
        
        bool isRightGrounded =
              BoxCast(circCol.bounds.center + new Vector3(circCol.bounds.extents.x, -(circCol.bounds.extents.y + 0.02f)), // origen
              new Vector2(0.01f, circCol.radius / 5f), 90, Vector2.down, 0f, rules.layerMaskPlatform);

        // Only a half-supported enemy turns; fully grounded or airborne enemies keep their
        // direction.
        if (isLeftGrounded ^ isRightGrounded  && !defeated)
        {
            float newSpeed = this.speed;
            // With no ground under the left corner the enemy has to go right, so speed becomes
            // positive; the mirror case makes it negative.
            if (!isLeftGrounded)
            {
                newSpeed = Mathf.Abs(this.speed);
            }
            else if (!isRightGrounded)
            {
                newSpeed = -1 * Mathf.Abs(this.speed);

            }
            // Flips only when the direction is wrong, so standing at an edge does not toggle it
            // every step.
            if (newSpeed != this.speed)
            {
                InvertSpeed();
            }
        }
    }

    void UpdateSpeed()
    {
        // Speed 1 at a 0.02 s step gives a horizontal velocity of 2 units per second. The vertical
        // velocity is left to physics.
        deltaSpeed = 100f * this.speed * Time.deltaTime;
        rb.velocity = new Vector2(deltaSpeed, rb.velocity.y);
    }

    public void InvertSpeed()
    {
        this.speed *= -1;

        // Mirroring the child's x scale moves its trigger to the other side together with the
        // direction change.
        invertSpeedCollider.transform.localScale = new Vector3( invertSpeedCollider.transform.localScale.x * -1, invertSpeedCollider.transform.localScale.y );
    }

    public void DamageProcess(float damage, int powerup)
    {
        // A hit from a different power than the previous nonzero one doubles damage; 10 from power
        // 3 after a power 1 hit counts as 20.
        if (lastDamagedBy != powerup && lastDamagedBy != 0)
        {
            damage *= 2f;
        }
        
        damagePopup.SetDamage(damage, powerup);
        
        float screenShakeDuration = .1f;
        // Shake intensity is 0.01 per damage point, so a 20-point hit gives 0.2.
        float screenShakeIntensity = .2f * damage / 20f;
        rules.mainCamera.StartCameraShake(screenShakeDuration, screenShakeIntensity);

        hp -= damage;
        if (hp < 0f)
        {
            hp = 0f;
        }

        Color color = new Color(1, 1, 1);
        float newSpeed = Mathf.Abs(this.speed);
        // Tint and rate come from the hp ratio after this hit, so each hit replaces the previous
        // rate rather than stacking. Powers 2 and 3, and any other value, keep the current rate;
        // values outside 1 to 4 tint white.
        if (powerup == 1)
        {
            color = new Color(1, hp / totalhp, hp / totalhp);
            // Power 1 speeds the enemy up as it weakens: at half hp the rate is 0.5 * 3 + 1 = 2.5,
            // reaching 4 at 0 hp.
            newSpeed = (1f - (hp / totalhp)) * redSpeedFactor + 1f;
        }
        else
        if (powerup == 2)
        {
            color = new Color(1, 1, hp / totalhp);
        }
        else
        if (powerup == 3)
        {
            color = new Color(hp / totalhp, 1, hp / totalhp);
            // Power 3 grows the enemy by twice the damage share; 10 damage adds 0.2 to both scale
            // axes, and growth adds up over hits.
            float deltaSize = damage / totalhp * greenSizeFactor;
            this.transform.localScale = new Vector2 (this.transform.localScale.x + deltaSize, this.transform.localScale.y + deltaSize);
        }
        else
        if (powerup == 4)
        {
            color = new Color(hp / totalhp, 1, 1);
            // Power 4 slows it: at half hp the rate is 1 - 0.5 * 0.8 = 0.6, falling to 0.2 at 0
            // hp.
            newSpeed = 1f - (1f - hp/totalhp) * blueSlowFactor;
         }

        this.GetComponent<SpriteRenderer>().color = color;
        // The sign is kept, so damage never changes the walking direction.
        this.speed = Mathf.Sign(this.speed) * newSpeed;

        lastDamagedBy = powerup;

        // The defeated check stops a second death if another hit arrives before the components are
        // gone.
        if (hp == 0f && !defeated)
        {
            DieProcess();
        }

    }

    private void DieProcess()
    {
        defeated = true;
        // The fractured prefab becomes a child of this object. The object stays in the scene while
        // its sprite, physics, damage area and this script are removed.
        Instantiate(bolaFractured, transform.position, Quaternion.identity, transform);
        Destroy(GetComponent<SpriteRenderer>());
        Destroy(GetComponent<CircleCollider2D>());
        Destroy(GetComponent<Rigidbody2D>());
        Destroy(this.gameObject.transform.Find("damage area").GetComponent<DamageArea>());
        Destroy(GetComponent<FlyingEnemy>());
    }

    public Vector2 GetVelocity()
    {
        return rb.velocity;
    }

    public float GetVelocityX()
    {
        return rb.velocity.x;
    }

    public float GetVelocityY()
    {
        return rb.velocity.y;
    }

    /// <summary>
    /// Performs a BoxCast and draws the cast box for debugging.
    /// </summary>
    /// <param name="origen">center of the box</param>
    /// <param name="size">size of the box in a Vector2(width, height).</param>
    /// <param name="angle">angle in degrees.</param>
    /// <param name="direction">direction of the ray of the BoxCast.</param>
    /// <param name="distance">distance of the ray of the BoxCast.</param>
    /// <param name="layerMask">mask with the layers wanted to hit.</param>
    /// <returns>Raycast hit variable</returns>
    public RaycastHit2D BoxCast(Vector2 origen, Vector2 size, float angle, Vector2 direction, float distance, LayerMask layerMask)
    {
        RaycastHit2D hit = Physics2D.BoxCast(origen, size, angle, direction, distance, layerMask);

        Vector2 p1, p2, p3, p4, p5, p6, p7, p8;
        float w = size.x * 0.5f;
        float h = size.y * 0.5f;
        p1 = new Vector2(-w, h);
        p2 = new Vector2(w, h);
        p3 = new Vector2(w, -h);
        p4 = new Vector2(-w, -h);

        // Corners are rotated about the box centre around the z axis before being moved to origen.
        Quaternion q = Quaternion.AngleAxis(angle, new Vector3(0, 0, 1));
        p1 = q * p1;
        p2 = q * p2;
        p3 = q * p3;
        p4 = q * p4;

        p1 += origen;
        p2 += origen;
        p3 += origen;
        p4 += origen;

        // The second box is the first shifted by the cast distance along the direction; at
        // distance 0 the two coincide.
        Vector2 realDistance = direction.normalized * distance;
        p5 = p1 + realDistance;
        p6 = p2 + realDistance;
        p7 = p3 + realDistance;
        p8 = p4 + realDistance;

        //Drawing the cast
        Color castColor = hit ? Color.red : Color.green;
        // Red outlines a hit and green a miss; grey lines join matching corners, and a short
        // yellow line marks the hit normal.
        Debug.DrawLine(p1, p2, castColor);
        Debug.DrawLine(p2, p3, castColor);
        Debug.DrawLine(p3, p4, castColor);
        Debug.DrawLine(p4, p1, castColor);

        Debug.DrawLine(p5, p6, castColor);
        Debug.DrawLine(p6, p7, castColor);
        Debug.DrawLine(p7, p8, castColor);
        Debug.DrawLine(p8, p5, castColor);

        Debug.DrawLine(p1, p5, Color.grey);
        Debug.DrawLine(p2, p6, Color.grey);
        Debug.DrawLine(p3, p7, Color.grey);
        Debug.DrawLine(p4, p8, Color.grey);
        if (hit)
        {
            Debug.DrawLine(hit.point, hit.point + hit.normal.normalized * 0.2f, Color.yellow);
        }
        return hit;
    }

}
