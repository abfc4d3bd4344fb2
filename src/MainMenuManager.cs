/*
 * Runs the main menu. It sets a 960x540 window, waits three seconds, fades the canvas in and
 * flashes the white overlay, then blinks the start prompt. Once the flash-out ends, Space or
 * Return starts the exit: the prompt blinks faster for one second, the overlay slides in, the
 * start time is recorded in Data and sceneToLoad is loaded. Holding 0 and pressing a world digit
 * skips ahead to that world. The flags pressStartEffect, isPressStartActive and pressedStart order
 * these coroutines against each other and against Update.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class MainMenuManager : MonoBehaviour {

	private bool pressStartEffect;
	private float pressStartEffectDuration;
	private float pressStartEffectTimer;
	private GameObject pressStart;
	/// <summary>
	/// Becomes true only at the end of FadeIn, after the flash-out, so Space and Return do nothing
	/// during the intro.
	/// </summary>
	private bool isPressStartActive;
	/// <summary>
	/// Set by PressedStart, so neither start path can launch it a second time.
	/// </summary>
	private bool pressedStart;
	private float pressedStartTimer;
	private GameObject canvas;
	private GameObject white;
	/// <summary>
	/// Starts as Data.GetNextScene(); the 0+digit shortcut replaces it with a world scene.
	/// </summary>
	private string sceneToLoad;
	
	private void Awake() {
		Screen.SetResolution(960, 540, false);
		// Fetched in Awake; FadeIn raises this object's CanvasGroup alpha.
		canvas = GameObject.Find("Canvas");
	}

	private void Start() {
		SetPressStartEffectVariables();
		SetWhiteVariables();
		StartCoroutine(FadeIn());
		StartCoroutine(PressStartEffect());
		isPressStartActive = false;
		sceneToLoad = Data.GetNextScene();
		
	}
	
	private void Update() {
		
		if((Input.GetKeyDown(KeyCode.Space) || Input.GetKeyDown(KeyCode.Return))) {
			if(isPressStartActive && !pressedStart) {
				StartCoroutine(PressedStart());
			}
		}
		
		// The shortcut is not gated by isPressStartActive, so it also works during the intro. For
		// example, holding 0 and pressing 2 calls EnablePowerupsUntil(2), loads GetWorld(2) and
		// stops the loop.
		if(Input.GetKey(KeyCode.Alpha0) && !pressedStart) {
			for(int i = 1; i <= Data.GetNumberOfWorlds(); i++) {
				if(Input.GetKeyDown(i.ToString())) {
					Data.EnablePowerupsUntil(i);
					sceneToLoad = Data.GetWorld(i);
					StartCoroutine(PressedStart());
					break;
				}
			}
		}
		
	}

	private void FixedUpdate() {
		
	}

	private void SetPressStartEffectVariables() {
		pressStartEffect = false;
		pressStartEffectDuration = 1f;
		// Starting the timer at the duration makes the first toggle happen as soon as
		// pressStartEffect turns true.
		pressStartEffectTimer = pressStartEffectDuration;
		pressStart = GameObject.Find("PressStart");
		// Hidden at first; the first blink toggle shows it.
		pressStart.GetComponent<Image>().enabled = false;
		pressedStart = false;
		// One second of frame time for PressedStart to count down before the slide.
		pressedStartTimer = 1f;
	}

	private void SetWhiteVariables() {
		white = GameObject.Find("branco");
	}
	
	private IEnumerator FadeIn() {
		yield return new WaitForSeconds(3f);
		white.GetComponent<WhiteInOut>().GoToPos(0f, 0f);
		// Alpha rises by half a unit per second, so going from 0 to 1 takes about two seconds.
		while(canvas.GetComponent<CanvasGroup>().alpha < 1) {
			canvas.GetComponent<CanvasGroup>().alpha += Time.deltaTime / 2f;
			yield return null;
		}
		// FlashIn is not awaited. At 16 alpha per second it finishes well inside the 0.5 s wait,
		// and FlashOut is then awaited before input is accepted.
		StartCoroutine(white.GetComponent<WhiteInOut>().FlashIn());
		yield return new WaitForSeconds(0.5f);
		pressStartEffect = true;
		yield return null;
		yield return StartCoroutine(white.GetComponent<WhiteInOut>().FlashOut());
		isPressStartActive = true;
	}
	
	private IEnumerator PressedStart() {
		// Because the timer is already at least 0.2, the prompt toggles at once and then every 0.2
		// s while pressedStartTimer runs down.
		pressStartEffectTimer = pressStartEffectDuration = 0.2f;
		pressedStart = true;
		while(pressedStartTimer > 0f) {
			pressedStartTimer -= Time.deltaTime;
			yield return null;
		}
		yield return StartCoroutine(white.GetComponent<WhiteInOut>().SmoothLeftSlideIn());
		yield return new WaitForSeconds(0.5f);
		// Recorded just before the scene load.
		Data.SetTimeSinceStart();
		SceneManager.LoadScene(sceneToLoad);
	}

	/// <summary>
	/// Blinks the prompt every pressStartEffectDuration seconds once pressStartEffect is set; the
	/// timer keeps counting before that.
	/// </summary>
	private IEnumerator PressStartEffect() {
		while(true) {
			pressStartEffectTimer += Time.deltaTime;
			if(pressStartEffect && pressStartEffectTimer >= pressStartEffectDuration) {
				pressStart.GetComponent<Image>().enabled = !pressStart.GetComponent<Image>().enabled;
				pressStartEffectTimer = 0f;
			}
			// Resumes once per physics step rather than once per frame.
			yield return new WaitForFixedUpdate();
		}
		
	}
	
}
