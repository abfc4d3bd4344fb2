/*
 * Gives each child fragment a random starting velocity once, then each frame sets all of them to
 * one shared colour. That colour pulses between a fixed base colour and a brighter shade.
 */
using UnityEngine;

public class CubeFractured : MonoBehaviour
{
	private float timer;
	private int timerDirection;
	private float adder;

	private int red, green, blue;
	private float r, g, b;
	void Start()
	{
		timer = 0;
		timerDirection = 1;
		adder = 0;

		red = 226;
		green = 213;
		blue = 255;
		r = red / 255f;
		g = green / 255f;
		b = blue / 255f;

		SetFragmentsVelocities();
	}

	// Update is called once per frame
	void Update()
	{
		UpdateColor();
	}

	void SetFragmentsVelocities()
	{
		foreach (Transform child in transform)
		{
			float velocityX;
			float maxSpeed = 10;

			// Each velocity component is uniform in [−5, 5) because Random.value is in [0, 1].
			velocityX = (Random.value - .5f) * maxSpeed;
			float velocityY = (Random.value - .5f) * maxSpeed;
			child.gameObject.GetComponent<Rigidbody2D>().velocity = new Vector2(velocityX, velocityY);
		}
	}

	void UpdateColor()
	{
		adder = Time.deltaTime * 5;
		// Timer ping-pongs at 5 per second between about 0 and 1, reversing once it passes either
		// end.
		if (timer >= 1)
		{
			timerDirection = -1;
		}
		else if (timer <= 0)
		{
			timerDirection = 1;
		}
		adder *= timerDirection;
		timer += adder;

		// Moves each channel from its base toward white, overshooting by 1.2. For red at timer
		// 0.5: (1 − 0.886) × 0.6 + 0.886 ≈ 0.955.
		float rx = (1f - r) * 1.2f * timer + r;
		float ry = (1f - g) * 1.2f * timer + g;
		float rz = (1f - b) * 1.2f * timer + b;

		Color color = new Color(rx, ry, rz);
		foreach (Transform child in transform)
		{
			child.gameObject.GetComponent<SpriteRenderer>().color = color;
		}
	}
}
