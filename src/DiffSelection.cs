/*
 * Difficulty menu driven by keyboard. Up and down move a cursor that stays within the option
 * array, and UpdateSelect keeps exactly one option pulsing. Enter or Space stores the chosen
 * difficulty in Data and fills Data's scene list.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class DiffSelection : MonoBehaviour
{
    private int cursorPosition;
    [SerializeField] private DiffSelected[] diffText = new DiffSelected[3];
    private GameObject white;
    // Start is called before the first frame update
    void Start()
    {
        
        // The cursor starts at 0, so the first option is highlighted from the start.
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

        bool up = Input.GetKeyDown(KeyCode.UpArrow);
        bool down = Input.GetKeyDown(KeyCode.DownArrow);

        if (up || down)
        {
            // If both arrows are pressed in the same frame, down moves first and then up moves
            // back.
            if (Input.GetKeyDown(KeyCode.DownArrow) && cursorPosition < diffText.Length - 1)
            {
                cursorPosition++;
            }
            if (Input.GetKeyDown(KeyCode.UpArrow) && cursorPosition > 0)
            {
                cursorPosition--;
            }
            UpdateSelect();
            
        }

    }
    void UpdateSelect()
    {
        for(int i = 0; i < diffText.Length; i++)
        {
            if (cursorPosition == i) diffText[i].Select();
            else diffText[i].Deselect();
        }
    }
    void SetDifficulty(int d)
    {
        // Menu positions 0, 1 and 2 map to difficulties 1, 2 and 3. Any other value falls back to
        // normal.
        switch (d)
        {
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
        GenerateSceneListNaMao(Data.GetDifficulty());
    }
    /// <summary>
    /// Builds the scene order that Data walks through. Each world is LevelN-0 to LevelN-5 followed
    /// by GetNextPowerUpN. GetWorld looks up "LevelN-0", and GetNumberOfWorlds relies on the "N-"
    /// pattern, giving 4 here.
    /// </summary>
    void GenerateSceneListNaMao(int d) //gera uma lista de scenes na mao, ps: ta otimizado que Data calcula o número de mundos
    {
        List<string> tmp = new List<string>();
        // Index 0 is this screen, so GetNextScene from the first scene leads to MainScreen.
        tmp.Add("DiffSettingScreen");
        tmp.Add("MainScreen");
        tmp.Add("Level1-0");
        tmp.Add("Level1-1");
        tmp.Add("Level1-2");
        tmp.Add("Level1-3");
        tmp.Add("Level1-4");
        tmp.Add("Level1-5");
        tmp.Add("GetNextPowerUp1");
        tmp.Add("Level2-0");
        tmp.Add("Level2-1");
        tmp.Add("Level2-2");
        tmp.Add("Level2-3");
        tmp.Add("Level2-4");
        tmp.Add("Level2-5");
        tmp.Add("GetNextPowerUp2");
        tmp.Add("Level3-0");
        tmp.Add("Level3-1");
        tmp.Add("Level3-2");
        tmp.Add("Level3-3");
        tmp.Add("Level3-4");
        tmp.Add("Level3-5");
        tmp.Add("GetNextPowerUp3");
        tmp.Add("Level4-0");
        tmp.Add("Level4-1");
        tmp.Add("Level4-2");
        tmp.Add("Level4-3");
        tmp.Add("Level4-4");
        tmp.Add("Level4-5");
        tmp.Add("GetNextPowerUp4");
        tmp.Add("ResultsScreen");
        tmp.Add("EndScreen");
        Debug.Log("scenes length: " + tmp.Count);
        Data.SetSceneList(tmp);
    }
}
