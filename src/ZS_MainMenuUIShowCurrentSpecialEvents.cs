/*
 * Each time it is enabled, shows the formatted text of every special event that has a message, one
 * event per line, and hides the text object when there are none.
 */
using UnityEngine;
using UnityEngine.UI;

public class ZS_MainMenuUIShowCurrentSpecialEvents : SharedMonoBehaviour
{
    [SerializeField] private Text text;
    protected void OnEnable()
    {
        string fullString = "";
        foreach (var eventData in DynamicContentSpecialEvents.SpecialEvents)
        {
            if (eventData.message != null)
            {
                // The separator is added before every entry except the first, so the text never
                // ends with a newline.
                if (fullString != "")
                {
                    fullString += "\n";
                }
                fullString += eventData.FormattedString;
            }
        }

        if (fullString.Length > 0)
        {
            text.text = fullString;
            text.gameObject.SetActive(true);
        }
        else
        {
            text.gameObject.SetActive(false);
        }
    }
}
