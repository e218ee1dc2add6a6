/*
 * Fades an Image's colour toward a target. Each second, the average RGB channel distance shrinks
 * by changeSpeed. The component disables itself when the colour arrives, and a non-instant
 * SetColour enables it again.
 */
using UnityEngine;
using UnityEngine.UI;

public class ZS_ColourFade : ZS_MonoBehaviour
{
    [SerializeField]
    private Image targetImage;

    [SerializeField]
    private float changeSpeed;

    private Color targetColour;

    protected void Update()
    {
        float changeStep = Time.deltaTime * changeSpeed;
        // With changeSpeed 0 or negative, the colour never moves and the component stays enabled.
        if (changeStep <= 0)
            return;

        Color currentColour = targetImage.color;
        float colourDelta = ZS_ColourFade.GetColourDelta(currentColour, targetColour);

        // Within one step of the target, the colour is set exactly and the updates stop.
        if(colourDelta <= changeStep)
        {
            enabled = false;
            targetImage.color = targetColour;
        }
        else
        {
            // Moving by the fraction step / delta lowers the delta by about one step. For example,
            // a delta of 0.5 and a step of 0.1 give t = 0.2 and a new delta near 0.4.
            Color assignColour = Color.Lerp(currentColour, targetColour, changeStep / colourDelta);
            targetImage.color = assignColour;
        }
    }

    private static float GetColourDelta(Color c1, Color c2)
    {
        float deltaR = Mathf.Abs(c1.r - c2.r);
        float deltaG = Mathf.Abs(c1.g - c2.g);
        float deltaB = Mathf.Abs(c1.b - c2.b);

        // The mean of the absolute R, G and B differences. Alpha is ignored, and for colours in
        // the 0 to 1 range the result stays between 0 and 1.
        return (deltaR + deltaG + deltaB) / 3;
    }

    public void SetColour(Color colour, bool instantanious)
    {
        // The image's current alpha replaces the alpha passed in, so only RGB changes.
        float preservedAlpha = targetImage.color.a;
        colour.a = preservedAlpha;

        if(instantanious)
        {
            targetImage.color = colour;
            targetColour = colour;
        }
        else
        {
            targetColour = colour;
            enabled = true;
        }
    }
}
