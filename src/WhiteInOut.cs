/*
 * Animates a full-screen UI Image for transitions. SmoothLeftSlide moves it along a curve in 0.5
 * s, FlashIn raises alpha to 1 in about 1/16 s, and FlashOut lowers it over about two seconds
 * before parking the image off-screen. Every animation uses unscaled time, so it still runs when
 * Time.timeScale is 0. SetAlpha clamps alpha to 0–1 and keeps the RGB. Callers run these
 * coroutines with StartCoroutine and may wait on them.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class WhiteInOut : MonoBehaviour {
	
	private Vector2 slideInStartPos;
	private Vector2 slideInEndPos;
	private Vector2 slideOutStartPos;
	private Vector2 slideOutEndPos;
	private Vector2 zeroPos;
	
	[SerializeField] private AnimationCurve sideFadeInCurve;
	[SerializeField] private AnimationCurve sideFadeOutCurve;
	
	
	private void Start() {
		
		zeroPos = new Vector2(0f, 0f);
		GetComponent<Image>().enabled = true;
		SetAlpha(0f);
		// Slide-in starts 1750 units to the right and ends at the centre; slide-out goes from the
		// centre to 1750 units left.
		slideInStartPos = new Vector2(1750f, 0f);
		slideInEndPos = zeroPos;
		slideOutStartPos = zeroPos;
		slideOutEndPos = new Vector2(-1750f, 0f);
		
	}

	public IEnumerator SmoothLeftSlide(Vector2 slideStartPos, Vector2 slideEndPos, AnimationCurve sideFadeCurve) {
		float elapsedTime = 0f;
		float desiredDuration = 0.5f;
		SetAlpha(1f);
			
		SetAnchPos(slideStartPos);
		
		// Assumes the end lies to the left of the start. The loop stops once x is within 1 unit of
		// the end, and the line below snaps x to it.
		while(GetAnchPos().x - 1f > slideEndPos.x) {
			elapsedTime += Time.unscaledDeltaTime;
			float percentageComplete = elapsedTime / desiredDuration;
			SetAnchPos(Vector3.Lerp(slideStartPos, slideEndPos, sideFadeCurve.Evaluate(percentageComplete)));
			yield return null;
		}
		
		SetAnchPos(new Vector2(slideEndPos.x, GetAnchPos().y));
		
	}

	public IEnumerator SmoothLeftSlideIn() {
		yield return StartCoroutine(SmoothLeftSlide(slideInStartPos, slideInEndPos, sideFadeInCurve));
	}

	public IEnumerator SmoothLeftSlideOut() {
		yield return StartCoroutine(SmoothLeftSlide(slideOutStartPos, slideOutEndPos, sideFadeOutCurve));
	}

	public IEnumerator FlashIn() {
		GoToPos(zeroPos);
		SetAlpha(0f);
		while(GetAlpha() < 1f) {
			// Sixteen alpha per second, so opaque after about 1/16 s.
			SetAlpha(GetAlpha() + Time.unscaledDeltaTime * 16f);
			if(GetAlpha() >= 1f) {
				SetAlpha(1f);
			}
			yield return null;
		}
	}

	public IEnumerator FlashOut() {
		GoToPos(zeroPos);
		SetAlpha(1f);
		while(GetAlpha() > 0f) {
			// Half an alpha per second, so about two seconds to fully clear.
			SetAlpha(GetAlpha() - Time.unscaledDeltaTime / 2f);
			if(GetAlpha() < 0f) {
				SetAlpha(0f);
			}
			yield return null;
		}
		// Parks the image off-screen right, where SmoothLeftSlideIn starts.
		GoToPos(slideInStartPos);
	}

	public Vector2 GetAnchPos() {
		return GetComponent<RectTransform>().anchoredPosition;
	}
	
	public void SetAnchPos(Vector2 anchPos) {
		GetComponent<RectTransform>().anchoredPosition = anchPos;
	}
	
	public void GoToPos(Vector2 pos) {
		GetComponent<RectTransform>().anchoredPosition = pos;
	}
	
	public void GoToPos(float x, float y) {
		GetComponent<RectTransform>().anchoredPosition = new Vector2(x, y);
	}

	private float GetAlpha() {
		return GetComponent<Image>().color.a;
	}

	private void SetAlpha(float alpha) {
		if(alpha > 1) {
			alpha = 1;
		} else if(alpha < 0) {
			alpha = 0;
		}
		GetComponent<Image>().color = new Color(GetComponent<Image>().color.r, GetComponent<Image>().color.g, GetComponent<Image>().color.b, alpha);
	}

	public void SetColor(int c) {
		// 1 gives white and 0 gives black, both keeping the current alpha; other values change
		// nothing.
		if(c == 1) {
			GetComponent<Image>().color = new Color(1f, 1f, 1f, GetAlpha());
		} else if (c == 0) {
			GetComponent<Image>().color = new Color(0f, 0f, 0f, GetAlpha());
		}
	}

}
