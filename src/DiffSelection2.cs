/*
 * Runs the difficulty menu. The up and down arrows move a cursor over the DiffSelected entries,
 * highlighting only the one under it, and Enter or Space confirms. Confirming stores the
 * difficulty in Data and builds the run's ordered scene list from Data's difficulty value. It then
 * slides the "branco" overlay in and loads "MainScreen". The entries come from the inspector, and
 * entry 0 is highlighted at start to match the cursor's initial 0.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class DiffSelection2 : MonoBehaviour
{
    private int cursorPosition;
    private GameObject white;
    [SerializeField]
    private DiffSelected[] diffText = new DiffSelected[3];
    // Start is called before the first frame update
    void Start()
    {
        diffText[0].Select();
        white = GameObject.Find("branco");
    }

    // Update is called once per frame
    void Update()
    {
        if (Input.GetKeyDown(KeyCode.Return) || Input.GetKeyDown(KeyCode.Space))
        {
            StartGame();
        }
        if (Input.GetKeyDown(KeyCode.UpArrow) || Input.GetKeyDown(KeyCode.DownArrow))
        {
            if (Input.GetKeyDown(KeyCode.DownArrow))
            {
                // The cursor stops at both ends and does not wrap.
                if (cursorPosition < diffText.Length - 1)
                {
                    cursorPosition++;
                }
            }
            if (Input.GetKeyDown(KeyCode.UpArrow))
            {
                if (cursorPosition > 0)
                {
                    cursorPosition--;
                }
            }
            // Re-highlights on every arrow press, even when the cursor stayed put.
            UpdateSelect();
        }
        
    }

    void UpdateSelect()
    {
        for (int i = 0; i < diffText.Length; i++)
        {
            if (cursorPosition == i)
            {
                diffText[i].Select();
            }
            else
            {
                diffText[i].Deselect();
            }
        }
    }

    void SetDifficulty(int d)
    {
        switch(d)
        {
            // Cursor 0, 1 and 2 map to easy, normal and hard; any other value falls back to
            // normal.
            case 0:
                Data.SetDifficultyEasy();
                break;

            case 1:
                Data.SetDifficultyNormal();
                break;

            case 2:
                Data.SetDifficultyHard();
                break;

            default:
                Data.SetDifficultyNormal();
                break;
        }
    }

    void StartGame()
    {
        SetDifficulty(cursorPosition);
        // The list is built from the value read back from Data, not from the cursor index.
        GenerateSceneListNaMao(Data.GetDifficulty());
        StartCoroutine(LoadGame());
    }

    IEnumerator LoadGame()
    {
        // The scene loads only after the slide-in coroutine has finished.
        yield return white.GetComponent<WhiteInOut>().SmoothLeftSlideIn();

        SceneManager.LoadScene("MainScreen");
    }

    void GenerateSceneListNaMao(int d)
    {
        List<string> listNaMao = new List<string>();
        // The first entry is the same scene LoadGame opens.
        listNaMao.Add("MainScreen");
        listNaMao.Add("Level1-0");
        listNaMao.Add("Level1-1");
        listNaMao.Add("Level1-2");
        listNaMao.Add("Level1-3");
        // Each world has four base levels. A difficulty value of at least 2 adds level 4 and at
        // least 3 adds level 5, so the list holds 23, 27 or 31 scenes.
        if (d >= 2) { listNaMao.Add("Level1-4"); }
        if (d >= 3) { listNaMao.Add("Level1-5"); }
        listNaMao.Add("GetNextPowerUp1");
        listNaMao.Add("Level2-0");
        listNaMao.Add("Level2-1");
        listNaMao.Add("Level2-2");
        listNaMao.Add("Level2-3");
        if (d >= 2) { listNaMao.Add("Level2-4"); }
        if (d >= 3) { listNaMao.Add("Level2-5"); }
        listNaMao.Add("GetNextPowerUp2");
        listNaMao.Add("Level3-0");
        listNaMao.Add("Level3-1");
        listNaMao.Add("Level3-2");
        listNaMao.Add("Level3-3");
        if (d >= 2) { listNaMao.Add("Level3-4"); }
        if (d >= 3) { listNaMao.Add("Level3-5"); }
        listNaMao.Add("GetNextPowerUp3");
        listNaMao.Add("Level4-0");
        listNaMao.Add("Level4-1");
        listNaMao.Add("Level4-2");
        listNaMao.Add("Level4-3");
        if (d >= 2) { listNaMao.Add("Level4-4"); }
        if (d >= 3) { listNaMao.Add("Level4-5"); }
        listNaMao.Add("GetNextPowerUp4");
        listNaMao.Add("ResultsScreen");
        listNaMao.Add("EndScreen");

        Debug.Log("scenes length: " + listNaMao.Count.ToString());
        Data.SetSceneList(listNaMao);
    }
}
