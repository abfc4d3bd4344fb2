/*
 * Keeps a sprite fully transparent for two scaled seconds, then raises its alpha by deltaTime ×
 * 0.5 each frame. Reaching full opacity takes about two seconds.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class TutorialMovement : MonoBehaviour
{
    private float fadeSpeed = 0.5f;
    private void Start()
    {
        GetComponent<SpriteRenderer>().color = new Color(1, 1, 1, 0);
        StartCoroutine(FadeIn());
    }

    private IEnumerator FadeIn()
    {
        yield return new WaitForSeconds(2f);
        // The last step can push alpha slightly past 1 before the loop stops.
        while (GetComponent<SpriteRenderer>().color.a < 1)
        {
            GetComponent<SpriteRenderer>().color = new Color(1, 1, 1, GetComponent<SpriteRenderer>().color.a + Time.deltaTime * fadeSpeed);
            yield return null;
        }
        yield return null;
    }
}
