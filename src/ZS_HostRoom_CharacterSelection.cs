/*
 * Keeps one hidden instance of every player character under this object, each given the shared
 * animator controller, and shows only the local player's current pick. On a character-change event
 * for the local player, it hides the instance shown before and shows the one at the new index. It
 * then raises an event that hands the new index and that body to listeners.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class ZS_HostRoom_CharacterSelection : ZS_UIElement
{
    [SerializeField]
    private RuntimeAnimatorController animationController;

    [SerializeField]
    private int index;

    private ZS_PlayerBodyInfo[] spawnedCharacters;

    private int visibleCharacter;

    public ZS_PlayerBodyInfo CurrentCustomizator
    {
        get
        {
            return spawnedCharacters[visibleCharacter];
        }
    }

    public int VisibleCharacter
    {
        get
        {
            return visibleCharacter;
        }
    }

    protected override void OnInitialse()
    {
        base.OnInitialse();

        //Populate the list of characters
        var characters = ZS_GlobalList.GetAllPlayerChars();
        spawnedCharacters = new ZS_PlayerBodyInfo[characters.Length];
        for (int i = 0; i < spawnedCharacters.Length; i++)
        {
            var chars = characters[i];
            spawnedCharacters[i] = Instantiate(chars,transform);
            spawnedCharacters[i].gameObject.SetActive(false);

            spawnedCharacters[i].GetComponent<Animator>().runtimeAnimatorController = animationController;
        }

        UpdateChildElementList();

        ListenForEvent<ZS_HostRoomEvent_OnCharacterChange>(OnCharacterChange);
    }

    /// <summary>
    /// The local player's character is the one shown, and the look editor is handed its body.
    /// </summary>
    private void OnCharacterChange(ZS_HostRoomEvent_OnCharacterChange characterChange)
    {
        if (!characterChange.player.PlayerIdentity.IsCurrent)
            return;

        // visibleCharacter starts at 0, so the first change hides instance 0, which is already
        // inactive. An index outside the array throws here.
        spawnedCharacters[visibleCharacter].gameObject.SetActive(false);
        visibleCharacter = characterChange.characterIndex;
        spawnedCharacters[visibleCharacter].gameObject.SetActive(true);

        CallEvent(new ZS_HostRoomEvent_SetCustomizatorInformation(visibleCharacter, CurrentCustomizator));
    }
}
