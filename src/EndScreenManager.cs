/*
 * Runs the end screen. After the "branco" overlay is placed at the origin and a half-second pause,
 * the canvas fades in over about 2 s. When the last credits element calls StartFadeOut, the
 * overlay turns black and fades to opaque. Powers are then reset and the run's first scene is
 * loaded.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class EndScreenManager : MonoBehaviour
{
    private GameObject canvas;
    private GameObject white;

    void Awake()
    {
        // Found in Awake, so the canvas is ready when FadeIn starts from Start.
        canvas = GameObject.Find("Canvas");
    }
    void Start()
    {
        SetWhiteVariables();

        StartCoroutine(FadeIn());
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    void FixedUpdate()
    {

    }

    void SetWhiteVariables()
    {
        white = GameObject.Find("branco");
    }

    IEnumerator FadeIn()
    {
        white.GetComponent<WhiteInOut>().GoToPos(0, 0);
        yield return new WaitForSeconds(.5f);
        while( canvas.GetComponent<CanvasGroup>().alpha < 1f )
        {
            // Alpha rises 0.5 per second, so a canvas starting at 0 is opaque after about 2 s.
            canvas.GetComponent<CanvasGroup>().alpha += Time.deltaTime / 2f;
            yield return null;
        }

        yield return null;
    }

    public void StartFadeOut()
    {
        StartCoroutine(FadeOut());
    }

    IEnumerator FadeOut()
    {
        while ( white.GetComponent<Image>().color.a < 1f ) 
        {
            // The colour is forced to black; alpha rises 0.25 per second, about 4 s from clear.
            white.GetComponent<Image>().color = new Color(0f, 0f, 0f, ( Time.deltaTime / 4f ) + white.GetComponent<Image>().color.a );
            yield return null;
        }
        // Powerups are cleared before the first scene reloads, so the next run starts with only
        // power 0, which is always unlocked.
        Data.MakeAllPowerups(false);
        Data.EnablePowerup(0);
        SceneManager.LoadScene(Data.GetFirstScene());
        
    }
}
