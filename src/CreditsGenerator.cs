/*
 * Builds the credits roll. For each sprite in stuff, in order, it creates a UI Image child sized
 * to the sprite's texture and adds a CreditsElement to move it. It then waits 2 real seconds
 * before making the next one. The final element is flagged as last, so its fade-out ends the end
 * screen.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class CreditsGenerator : MonoBehaviour
{
    public Sprite[] stuff;

    private int elementsCounter;
    // Start is called before the first frame update
    void Start()
    {
        StartCoroutine(Credits());
    }

    IEnumerator Credits()
    {
        for(int i = 0; i < stuff.Length; i++)
        {
            GameObject tempGO = new GameObject();
            tempGO.AddComponent<Image>();
            tempGO.AddComponent<CreditsElement>();

            tempGO.transform.SetParent(this.transform);
            tempGO.transform.localPosition = Vector3.zero;

            tempGO.GetComponent<Image>().sprite = stuff[i];
            int width = tempGO.GetComponent<Image>().sprite.texture.width;
            int height = tempGO.GetComponent<Image>().sprite.texture.height;

            tempGO.GetComponent<Image>().rectTransform.sizeDelta = new Vector2(width, height);

            tempGO.name = "CreditsElement" + i;
            
            // Waiting one frame lets the new element's Start run first; Start sets isLast to false
            // and would otherwise undo SetAsLast.
            yield return null;

            if ( i == stuff.Length - 1 )
            {
                tempGO.GetComponent<CreditsElement>().SetAsLast();
            }

            // A realtime wait, so the spacing ignores Time.timeScale.
            yield return new WaitForSecondsRealtime(2f);
        }
    }
}
