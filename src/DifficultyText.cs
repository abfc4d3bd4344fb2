/*
 * Shows the sprite for the current difficulty and sizes the image to it.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class DifficultyText : MonoBehaviour
{
    [SerializeField] private List<Sprite> sprites = new List<Sprite>();
    // Start is called before the first frame update
    void Start()
    {
        // Difficulty 1–3 maps to list index 0–2. An out-of-range value leaves the image untouched.
        if (Data.GetDifficulty() > 0 && Data.GetDifficulty() <= sprites.Count)
        {
            Sprite spr = sprites[Data.GetDifficulty() - 1];
            // Matches the rect to the sprite's pixel width and height.
            GetComponent<RectTransform>().sizeDelta = new Vector2(spr.rect.width, spr.rect.height);
            GetComponent<Image>().sprite = spr;
        }
    }
}
