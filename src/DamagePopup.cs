/*
 * Shows a damage number using one sprite per child, where each child holds one digit slot.
 * SetDamage adds to the stored value and redraws. The drawing pads with blanks, centres the real
 * digits, sizes the popup by value and starts a countdown. Update resets the popup once the
 * countdown ends. Hits landing before the reset accumulate into one running total.
 */
using UnityEngine;
using System;

public class DamagePopup : MonoBehaviour
{
    /// <summary>
    /// Indexed by powerup number 0–4, so powerup must stay within this range.
    /// </summary>
    public readonly Color[] powerupColors = {
        new Color(1, 1, 1), //branco
        new Color(1, 0, 0), //vermelho
        new Color(1, 1, 0), //amarelo
        new Color(0, 1, 0), //verde
        new Color(0, 1, 1)  //azul
    };
    private float yPos = 0.5f;
    private float zPos = -0.5f;
    private float defaultTimerValue = 1f;

    private float value;
    private int powerup;
    private float xPos;
    private float timer;
    private bool timerActive;

    public Sprite[] numbers;

    void Start()
    {
        SetNullVisualValue();
    }

    // Update is called once per frame
    void Update()
    {
        if (timerActive && timer > 0)
            timer -= Time.deltaTime;
        else if (timer <= 0)
            SetNullVisualValue();
    }

    private void SetVisualValue()
    {
        // The child count sets how many digits can be shown.
        int digitNumber = transform.childCount;
        float xLocalPositionAddPerDigit = 0.07f;

        int roundedValue = Mathf.Abs(Mathf.RoundToInt(value));
        if (roundedValue >= Math.Pow(10, digitNumber))
            roundedValue = 99999;
        // Zero or negative rounded damage still displays as 1.
        if (roundedValue <= 0)
            roundedValue = 1;
        string valueString = roundedValue.ToString();
        if (valueString.Length == 0)
            valueString = "1";
        float digitCounter = digitNumber;

        while (valueString.Length < digitNumber)
        {
            // Leading "n" slots are blanks drawn with sprite 10. digitCounter ends as the count of
            // real digits.
            valueString = ("n" + valueString);
            digitCounter--;
        }

        float xLocalPosition;
        // Start the offset so the real digits end up centred. With 3 slots and value 42:
        // digitCounter 2 gives −0.105, then the digits land at −0.035 and 0.035.
        xLocalPosition = -1 * ((digitCounter - 1f) / 2 * xLocalPositionAddPerDigit) - xLocalPositionAddPerDigit;
        Debug.Log("digits: " + digitCounter);
        Debug.Log("position1: " + xLocalPosition);

        for (int i = 0; i < transform.childCount; i++) // children de damagePopup
        {
            Transform child = transform.GetChild(i);
            if (valueString.Substring(i, 1).Equals("n"))
            {
                child.GetComponent<SpriteRenderer>().sprite = numbers[10];
            }
            else
            {
                int letter = Convert.ToInt32(valueString.Substring(i, 1));
                child.GetComponent<SpriteRenderer>().sprite = numbers[letter];
                // Only real digits are repositioned, and each step moves right by 0.07.
                xLocalPosition += xLocalPositionAddPerDigit;
                Debug.Log("position2: " + xLocalPosition);

                child.localPosition = new Vector3(xLocalPosition, 0, 0);

            }
            child.GetComponent<SpriteRenderer>().color = powerupColors[powerup];
        }

        // defines scale
        float scx = 3f + value / 100;
        Transform prt = this.transform.parent;
        // Detaching before setting scale, then reattaching, keeps the popup's world scale at scx
        // whatever the enemy's scale. Setting parent preserves world transform. Value 50 gives
        // scale 3.5.
        this.transform.parent = null;
        this.transform.localScale = new Vector3(scx, scx);
        this.transform.parent = prt;

        
        // defines position
        this.transform.localPosition = new Vector3(xPos, yPos, zPos);

        // defines animation duration
        timer = defaultTimerValue * (roundedValue / 200f);
        // Display time is value/200 seconds, clamped to [0.5, 2]: 100 gives 0.5, 300 gives 1.5 and
        // 500 gives 2.
        if (timer < (defaultTimerValue * 0.5f))
        {
            timer = (defaultTimerValue * 0.5f);
        }
        else if (timer > (defaultTimerValue * 2f))
        {
            timer = (defaultTimerValue * 2f);
        }
        timerActive = true;
    }

    public void SetNullVisualValue()
    {
        this.value = 0;
        this.powerup = 0;
        this.timerActive = false;
        this.transform.localScale = new Vector3(1, 1);

        for (int i = 0; i < transform.childCount; i++)
        {
            Transform child = transform.GetChild(i);
            child.GetComponent<SpriteRenderer>().sprite = numbers[10];
            child.GetComponent<SpriteRenderer>().color = powerupColors[0];
        }
    }

    public void SetAttributes(float v, int p)
    {
        // Adds rather than replaces, which builds the running total that SetNullVisualValue later
        // clears.
        this.value += v;
        this.powerup = p;
    }

    public void SetDamage(float damageValue, int powerupIndex)
    {
        SetAttributes(damageValue, powerupIndex);
        SetVisualValue();
    }
    
    public float GetTimer()
    {
        return this.timer;
    }
}
