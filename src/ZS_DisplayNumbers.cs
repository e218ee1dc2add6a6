/*
 * Shows a non-negative integer as a fixed number of pooled digit Text objects and cross-fades each
 * digit that changes. SetNumbers(int) clamps the value and splits it into per-digit codes. The
 * private SetNumbers(ref) compares these codes with lastNumbers and rewrites only the digits that
 * differ. Before overwriting a digit, FadeText spawns a pooled copy of the old text, and Update
 * fades that copy's alpha to zero over kTime and then kills it. Every public entry point calls
 * Initialise first, so it does not matter whether they run before or after Awake.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ZS_DisplayNumbers : ZS_MonoBehaviour
{
    [System.Serializable]
    public struct DigitObject
    {
        public Color colour;
        public FontStyle fontStyle;
    }

    [SerializeField]
    private DigitObject lhs;
    [SerializeField]
    private DigitObject rhs;

    [SerializeField]
    private int digits = 2;

    [SerializeField]
    private Text textPrefab;

    [SerializeField]
    private RectTransform parent;

    /// <summary>
    /// Index 0 is the ones digit. Null means the pool and digits have not been built yet.
    /// </summary>
    private Text[] texts;

    // Pools.
    private ZS_PoolingSystem<ZS_PoolObject> pooledTexts = new ZS_PoolingSystem<ZS_PoolObject>();

    /// <summary>
    /// Fade duration in seconds for a replaced digit.
    /// </summary>
    float kTime = 0.1f;
    /// <summary>
    /// Forces every digit to be written, with no fade, on the first update, because lastNumbers
    /// starts as all zeros and would otherwise match a real 0 digit.
    /// </summary>
    private bool first = true;

    struct Fade
    {
        public float startTime, endTime;
        public Color startColour, endColour;
        public ZS_PoolObject instance;
        public Text newText;
    }

    List<Fade> fadeList = new List<Fade>();
    /// <summary>
    /// Codes from the previous update: 0-9 is a digit, -1 an unused leading position, -2 infinity
    /// and -3 blank.
    /// </summary>
    StackArray_10<int> lastNumbers;

    protected void Awake()
    {
        Initialise();
    }

    private void Initialise()
    {
        // This guard lets each public method call Initialise without rebuilding the digits.
        if (texts != null)
            return;

        // Create a pool that spews out texts.
        var root = textPrefab.rectTransform.parent;
        // The template's root is hidden and given a ZS_PoolObject so the pool can use it as its
        // prefab.
        root.gameObject.SetActive(false);
        var poolObject = root.gameObject.AddComponent<ZS_PoolObject>();
        pooledTexts.SetPrefab(poolObject);
        pooledTexts.SetCommonTransform(parent);
        pooledTexts.EnsureCount(10);

        // Now parent our texts into our prefabs.
        texts = new Text[digits];
        for (int i = 0; i < digits; ++i)
        {
            var text = pooledTexts.Revive(ZS_Vector3.zero, Quaternion.identity, parent, true);
            text.transform.localScale = Vector3.one;
            text.name = string.Format("digit-{0}", i);
            texts[i] = text.GetComponentInChildren<Text>();
            // With digits = 2, the ones digit (i = 0) gets sibling index 1 and the tens digit gets
            // index 0, so the most significant digit comes first.
            texts[i].rectTransform.parent.SetSiblingIndex(digits - i - 1);
        }
    }

    protected override void OnValidate()
    {
        base.OnValidate();
    }

    public void SetNumbers(float number, bool wholeNumber = true)
    {
        Initialise();

        if (wholeNumber)
        {
            // The value is rounded to the nearest int, e.g. 7.6 becomes 8. When wholeNumber is
            // false, nothing changes.
            SetNumbers(Mathf.RoundToInt(number));
        }
    }

    public void SetNumbers(int number)
    {
        Initialise();

        if (texts == null || texts.Length == 0)
        {
            return;
        }

        // Max number.
        int maxNumber = Mathf.RoundToInt(Mathf.Pow(10, digits)) - 1;
        // maxNumber is 10^digits - 1, so with 2 digits, 150 shows as 99 and negatives show as 0.
        number = Mathf.Clamp(number, 0, maxNumber);

        StackArray_10<int> newNumbers = default(StackArray_10<int>);
        for (int i = 0; i < digits; ++i)
        {
            // For 7 with 2 digits, i = 0 stores 7 and leaves 0, then i = 1 stores -1. A value of 0
            // makes every position -1.
            if (number > 0)
            {
                int digit = number % 10;
                number -= digit;
                number /= 10;
                newNumbers[i] = digit;
            }
            else
            {
                newNumbers[i] = -1;
            }
        }

        SetNumbers(ref newNumbers);
    }

    private void SetNumbers(ref StackArray_10<int> newNumbers)
    {
        for (int i = 0; i < digits; ++i)
        {
            // Has the state of a digit changed?
            if (first || lastNumbers[i] != newNumbers[i])
            {
                // Fade away the old.
                if (!first)
                {
                    // The old text is copied for fading before it is overwritten below.
                    FadeText(texts[i]);
                }

                // Set the new value.
                switch (newNumbers[i])
                {
                    // An unused leading position still shows "0", but in the lhs style so it can
                    // look different from real digits.
                    case -1:
                        {
                            texts[i].text = "0";
                            texts[i].color = lhs.colour;
                            texts[i].fontStyle = lhs.fontStyle;
                        }
                        break;
                    case -2:
                        {
                            texts[i].text = "∞";
                            texts[i].color = lhs.colour;
                            texts[i].fontStyle = lhs.fontStyle;
                        }
                        break;
                    case -3:
                        {
                            // A blank leaves the colour and style unchanged.
                            texts[i].text = "";
                        }
                        break;
                    default:
                        {
                            texts[i].text = newNumbers[i].ToString();
                            texts[i].color = rhs.colour;
                            texts[i].fontStyle = rhs.fontStyle;
                        }
                        break;
                }
            }
        }

        // Store for next time.
        lastNumbers = newNumbers;

        first = false;
    }

    protected void Update()
    {
        float time = Time.time;
        for (int i = 0; i < fadeList.Count; ++i)
        {
            var fade = fadeList[i];
            if (fade.endTime <= time)
            {
                fade.instance.Kill();
                // Stepping i back after RemoveAt keeps the next fade from being skipped.
                fadeList.RemoveAt(i);
                i--;
            }
            else
            {
                // The result is clamped to 0..1, so with kTime = 0.1 a fade 0.05 seconds in is
                // half transparent.
                float percentage = Mathf.Clamp(UnityUtilities.CalculatePercentage(time, fade.startTime, fade.endTime, false), 0,1);
                fade.newText.color = Color.Lerp(fade.startColour, fade.endColour, percentage);
            }
        }
    }

    private void FadeText(Text text)
    {
        // Make a copy of that text and store start/end times.
        Color col = text.color;
        Fade fade;
        fade.startTime = Time.time;
        fade.endTime = fade.startTime + kTime;
        fade.startColour = col;
        fade.endColour = col;
        // Only alpha changes during the fade; the RGB stays that of the replaced digit.
        fade.endColour.a = 0.0f;
        // The copy is revived under the digit's own parent so it overlaps the slot it is fading
        // out of.
        fade.instance = pooledTexts.Revive(ZS_Vector3.zero, Quaternion.identity, text.transform.parent, true);
        fade.instance.transform.localScale = Vector3.one;
        fade.newText = fade.instance.GetComponentInChildren<Text>();
        fade.newText.text = text.text;
        fadeList.Add(fade);
    }

    public void SetInfinity()
    {
        Initialise();

        // Just the first digit is -2 (∞), all else is -3 ("").
        StackArray_10<int> newNumbers = default(StackArray_10<int>);
        newNumbers[0] = -2;
        // This fills all positions of the StackArray_10, but SetNumbers(ref) reads only the first
        // digits entries. ∞ goes in the ones-digit slot and the rest are blank.
        for (int i = 1; i < newNumbers.Length; ++i)
        {
            newNumbers[i] = -3;
        }
        SetNumbers(ref newNumbers);
    }
}
