/*
 * Watches one UI element, chosen by whichever Set overload was called last, and logs a warning
 * with this component's full name in every frame where the watched property changed. Each Set
 * stores the element and a baseline value. Update compares the current value with the baseline,
 * stores the new value when it differs, and then warns. Set must be called before the first
 * Update: the default type is Rect, so without Set the rect field is still null when Update reads
 * it.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class ZS_MarkedUIElement : ZS_MonoBehaviour
{
    private enum EType
    {
        Rect,
        Text,
        Graphic,
        Button,
    }


    private EType           type;
    private RectTransform   rect;
    private ZS_Vector3      lastPosition;

    private Text        text;
    private string      lastText;

    private Graphic     graphic;
    private Color       lastGraphicColor;

    private Button      button;
    private Color       lastButtonColor;

    public void Set(RectTransform rect)
    {
        this.type = EType.Rect;
        this.rect = rect;
        // This baseline is the world position, the same value Update later reads through
        // rect.position.
        this.lastPosition = rect.transform.position;
    }

    public void Set(Text text)
    {
        this.type = EType.Text;
        this.text = text;
        this.lastText = text.text;
    }

    public void Set(Graphic graphic)
    {
        this.type = EType.Graphic;
        this.graphic = graphic;
        this.lastGraphicColor = graphic.color;
    }

    public void Set(Button button)
    {
        this.type = EType.Button;
        this.button = button;
        // A button is tracked through its targetGraphic's colour, so targetGraphic must be set
        // before this call.
        this.lastButtonColor = button.targetGraphic.color;
    }

    protected void Update()
    {
        bool dirty = false;

        // Only the field that belongs to the current type is read, so the fields for the other
        // types may stay null.
        switch (this.type)
        {
            case EType.Rect:
                dirty = lastPosition != rect.position;

                if (dirty == true)
                {
                    lastPosition = rect.position;
                }
                break;

            case EType.Text:
                dirty = lastText != text.text;

                if (dirty == true)
                {
                    lastText = text.text;
                }
                break;

            case EType.Graphic:
                dirty = lastGraphicColor != graphic.color;

                if (dirty == true)
                {
                    lastGraphicColor = graphic.color;
                }
                break;

            case EType.Button:
                dirty = lastButtonColor != button.targetGraphic.color;

                if (dirty == true)
                {
                    lastButtonColor = button.targetGraphic.color;
                }
                break;

            default:
                // Throws for any EType value that has no case in this switch.
                throw new NotImplementedException(this.type.ToString());
        }


        // An element whose value changes every frame, such as an animated one, logs a warning
        // every frame.
        if (dirty == true)
        {
            Debug.LogWarning("Dirty {0}".FormatWith(UnityUtilities.GetFullName(this)), this);
        }
    }
}
