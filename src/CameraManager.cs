/*
 * Shakes the camera by jittering its position around the spot it held at Start. StartCameraShake
 * sets a duration and intensity, and a duration of 0 means shake until stopped. Update counts the
 * elapsed time and ends the shake when it runs out. The Add/Remove methods adjust a running shake.
 */
using UnityEngine;

public class CameraManager : MonoBehaviour
{
	private bool shakeCamera;
	private bool infiniteShake;
	private float shakeDuration;
	private float shakeIntensity;
	private float shakeTimer;
	private Vector3 defaultCameraPos;

	void Start()
	{
		defaultCameraPos = transform.position;
	}

	void Update()
	{
		// A finite shake ends once its elapsed time reaches the duration.
		if (shakeTimer >= shakeDuration && !infiniteShake)
			shakeCamera = false;

		if (shakeCamera)
		{
			// Each axis gets a fresh random offset in [−intensity/2, intensity/2]: intensity 0.1
			// gives ±0.05.
			transform.position = defaultCameraPos + new Vector3(shakeIntensity * Random.value - shakeIntensity / 2, shakeIntensity * Random.value - shakeIntensity / 2, 0);
			if (!infiniteShake)
				shakeTimer += Time.deltaTime;
		}
		else
		{
			// Runs every frame while idle, so the camera is held at its starting position and
			// every shake field is reset to zero.
			StopCameraShake();
		}
	}

	public void StartCameraShake(float durationInSeconds, float intensity)
	{
		// A 0 duration marks the shake as endless. Only StopCameraShake or AddCameraShakeDuration
		// clears that flag.
		if (durationInSeconds == 0)
		{
			infiniteShake = true;
		}
		SetShakeDuration(durationInSeconds);
		SetShakeIntensity(intensity);
		shakeCamera = true;
	}

	public void AddCameraShakeIntensity(float intensity)
	{
		shakeIntensity += intensity;
		shakeCamera = true;
	}

	public void RemoveCameraShakeIntensity(float intensity)
	{
		shakeIntensity -= intensity;
		shakeCamera = true;
	}

	public void AddCameraShakeDuration(float durationInSeconds)
	{
		infiniteShake = false;
		shakeDuration += durationInSeconds;
		shakeCamera = true;
	}

	public void StopCameraShake()
	{
		SetCameraPositionToDefault();
		SetShakeDuration(0);
		SetShakeIntensity(0);
		shakeCamera = false;
		infiniteShake = false;
		shakeTimer = 0;
	}

	private void SetShakeDuration(float duration)
	{
		this.shakeDuration = duration;
	}

	private void SetShakeIntensity(float intensity)
	{
		this.shakeIntensity = intensity;
	}

	private void SetCameraPositionToDefault()
	{
		transform.position = defaultCameraPos;
	}
}
