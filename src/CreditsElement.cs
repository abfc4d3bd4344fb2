/*
 * Scrolls one credits image upward by 0.5 local units per physics step, fades it out once it
 * passes local y 230, then destroys it. fadeOut steps from 0 to 1 to 2, so the fade coroutine
 * starts only once. An element marked by SetAsLast tells the EndScreenManager to begin its fade
 * when its own fade ends.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class CreditsElement : MonoBehaviour
{
    private float speed = 0.5f;
    private int fadeOut;
    private bool isLast;
    // Start is called before the first frame update
    void Start()
    {
        transform.localScale = new Vector3(1, 1);
        fadeOut = 0;
        isLast = false;
    }

    // Update is called once per frame
    void Update()
    {
        if ( transform.localPosition.y > 230f && fadeOut == 0 )
        {
            fadeOut = 1;
        }
        if ( fadeOut == 1 )
        {
            fadeOut = 2;
            StartCoroutine(FadeOutDestroy() );
        }
    }

    void FixedUpdate()
    {
        transform.localPosition += new Vector3(0f, speed);
    }

    IEnumerator FadeOutDestroy()
    {
        while ( GetComponent<Image>().color.a > 0f )
        {
            Color c = GetComponent<Image>().color;
            // Alpha drops by 1 per second, so a fully opaque image fades in about 1 s.
            GetComponent<Image>().color = new Color(c.r, c.g, c.b, c.a - Time.deltaTime);
            yield return null;
        }

        yield return null;

        if ( isLast )
        {
            FindObjectOfType<EndScreenManager>().StartFadeOut();
        }

        Debug.Log("name: " + this.name + " // isLast: " + isLast);

        Destroy(this.gameObject);
    }

    public void SetAsLast()
    {
        isLast = true;
    }
}
