/*
 * Drives a rolling enemy that walks along platforms and reacts to hits. Each physics step it
 * probes for ground under both lower corners to turn at ledges, then rewrites its horizontal
 * velocity from speed. DamageProcess lowers hp, shows the damage number and shakes the camera,
 * then recolours, resizes or re-speeds the enemy depending on which powerup hit it. At zero hp,
 * DieProcess spawns a fragment object as a child and strips this object's components. The fragment
 * object later destroys this enemy's GameObject once its pieces have faded.
 */
using UnityEngine;

public class BasicEnemy : MonoBehaviour
{
	private float speed; //positive(right), negative(left)
	private float deltaSpeed; //speed * deltaTime
	/// <summary>
	/// Set in Start and used only by DamageProcess: red raises speed by up to 3, green grows scale
	/// by twice the damage fraction, and blue cuts speed by up to 80%.
	/// </summary>
	private float redSpeedFactor;
	private float greenSizeFactor;
	private float blueSlowFactor;
	private bool defeated;
	private float hp, totalhp;

	/// <summary>
	/// Powerup index of the previous hit. 0 means no hit yet, so the first hit is never doubled.
	/// </summary>
	private int lastDamagedBy;

	private Rigidbody2D rb;
	private CircleCollider2D circCol; //myCollider

	[SerializeField] private GameObject bolaFractured;
	[SerializeField] private GameObject invertSpeedCollider;
	[SerializeField] private DamagePopup damagePopup;

	private Rules rules;

	// Start is called before the first frame update
	void Start()
	{
		rules = GameObject.Find("Rules").GetComponent<Rules>();
		redSpeedFactor = 3f;
		greenSizeFactor = 2f;
		blueSlowFactor = 0.8f;

		// Start moving left, then turn toward the player if the player stands to the right.
		// Rules.player must already exist when Start runs.
		speed = -1f;
		if (rules.player.transform.position.x > transform.position.x)
			InvertSpeed();
		defeated = false;
		// Health grows with the square root of difficulty: difficulty 1 gives 100, 2 gives
		// round(141.4) = 141, and 3 gives round(173.2) = 173.
		totalhp = hp = Mathf.Round(100 * Mathf.Sqrt(Data.GetDifficulty()));
		Debug.Log(totalhp);
		lastDamagedBy = 0;

		rb = GetComponent<Rigidbody2D>();
		circCol = GetComponent<CircleCollider2D>();
	}

	// Update is called once per frame
	void Update()
	{
	}

	/// <summary>
	/// The ledge check still runs after defeat, but its turn is gated on defeated, and movement
	/// stops being driven once defeated is set.
	/// </summary>
	void FixedUpdate()
	{
		UpdateGrounded();
		if (!defeated)
			UpdateSpeed();
	}


	private void UpdateGrounded()
	{
		// Each probe is a thin box just below one side of the collider's bounds, rotated 90° so it
		// lies flat. A cast distance of 0 makes it a plain overlap test against platform layers.
		// The returned hit converts to true when a collider was found.
		bool leftGround = BoxCast(circCol.bounds.center + new Vector3(-circCol.bounds.extents.x, -(circCol.bounds.extents.y + .02f)), new Vector2(.01f, circCol.radius / 5), 90f, Vector2.down, 0f, rules.layerMaskPlatform);
		bool rightGround = BoxCast(circCol.bounds.center + new Vector3(circCol.bounds.extents.x, -(circCol.bounds.extents.y + .02f)), new Vector2(.01f, circCol.radius / 5), 90f, Vector2.down, 0f, rules.layerMaskPlatform);

		//faz a inversao ao chegar na borda da plataforma
		if ((leftGround ^ rightGround) && !defeated) //xor
		{
			// Exactly one side is over the platform, so this is a ledge. Point the speed away from
			// the empty side: left empty gives positive (right), right empty gives negative
			// (left).
			float newSpeed = speed;
			if (!leftGround)
				newSpeed = Mathf.Abs(speed);
			else if (!rightGround)
				newSpeed = -Mathf.Abs(speed);

			// Flip only when the direction really changes, so the mirrored marker collider stays
			// in step with the sign of speed.
			if (newSpeed != speed)
				InvertSpeed();
		}
	}

	private void UpdateSpeed()
	{
		//centimeter per second
		deltaSpeed = 100f * speed * Time.deltaTime;
		// The horizontal velocity is overwritten every step, while vertical velocity is kept so
		// gravity still acts. In FixedUpdate, Time.deltaTime is the fixed step, so with a 0.02 s
		// step and speed -1 the velocity is -2.
		rb.velocity = new Vector2(deltaSpeed, rb.velocity.y);
	}

	public void InvertSpeed()
	{
		speed = -speed;
		// Mirror the child collider horizontally so it faces the new direction.
		invertSpeedCollider.transform.localScale = new Vector3(invertSpeedCollider.transform.localScale.x * -1, invertSpeedCollider.transform.localScale.y);
	}

	public void DamageProcess(float damage, int powerup)
	{
		// Switching powerups between hits doubles the damage. Repeating the same powerup, or the
		// first hit, is not doubled.
		if (lastDamagedBy != powerup && lastDamagedBy != 0)
			damage *= 2;

		damagePopup.SetDamage(damage, powerup);
		// camera response
		float intensity = .1f;
		// Shake length scales with damage: 20 damage gives 0.2 s. A damage of 0 gives 0, which
		// CameraManager.StartCameraShake treats as an endless shake.
		float duration = .2f * damage / 20;
		rules.mainCamera.StartCameraShake(duration, intensity);

		hp -= damage;
		if (hp < 0)
			hp = 0;

		Color newColor = new Color(1, 1, 1);
		// Unhandled powerups (0 or 2) keep the current speed magnitude and only recolour the
		// enemy.
		float newSpeed = Mathf.Abs(speed);
		if (powerup == 1)
		{
			newColor = new Color(1, hp / totalhp, hp / totalhp);
			// Speed is set from remaining health, not added up across hits. At 50 of 100 hp:
			// colour (1, 0.5, 0.5) and speed 0.5 × 3 + 1 = 2.5.
			newSpeed = (1f - (hp / totalhp)) * redSpeedFactor + 1f;
		}
		else if (powerup == 2)
		{
			newColor = new Color(1, 1, hp / totalhp);
		}
		else if (powerup == 3)
		{
			newColor = new Color(hp / totalhp, 1, hp / totalhp);
			// Growth adds up across hits: 20 damage against 100 total hp adds 0.4 to both scale
			// axes.
			float scaleFactor = damage / totalhp * greenSizeFactor;
			transform.localScale = new Vector2(transform.localScale.x + scaleFactor, transform.localScale.y + scaleFactor);
		}
		else if (powerup == 4)
		{
			newColor = new Color(hp / totalhp, 1, 1);
			// At 50 of 100 hp: 1 − 0.5 × 0.8 = 0.6. At 0 hp the floor is 0.2.
			newSpeed = 1f - ((1f - (hp / totalhp)) * blueSlowFactor);
		}

		GetComponent<SpriteRenderer>().color = newColor;
		// Keep the walking direction and apply only the new magnitude.
		speed = Mathf.Sign(speed) * newSpeed;
		lastDamagedBy = powerup;

		if (hp == 0 && !defeated)
			DieProcess();
	}

	private void DieProcess()
	{
		defeated = true;
		// The fragments are parented to this enemy so that BallFractured can reach it through
		// transform.parent.
		Instantiate(bolaFractured, transform.position, Quaternion.identity, transform);

		Destroy(GetComponent<SpriteRenderer>());
		Destroy(GetComponent<CircleCollider2D>());
		Destroy(GetComponent<Rigidbody2D>());
		Destroy(gameObject.transform.Find("damage area").GetComponent<DamageArea>());
		// Only components are destroyed, so the GameObject and its transform remain as a holder
		// for the fragments until they fade out.
		Destroy(GetComponent<BasicEnemy>());
	}

	//getter vetor2 velocidade
	public Vector2 GetVelocity()
	{
		return rb.velocity;
	}

	//getter float velocidade x
	public float GetVelocityX()
	{
		return rb.velocity.x;
	}

	//getter float velocidade y
	public float GetVelocityY()
	{
		return rb.velocity.y;
	}

	/// <summary>
	/// Wraps Physics2D.BoxCast and draws the box at its start and end positions in the scene view.
	/// The outline is red on a hit and green otherwise, grey lines join the corners, and a yellow
	/// line marks the hit normal. It returns the same hit result.
	/// </summary>
	public RaycastHit2D BoxCast(Vector2 origen, Vector2 size, float angle, Vector2 direction, float distance, LayerMask layerMask)
	{
		RaycastHit2D raycastHit = Physics2D.BoxCast(origen, size, angle, direction, distance, layerMask);

		Vector2 p1, p2, p3, p4, p1_, p2_, p3_, p4_;

		// box parameters
		float width = size.x * .5f;
		float height = size.y * .5f;
		p1 = new Vector2(-width, height);
		p2 = new Vector2(width, height);
		p3 = new Vector2(width, -height);
		p4 = new Vector2(-width, -height);

		// Corners are built around the origin, rotated about the z axis by angle, then shifted to
		// origen, matching how Physics2D orients the box.
		Quaternion q = Quaternion.AngleAxis(angle, new Vector3(0, 0, 1));
		p1 = q * p1;
		p2 = q * p2;
		p3 = q * p3;
		p4 = q * p4;

		p1 += origen;
		p2 += origen;
		p3 += origen;
		p4 += origen;

		// end box parameters

		//  cast parameters
		Vector2 finalCast = direction.normalized * distance;
		p1_ = p1 + finalCast;
		p2_ = p2 + finalCast;
		p3_ = p3 + finalCast;
		p4_ = p4 + finalCast;
		// end cast parameters

		// default color
		Color rayColor = raycastHit ? Color.red : Color.green;

		// cast
		Debug.DrawLine(p1, p2, rayColor);
		Debug.DrawLine(p2, p3, rayColor);
		Debug.DrawLine(p3, p4, rayColor);
		Debug.DrawLine(p4, p1, rayColor);
		
		Debug.DrawLine(p1_, p2_, rayColor);
		Debug.DrawLine(p2_, p3_, rayColor);
		Debug.DrawLine(p3_, p4_, rayColor);
		Debug.DrawLine(p4_, p1_, rayColor);

		Debug.DrawLine(p1, p1_, Color.grey);
		Debug.DrawLine(p2, p2_, Color.grey);
		Debug.DrawLine(p3, p3_, Color.grey);
		Debug.DrawLine(p4, p4_, Color.grey);

		// cast hit
		if (raycastHit)
		{
			Debug.DrawLine(raycastHit.point, raycastHit.point + raycastHit.normal.normalized * .2f, Color.yellow);
		}
		// end cast hit

		return raycastHit;
	}
}
