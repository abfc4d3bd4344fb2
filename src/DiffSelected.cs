/*
 * Makes a UI element pulse while selected. Update starts the bounce coroutine on selection and
 * stops it on deselection, and stopping restores scale 3. Select and Deselect only set the flag
 * that Update reacts to.
 */
using System.Collections;
using UnityEngine;

public class DiffSelected : MonoBehaviour
{
    private bool selected;
    private Coroutine growingAnimation;
    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        if (selected && growingAnimation == null)
        {
            growingAnimation = StartCoroutine(BounceAnimation());
        }
        else if (!selected && growingAnimation != null)
        {
            StopCoroutine(growingAnimation);
            growingAnimation = null;
            // Fixed reset value. The next bounce takes this as its minimum, so it pulses between 3
            // and 6.
            GetComponent<RectTransform>().localScale = new Vector3(3.0f, 3.0f, 3.0f);
        }
    }
    IEnumerator BounceAnimation()
    {
        // Bounds come from the scale when the coroutine starts. The scale jumps to double, then
        // shrinks toward min.
        Vector3 min = GetComponent<RectTransform>().localScale;
        Vector3 max = GetComponent<RectTransform>().localScale * 2;
        GetComponent<RectTransform>().localScale = max;
        bool IncreasingScale = false;
        while (true)
        {
            // The scale changes by 5 units per second, and direction flips once the x scale passes
            // a bound.
            float v = Time.deltaTime * 5;

            if (IncreasingScale)
            {
                if (GetComponent<RectTransform>().localScale.x <= max.x) GetComponent<RectTransform>().localScale += new Vector3(v, v, v);
                else IncreasingScale = false;
            }
            else
            {
                if (GetComponent<RectTransform>().localScale.x >= min.x) GetComponent<RectTransform>().localScale -= new Vector3(v, v, v);
                else IncreasingScale = true;
            }

            yield return null;
        }
    }
    public void Select()
    {
        selected = true;
    }
    public void Deselect()
    {
        selected = false;
    }
}
