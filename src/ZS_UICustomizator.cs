/*
 * Character customisation panel: builds one control row per customisable part of a character body
 * and relays edits back to that body. On ZS_HostRoomEvent_SetCustomizatorInformation it sets the
 * body slider and replaces all rows from the body's ZS_CustomizatorParent, cloning the toggle,
 * range or texture template by part type. Each row reports changes through ChangeValue, which
 * forwards them to the stored customizator. The body slider, Randomise and Back only broadcast
 * host room events and do not change the body themselves.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ZS_UICustomizator : ZS_UIElement
{
    [SerializeField] private ZS_UICustomizatorElementToggle togglePrefab = null;
    [SerializeField] private ZS_UICustomizatorElementRange rangePrefab = null;
    [SerializeField] private ZS_UICustomizatorElementTexture texturePrefab = null;
    [SerializeField] private Slider characterSelector = null;

    /// <summary>
    /// Holds the rows built for the current body, so they can be destroyed before the next rebuild.
    /// </summary>
    private List<ZS_UICustomizatorElement> elementList = new List<ZS_UICustomizatorElement>();

    /// <summary>
    /// The part table and the customizator of the body being edited; ChangeValue forwards edits to
    /// customizator.
    /// </summary>
    private Dictionary<string, ZS_CustomizatorParent.Element> elements;
    private ZS_CustomizatorParent customizator;

    protected override void OnInitialse()
    {
        base.OnInitialse();

        // The templates stay hidden; each row is an activated clone placed next to its template.
        this.togglePrefab.gameObject.SetActive(false);
        this.rangePrefab.gameObject.SetActive(false);
        this.texturePrefab.gameObject.SetActive(false);

        // Gives one whole-number step per playable character; for example, 5 characters gives a
        // range of 0 to 4.
        characterSelector.maxValue = ZS_GlobalList.GetAllPlayerChars().Length - 1;
        characterSelector.wholeNumbers = true;
        characterSelector.onValueChanged.AddListener(CharacterBodyChange);

        ListenForEvent<ZS_HostRoomEvent_SetCustomizatorInformation>(OnEvent_SetCustomizatorInformation);
    }

    private void OnEvent_SetCustomizatorInformation(ZS_HostRoomEvent_SetCustomizatorInformation setInformation)
    {
        // Assigning the slider raises onValueChanged when the value differs, which also broadcasts
        // a character-change request for this body type.
        characterSelector.value = setInformation.bodyType;

        // The body's customisable parts become the rows; a body without any has none.
        ZS_CustomizatorParent parts = setInformation.playerBodyInfo.GetComponentInChildren<ZS_CustomizatorParent>(true);
        if (parts != null)
            CreateUIForCharacter(parts);
        else
            DeleteLastElements();
    }

    /// <summary>
    /// Destroys every generated row and empties the list so the next build starts fresh.
    /// </summary>
    private void DeleteLastElements()
    {
        foreach (var element in elementList)
        {
            Destroy(element.gameObject);
        }
        elementList.Clear();
    }

    private void CreateUIForCharacter(ZS_CustomizatorParent customizator)
    {
        DeleteLastElements();
        this.customizator = customizator;
        // Each key is a part id; it is passed to its row and comes back through ChangeValue.
        elements = customizator.GetElements();

        foreach (var keyValuePair in elements)
        {
            ZS_CustomizatorParent.Type type = keyValuePair.Value.type;

            switch (type)
            {
                case ZS_CustomizatorParent.Type.Toggle:
                    ZS_UICustomizatorElementToggle toggleElement = Instantiate(togglePrefab, togglePrefab.transform.parent);
                    toggleElement.Create(this, keyValuePair.Key, keyValuePair.Value.displayName, keyValuePair.Value.value);
                    toggleElement.gameObject.SetActive(true);
                    elementList.Add(toggleElement);
                    break;
                case ZS_CustomizatorParent.Type.Range:
                    ZS_UICustomizatorElementRange rangeElement = Instantiate(rangePrefab, rangePrefab.transform.parent);
                    rangeElement.Create(this, keyValuePair.Key, keyValuePair.Value.displayName, keyValuePair.Value.value, keyValuePair.Value.min, keyValuePair.Value.max);
                    rangeElement.gameObject.SetActive(true);
                    elementList.Add(rangeElement);
                    break;
                case ZS_CustomizatorParent.Type.Texture:
                    ZS_UICustomizatorElementTexture textureElement = Instantiate(texturePrefab, texturePrefab.transform.parent);
                    textureElement.Create(this, keyValuePair.Key, keyValuePair.Value.displayName, keyValuePair.Value.value, keyValuePair.Value.min, keyValuePair.Value.max);
                    textureElement.gameObject.SetActive(true);
                    elementList.Add(textureElement);
                    break;
                default:
                    // An unknown part type throws, leaving any rows built so far in the list.
                    throw new ArgumentOutOfRangeException();
            }
        }
    }

    /// <summary>
    /// A generated control changed: the part with that id on the character being edited takes the value.
    /// </summary>
    public void ChangeValue(string id, int value)
    {
        customizator.ChangeValue(id, value);
    }

    public void Back()
    {
        CallEvent(new ZS_HostRoomEvent_ShowCharacterChangeScreen(false));
    }

    public void Randomise()
    {
        // Sends -1 as the requested index instead of a body index.
        CallEvent(new ZS_HostRoomEvent_RequestCharacterChange(-1));
    }

    public void CharacterBodyChange(float val)
    {
        // The slider uses whole numbers, so rounding only converts the float; for example, 2.0
        // becomes 2.
        CallEvent(new ZS_HostRoomEvent_RequestCharacterChange(Mathf.RoundToInt(val)));
    }
}
