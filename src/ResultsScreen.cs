/*
 * Shows the end-of-run results screen. Start computes the elapsed time and the death count from
 * Data and turns each into sprite indexes, drawn one per child of the "Time" and "Deaths" objects.
 * It then waits for the white overlay to slide out before the prompt starts blinking. The first
 * Space or Return press starts the exit sequence and speeds up the blinking. The exit sequence
 * slides the overlay back in and loads the scene from Data.GetNextScene.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class ResultsScreen : MonoBehaviour
{
    /// <summary>
    /// Seconds of real time between prompt blink toggles; one key press quarters it, from 0.5 to
    /// 0.125.
    /// </summary>
    private float spacePressedInterval = 0.5f;
    [SerializeField] private GameObject PressSpaceToContinue;
    private bool spacePressed = false;
    /// <summary>
    /// Digit sprites are expected at indexes 0 to 9, the ':' sprite at Length-2 and the '.' sprite
    /// at Length-1, so at least twelve entries are needed.
    /// </summary>
    [SerializeField] private Sprite[] numbers;
    private GameObject timeObject;
    private GameObject deathsObject;
    [SerializeField] private GameObject white;
    private bool activatedNextScreen = false;
           
    void Start()
    {
        timeObject = GameObject.Find("Time");
        deathsObject = GameObject.Find("Deaths");
        // Replaces whatever was assigned in the inspector with the scene object found by name.
        white = GameObject.Find("branco");
        SetTime();
        SetDeaths();
        StartCoroutine(StartScene());
    }

    void Update()
    {
        if (!activatedNextScreen)
        {
            if (Input.GetKeyDown(KeyCode.Space) || Input.GetKeyDown(KeyCode.Return))
            {
                activatedNextScreen = true;
                spacePressed = true;
                StartCoroutine(GoToNextScreen());
            }
        }

        // Runs in the same frame as the key press, and clearing spacePressed keeps the interval
        // from being divided again on later frames.
        if (activatedNextScreen && spacePressed)
        {
            spacePressed = false;
            spacePressedInterval /= 4;
        }
    }

    private void SetTime()
    {
        // Real seconds elapsed since the start time that Data returns, so pauses and time-scale
        // changes are not excluded.
        float time = Time.realtimeSinceStartup - Data.GetTimeSinceStart();
        List<int> numbersOnTime =  ConvertTimeToArray(time);
        for (int i=0; i<numbersOnTime.Count; i++)
        {
            // Character i of the formatted time goes to child i. For example, "1:05.458" needs at
            // least eight children.
            timeObject.transform.GetChild(i).GetComponent<Image>().sprite = this.numbers[numbersOnTime[i]];
        }
    }

    private void SetDeaths()
    {
        // Each decimal digit of the count picks a sprite. For example, 23 becomes [2, 3], which
        // fills children 0 and 1.
        int deathCount = Data.GetDeathCount();
        string deathString = deathCount.ToString();
        List<int> deathDigits = new List<int>();
        for (int i=0; i<deathString.Length; i++)
        {
            deathDigits.Add((int)char.GetNumericValue(deathString[i]));
        }
        for (int i=0; i<deathString.Length; i++)
        {
            deathsObject.transform.GetChild(i).GetComponent<Image>().sprite = this.numbers[deathDigits[i]];
        }
    }

    /// <summary>
    /// Formats seconds as m:ss.mmm and maps each character to a sprite index. For example, 65.458
    /// gives minutes 1, seconds 5 and milliseconds 458, so "1:05.458" becomes [1, 10, 0, 5, 11, 4,
    /// 5, 8] when there are 12 sprites.
    /// </summary>
    private List<int> ConvertTimeToArray(float t)
    {
        //convert isso → t=65.4583282470703

        //pra isso → timestring="1:05.458"
        List<int> timeArray = new List<int>();
        int minutes =(int)(Mathf.Floor(t/60));
        int seconds;
        int miliseconds;

        //conversão para string
        string minuteString;
        string secondString;
        string milisecondString;
        string timeString;

        // Times of 1000 minutes or more are clamped to 999:59.999, which keeps the string at ten
        // characters or fewer.
        if (minutes>=1000)
        {
            minutes = 999;
            seconds = 59;
            miliseconds= 999;
        }
        else
        {
            seconds =(int)(Mathf.Floor(t-(minutes*60)));
            miliseconds =  (int)(Mathf.Floor((t - seconds - minutes * 60)*1000));
        }

        minuteString = minutes.ToString();
        if (seconds<10)
        {
            secondString = "0" + seconds.ToString();
        }
        else
        {
            secondString = seconds.ToString();
        }

        // Pads to three digits, so 5 ms becomes "005". Minutes are not padded, so the string
        // varies from 8 to 10 characters.
        milisecondString = miliseconds.ToString("000");

        timeString = minuteString+":"+secondString+"."+milisecondString;

        Debug.Log("timestring: " + timeString + "\ntimestring.Length: " + timeString.Length.ToString());

        for (int i=0; i<timeString.Length; i++)
        {
            int spriteIndex; 
            char character = timeString[i];
            if (character.ToString()==":")
            {
                spriteIndex = numbers.Length-2;
            }
            else if (character.ToString()==".")
            {
                spriteIndex = numbers.Length-1;
            }
            else
            {
                spriteIndex = (int)char.GetNumericValue(character);
            }
            timeArray.Add(spriteIndex);
        }
        return timeArray;
    }

    IEnumerator PressSpaceToContinueEffect()
    {
        while (true)
        {
            PressSpaceToContinue.GetComponent<Image>().enabled = !PressSpaceToContinue.GetComponent<Image>().enabled;
            // The interval is re-read on every loop, so the faster rate applies from the next
            // toggle.
            yield return new WaitForSecondsRealtime(spacePressedInterval);
        }
    }

    IEnumerator GoToNextScreen()
    {
        this.white.GetComponent<WhiteInOut>().SetColor(0);

        // Real-time wait, so it is not affected by Time.timeScale. The later WaitForSeconds uses
        // scaled time.
        yield return new WaitForSecondsRealtime(1f);
        yield return StartCoroutine(white.GetComponent<WhiteInOut>().SmoothLeftSlideIn());
        yield return new WaitForSeconds(1f);
        SceneManager.LoadScene(Data.GetNextScene());
        yield return null;
    }

    IEnumerator StartScene()
    {
        // The prompt only starts blinking after the overlay has finished sliding out.
        yield return StartCoroutine(white.GetComponent<WhiteInOut>().SmoothLeftSlideOut());
        StartCoroutine(PressSpaceToContinueEffect());
        yield return null;
    }
}
