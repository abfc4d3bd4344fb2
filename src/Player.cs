/*
 * A 2D player controller. Update reads the arrows and Space, runs the ground and jump checks, and
 * caps the fall speed; FixedUpdate turns those flags into velocity. Horizontal speed ramps up over
 * four physics steps and is divided down by drag when there is no input. A jump holds a fixed
 * upward velocity for up to 0.15 s while Space stays held. A Space press in the air is buffered
 * for 0.12 s, so a jump still fires on landing. Holding Q, R, E or W with the matching
 * Data.powerups entry on keeps an ordered powerup list, and its first entry selects the colour
 * tween for the sprite and the trail.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Player : MonoBehaviour {
	
	[SerializeField] private GameObject cuboFractured;
	[SerializeField] private GameObject trail;
	
	/// <summary>
	/// Top horizontal speed; the ramp formula reaches it after four steps.
	/// </summary>
	private float speed = 4f;
	private bool rightArrow;
	private bool leftArrow;
	private bool jump;
	private bool isJumpActive;
	private bool isPreJumpActive;
	/// <summary>
	/// Seconds the upward velocity keeps being reapplied after a launch.
	/// </summary>
	private float maxJumpDuration;
	private float jumpDuration;
	private float jumpMultiplier;
	/// <summary>
	/// Window in seconds during which an airborne Space press still causes a jump on landing.
	/// </summary>
	private float maxPreJumpDelay;
	private float preJumpDuration;
	public bool[] activePowerup = new bool[5];
	/// <summary>
	/// Keeps the order in which powerup keys were pressed. Entry 0 is the oldest key still held,
	/// and it decides the colour and GetActivePowerupNumber.
	/// </summary>
	public List<int> activePowerupList = new List<int>();
	/// <summary>
	/// keyCodes[i - 1] is the key for powerup i: Q is 1, R is 2, E is 3 and W is 4.
	/// </summary>
	private KeyCode[] keyCodes = {KeyCode.Q, KeyCode.R, KeyCode.E, KeyCode.W};
	
	public Rigidbody2D rb;
	private BoxCollider2D boxCollider;
	private float fallSpeedLimit;
	private float airDrag;
	private float groundDrag;
	/// <summary>
	/// Signed tick counter. It gains +1 each physics step moving right and -1 moving left, is
	/// clamped to ±4, and resets to 0 on reversal or when there is no input.
	/// </summary>
	private float lastMovementDirection;
	private bool grounded;
	/// <summary>
	/// Stays false until Activate; Update then returns early and reads no input.
	/// </summary>
	private bool active;
	/// <summary>
	/// True while ChangeColor runs; the powerup keys are not re-read during the tween.
	/// </summary>
	private bool changingColor;
	private Gradient[] trailGradient;
	private Rules rules;
	
	private void Start() {
		
		// Portal identifies the player by comparing names with rules.player.name.
		name = "player";
		rules = GameObject.Find("Rules").GetComponent<Rules>();
		rightArrow = false;
		leftArrow = false;
		jump = false;
		isJumpActive = false;
		isPreJumpActive = false;
		maxJumpDuration = 0.15f;
		jumpDuration = maxJumpDuration;
		maxPreJumpDelay = 0.12f;
		preJumpDuration = maxPreJumpDelay;
		jumpMultiplier = 600f;
		fallSpeedLimit = 15f;
		airDrag = 1f;
		groundDrag = 10f;
		rb = GetComponent<Rigidbody2D>();
		boxCollider = GetComponent<BoxCollider2D>();
		grounded = false;
		changingColor = false;

		//*** START OF CHANGING-COLOR SECTION ***//
		DefineTrailColors();
		//*** END OF CHANGING-COLOR SECTION ***//
		
	}
	
	private void Update() {
		
		if(!active) {
			return;
		}
		
		rightArrow = Input.GetKey(KeyCode.RightArrow);
		leftArrow = Input.GetKey(KeyCode.LeftArrow);
		
		
		
		if(Input.GetKey(KeyCode.Alpha9) && Input.GetKeyDown(KeyCode.Alpha0)) {
			rules.GoToNextLevel();
		}

		
		
		//*** START OF CHANGING-COLOR SECTION ***//
		if(!changingColor) {
			// For each powerup from 1 up, a held and unlocked key inserts it and anything else
			// removes it. For example, holding R and then Q gives [2, 1] and colour 2; releasing R
			// gives [1], which starts a tween to colour 1.
			bool colorWillChange = false;
			
			for(int i = 1; i < Data.powerups.Length; i++) {
				if(Input.GetKey(keyCodes[i - 1]) && Data.powerups[i]) {
					if(ChangePowerupInList("insert", i)) {
						colorWillChange = true;
					}
				} else {
					if(ChangePowerupInList("remove", i)) {
						colorWillChange = true;
					}
				}
			}
			if(colorWillChange) {
				StartCoroutine(ChangeColor());
			}
		}
		//*** END OF CHANGING-COLOR SECTION ***//
		
		
		
		if(Input.GetKeyUp(KeyCode.Space) && isJumpActive) {
			// Letting go of Space mid-jump zeroes the vertical velocity, which gives shorter hops.
			rb.velocity = new Vector2(rb.velocity.x, 0f);
		}
		
		// Ground state is refreshed first, so this frame's jump and pre-jump checks use it.
		UpdateGrounded();
		
		CheckJump();
		CheckJumpActive();
		CheckPreJump();
		CheckPreJumpActive();
		
		LimitFallSpeed();
		
	}
	
	private void FixedUpdate() {
		
		// With no arrow or both arrows held, x velocity is divided by 1 + drag/10 each step: by 2
		// on the ground and by 1.1 in the air.
		if(!rightArrow && !leftArrow || rightArrow && leftArrow) {
			if(grounded) {
				rb.velocity = new Vector2(rb.velocity.x / (1f + groundDrag / 10f), rb.velocity.y);
			} else {
				rb.velocity = new Vector2(rb.velocity.x / (1f + airDrag / 10f), rb.velocity.y);
			}
			lastMovementDirection = 0f;
		} else {
			//gradually increase movement speed til maxTicks
			float finalSpeed = speed;
			float maxTicks = 4;
			if(rightArrow) {
				if(lastMovementDirection < 0) {
					lastMovementDirection = 0;
				}
				lastMovementDirection += 1f;
				if(lastMovementDirection > maxTicks) {
					lastMovementDirection = maxTicks;
				}
				// Speed is 5^(ticks/4) - 1. Ticks 1, 2, 3 and 4 give about 0.50, 1.24, 2.34 and 4;
				// the left branch mirrors this with negative signs.
				finalSpeed = Mathf.Pow(speed + 1, lastMovementDirection / maxTicks) - 1;
			}
			if(leftArrow) {
				if(lastMovementDirection > 0) {
					lastMovementDirection = 0;
				}
				lastMovementDirection -= 1f;
				if(lastMovementDirection < -maxTicks) {
					lastMovementDirection = -maxTicks;
				}
				finalSpeed = -Mathf.Pow(speed + 1, Mathf.Abs(lastMovementDirection / maxTicks)) + 1;
			}
			Debug.Log("ispeed: " + finalSpeed);
			// Scaled by 100 × Time.deltaTime; with a 0.02 s step this doubles finalSpeed, so top
			// speed is 8 units per second.
			rb.velocity = new Vector2(finalSpeed * 100f * Time.deltaTime, rb.velocity.y);
		}
		
		// A pending jump launches only on the ground. After that, while isJumpActive holds, upward
		// velocity is reapplied until jumpDuration reaches 0 (600 × 0.02 = 12 with a 0.02 s step).
		// The flag then clears once the player stops rising.
		if(jump && grounded) {
			Jump();
		} else if(isJumpActive) {
			if(jumpDuration > 0f) {
				jumpDuration -= Time.deltaTime;
				rb.velocity = new Vector2(rb.velocity.x, jumpMultiplier * Time.deltaTime);
			} else {
				jumpDuration = 0f;
				if(rb.velocity.y <= 0f) {
					isJumpActive = false;
				}
			}
		}

		
		
		//*** START OF IS-PRE-JUMP-SECTION ***//
		if(isPreJumpActive) {
			// When the 0.12 s buffer runs out, the flag clears, so a landing after that does not
			// jump.
			if(preJumpDuration > 0f) {
				preJumpDuration -= Time.deltaTime;
			} else {
				preJumpDuration = 0f;
				isPreJumpActive = false;
			}
			Debug.Log("preJumpDuration: " + preJumpDuration);
		}
		//*** END OF IS-PRE-JUMP-SECTION ***//
		
	}
	
	//*** START OF CHANGING-COLOR SECTION ***//
	private bool ChangePowerupInList(string command, int powerupNumber) {
		bool changesmade = false;
		if(command == "remove" && activePowerupList.Contains(powerupNumber)) {
			int j = 0;
			while(j < activePowerupList.Count && !changesmade) {
				if(activePowerupList[j] == powerupNumber) {
					activePowerupList.RemoveAt(j);
					changesmade = true;
				} else {
					j++;
				}
			}
		} else if(command == "insert" && !activePowerupList.Contains(powerupNumber)) {
			activePowerupList.Add(powerupNumber);
			changesmade = true;
		}
		
		if(changesmade) {
			//debug
			string debugString = "";
			foreach(int powerup in activePowerupList) {
				debugString += powerup + " | ";
			}
			Debug.Log("list: {" + debugString + "}");
		}
		
		return changesmade;
	}
	
	public int GetActivePowerupNumber() {
		// 0 when no powerup is held, which is also the default colour index.
		if(activePowerupList.Count < 1) {
			return 0;
		}
		return activePowerupList[0];
	}
	//*** END OF CHANGING-COLOR SECTION ***//
	
	
	//*** START OF CHANGING-COLOR SECTION ***//
	private IEnumerator ChangeColor() {
		// Blocks the Update key scan until the tween ends.
		changingColor = true;
		int index;
		if(activePowerupList.Count > 0) {
			index = activePowerupList[0];
		} else {
			index = 0;
		}
		
		// Start colours come from keys 0 and 2 of the trail's current gradient; the gradient this
		// method writes keeps the tail colour at key 2 for the next run.
		Color startColor1 = trail.GetComponent<TrailRenderer>().colorGradient.colorKeys[0].color;
		Color startColor2 = trail.GetComponent<TrailRenderer>().colorGradient.colorKeys[2].color;
		Color targetColor1 = trailGradient[index].colorKeys[0].color;
		Color targetColor2 = trailGradient[index].colorKeys[2].color;
		
		float redDistance1 = targetColor1.r - startColor1.r;	
		float redDistance2 = targetColor2.r - startColor2.r;
		
		float greenDistance1 = targetColor1.g - startColor1.g;	
		float greenDistance2 = targetColor2.g - startColor2.g;
		
		float blueDistance1 = targetColor1.b - startColor1.b;		
		float blueDistance2 = targetColor2.b - startColor2.b;
		
		float progress = 0f;
		while(true) {
			// Progress rises ten per second, so a tween lasts about 0.1 s.
			progress += Time.deltaTime * 10f;
			if(progress > 1f) {
				progress = 1f;
			}
			
			Color tailColor = new Color(
				startColor2.r + redDistance2 * progress,
				startColor2.g + greenDistance2 * progress,
				startColor2.b + blueDistance2 * progress);
			Color headColor;
			// With a powerup active, the head takes the tail colour, so the sprite and the whole
			// trail share the powerup colour. Only index 0 tweens the head separately, toward
			// white.
			if(index != 0) {
				headColor = tailColor;
			} else {
				headColor = new Color(
					startColor1.r + redDistance1 * progress,
					startColor1.g + greenDistance1 * progress,
					startColor1.b + blueDistance1 * progress);
			}
			GetComponent<SpriteRenderer>().color = headColor;
			
			GradientColorKey[] colkey = {
				new GradientColorKey(headColor, 0f), new GradientColorKey(headColor, 0.162f),
				new GradientColorKey(tailColor, 0.776f), new GradientColorKey(tailColor, 1f) };
			GradientAlphaKey[] alphkey = { new GradientAlphaKey(1f, 0f), new GradientAlphaKey(1f, 0.162f),
				new GradientAlphaKey(1f, 0.776f), new GradientAlphaKey(0f, 1f) };
			Gradient gradient = new Gradient(){ alphaKeys = alphkey, colorKeys = colkey };
			trail.GetComponent<TrailRenderer>().colorGradient = gradient;
			
			// The loop breaks only after the frame at progress 1 is written, so the exact target
			// colours are applied.
			if(progress >= 1f) {
				break;
			}
			
			yield return null;
		}
		
		changingColor = false;
	}
	//*** END OF CHANGING-COLOR SECTION ***//
	
	
	private void UpdateGrounded() {
		bool previousGrounded = grounded;
		// Zero-distance box test just below the collider's bottom edge. The 0.01 by (width +
		// 0.005) box is turned 90°, so it lies flat and slightly wider than the collider. Only
		// platform layers count, and the hit converts to true when something overlaps.
		grounded = BoxCast(boxCollider.bounds.center + new Vector3(0, -(boxCollider.bounds.extents.y + 0.02f)), 
			new Vector2(0.01f, boxCollider.size.x + 0.005f), 90f, Vector2.down, 0f, rules.layerMaskPlatform);
		
		if(grounded != previousGrounded) {
			Debug.Log("grounded changed to :" + grounded);
		}
	}
	
	private void Jump() {
		Debug.Log("pulo");
		// Clearing jump limits each press to one launch; resetting jumpDuration restarts the 0.15
		// s hold.
		rb.velocity = new Vector2(rb.velocity.x, jumpMultiplier * Time.deltaTime);
		jumpDuration = maxJumpDuration;
		jump = false;
	}
	
	private void CheckJump() {
		// GetKeyDown is true only on the press frame, so a jump is queued only when Space goes
		// down on the ground.
		if(!jump && grounded) {
			jump = Input.GetKeyDown(KeyCode.Space);
			isJumpActive = Input.GetKeyDown(KeyCode.Space);
		}
	}
	
	private void CheckJumpActive() {
		if(isJumpActive) {
			// Ends the hold phase as soon as Space is released.
			isJumpActive = Input.GetKey(KeyCode.Space);
		}
	}
	
	
	
	//*** START OF IS-PRE-JUMP-SECTION ***//
	private void CheckPreJump() {
		if(!grounded && !isPreJumpActive) {
			// An airborne press arms the buffer and restarts its 0.12 s countdown.
			isPreJumpActive = Input.GetKeyDown(KeyCode.Space);
			if(isPreJumpActive) {
				preJumpDuration = maxPreJumpDelay;
			}
		}
	}

	private void CheckPreJumpActive() {
		// Landing while the buffer still runs queues a jump, as if Space were pressed on this
		// frame.
		if(isPreJumpActive && preJumpDuration > 0f && grounded) {
			jump = true;
			isJumpActive = true;
			isPreJumpActive = false;
		}
	}
	//*** END OF IS-PRE-JUMP-SECTION ***//

	private void LimitFallSpeed() {
		// Caps downward speed at 15 units per second.
		if(rb.velocity.y < -fallSpeedLimit) {
			rb.velocity = new Vector2(rb.velocity.x, -fallSpeedLimit);
		}
	}
	
	//*** START OF CHANGING-COLOR SECTION ***//
	private void DefineTrailColors() {
		// Builds one gradient per colour index 0 to 4, matching powerup numbers, with index 0 used
		// when none is held. Each gradient is white at the head and endColor from 0.776 on, and
		// its alpha fades to 0 at the end.
		Color[] endColor = { new Color(0.886f, 0.835f, 1f),
			Color.red,
			Color.yellow,
			Color.green,
			Color.cyan };
		trailGradient = new Gradient[endColor.Length];
		
		GradientAlphaKey[] alphkeys = { 
			new GradientAlphaKey(1f, 0f),
			new GradientAlphaKey(1f, 0.776f),
			new GradientAlphaKey(0f, 1f) };
		
		for(int i = 0; i < trailGradient.Length; i++) {
			GradientColorKey[] colkey = { 
				new GradientColorKey(Color.white, 0f), new GradientColorKey(Color.white, 0.162f),
				new GradientColorKey(endColor[i], 0.776f), new GradientColorKey(endColor[i], 1f) };
			trailGradient[i] = new Gradient(){ alphaKeys = alphkeys, colorKeys = colkey };
		}
	}
	//*** END OF CHANGING-COLOR SECTION ***//
	
	
	public void Activate() {
		active = true;
		Debug.Log("activated: " + name);
	}
	
	public void Deactivate() {
		active = false;
		Debug.Log("deactivated: " + name);
	}
	
	public GameObject Die() {
		// Deactivate comes first so no input is handled in the remaining frame. The fragments
		// prefab spawns at the player's position and is returned to the caller.
		Deactivate();
		GameObject fragments = Instantiate(cuboFractured, transform.position, Quaternion.identity);
		Destroy(gameObject);
		return fragments;
	}
	

	/// <summary>
	/// Passes the arguments straight to Physics2D.BoxCast and returns its hit. It also draws the
	/// start box, the shifted box and their links as editor debug lines: red on a hit, green
	/// otherwise, with the hit normal in yellow.
	/// </summary>
	public RaycastHit2D BoxCast(Vector2 origen, Vector2 size, float angle, Vector2 direction, float distance, LayerMask layerMask) {
		RaycastHit2D rcHit = Physics2D.BoxCast(origen, size, angle, direction, distance, layerMask);

		// Calculate half the width (w) and half the height (h).
		float w = size.x * 0.5f;
		float h = size.y * 0.5f;

		// Create variables that will hold the four corner points
		// of the rectangle before being rotated.
		Vector2 p1, p2, p3, p4;

		// Define each corner of our rectangle.        
		p1 = new Vector2(-w, h);
		p2 = new Vector2(w, h);
		p3 = new Vector2(w, -h);
		p4 = new Vector2(-w, -h);

		// Create our rotation Quaternion.
		Quaternion rotation = Quaternion.AngleAxis(angle, new Vector3(0, 0, 1));

		// Rotate each corner.
		p1 = rotation * p1;
		p2 = rotation * p2;
		p3 = rotation * p3;
		p4 = rotation * p4;

		// Move each point based on the given origin.
		p1 += origen;
		p2 += origen;
		p3 += origen;
		p4 += origen;

		// Calculate the shift vector.
		Vector2 shiftPos = direction.normalized * distance;

		// Create variables that will hole the new shifted points.
		Vector2 p1b, p2b, p3b, p4b;

		// Shift each point by a certian distance in a certian direction.
		p1b = p1 + shiftPos;
		p2b = p2 + shiftPos;
		p3b = p3 + shiftPos;
		p4b = p4 + shiftPos;

		// Calculate the color of the rays in the editor.
		Color col = (rcHit) ? Color.red : Color.green;

		// Draw out all of the rays that make up the rectangle.
		Debug.DrawLine(p1, p2, col);
		Debug.DrawLine(p2, p3, col);
		Debug.DrawLine(p3, p4, col);
		Debug.DrawLine(p4, p1, col);

		// Draw out all of the rays that make up the polygon.
		Debug.DrawLine(p1b, p2b, col);
		Debug.DrawLine(p2b, p3b, col);
		Debug.DrawLine(p3b, p4b, col);
		Debug.DrawLine(p4b, p1b, col);

		// Draw lines that connect the origin to it's shifted counter part.
		Debug.DrawLine(p1, p1b, Color.grey);
		Debug.DrawLine(p2, p2b, Color.grey);
		Debug.DrawLine(p3, p3b, Color.grey);
		Debug.DrawLine(p4, p4b, Color.grey);

		// Draw the RaycastHit2D normal by using the point and adding the normal
		// times 0.2 (or a divisable of your prefrence, used to shorten the size of the line).
		if(rcHit) {
			Debug.DrawLine(rcHit.point, rcHit.point + rcHit.normal.normalized * 0.2f, Color.yellow);
		}

		// Return the results.
		return rcHit;
	}

}
