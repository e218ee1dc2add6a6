/*
 * Owns a character's three toggle items (laser, night vision, flashlight), initialises them once
 * the character initialises, and suspends all of them when it dies. The laser follows aiming: it
 * resumes while aiming and is suspended otherwise. Upgrades are found by matching unlock names.
 * Every toggle, suspend or resume ends in UpdateEquipmentState, an empty hook that subclasses
 * override to react to or share the new state.
 */
using UnityEngine;

public class ZS_EquipmentSelector : ZS_MonoBehaviour, ZS_IOnCharacterDied
{
    [SerializeField]
    protected ZS_EquipmentLaserAttachment laser;

    [SerializeField]
    protected ZS_EquipmentNightvision nightvision;

    [SerializeField]
    protected ZS_EquipmentFlashlight flashlight;

    [SerializeField]
    private ZS_CharacterControl characterControl;

    [SerializeField]
    private ZS_ItemSelector itemSelector;

    public ZS_CharacterControl CharacterControl
    {
        get { return characterControl; }
    }


    public bool NightVisionState
    {
        get { return nightvision.Active; }
    }

    protected virtual void Awake()
    {
        // Item initialisation waits for the character's initialise callback rather than running
        // here. Assigning the aiming callback replaces any handler already set.
        CharacterControl.OnInitialiseCallback.AddListener(OnCharacterInitialise);
        itemSelector.OnAimingChangeCallback = OnAimingChange;
    }

    protected virtual void OnEnable()
    {
        var characterControl = CharacterControl;
        if (characterControl != null)
            characterControl.callback_OnCharacterDied.Register(this);
    }

    protected virtual void OnDisable()
    {
        var characterControl = CharacterControl;
        if (characterControl != null)
            characterControl.callback_OnCharacterDied.Unregister(this);
    }


    void ZS_IOnCharacterDied.OnCharacterDied(ZS_CharacterControl character, ZS_Vector3 direction, EDamageType damageType, DeathCircumstance death)
    {
        SuspendEquipment();
    }

    /// <summary>
    /// The index order 0 laser, 1 night vision, 2 flashlight must match GetIndex, because the two
    /// together turn items into numbers and back. Any other index logs and yields null.
    /// </summary>
    protected ZS_EquipmentToggle GetEquipment(int index)
    {
        switch (index)
        {
            case 0:
                return laser;
            case 1:
                return nightvision;
            case 2:
                return flashlight;
            default:
                DebugWrapper.LogException(string.Format("Unknown index of {0}", index), DebugWrapper.ErrorSeverity.Moderate);
                return null;
        }
    }

    protected int GetIndex(ZS_EquipmentToggle equipment)
    {
        if (equipment == laser)
            return 0;
        if (equipment == nightvision)
            return 1;
        if (equipment == flashlight)
            return 2;

        // Unknown items log and return 3, which GetEquipment does not map back to any item.
        DebugWrapper.LogException(string.Format("Unknown equipment {0}", equipment), DebugWrapper.ErrorSeverity.Moderate);
        const int errorIndex = 3;
        return errorIndex;
    }


    private void OnCharacterInitialise()
    {
        laser.Initialise(characterControl, itemSelector);
        nightvision.Initialise(characterControl, itemSelector);
        flashlight.Initialise(characterControl, itemSelector);
    }

    protected virtual void OnAimingChange(bool isAiming)
    {
        if (isAiming)
            laser.Resume();
        else
            laser.Suspend();
    }

    public ZS_Equipment GetUpgrade(string upgradeName)
    {
        // Checked in the order flashlight, laser, night vision, so if two items share an unlock
        // name the first match wins. No match logs a warning and returns null.
        if (flashlight.UnlockName == upgradeName)
        {
            return flashlight;
        }
        if (laser.UnlockName == upgradeName)
        {
            return laser;
        }
        if (nightvision.UnlockName == upgradeName)
        {
            return nightvision;
        }


        Debug.LogWarning("The given upgrade '" + upgradeName + "' is not found, maybe bad name?");
        return null;
    }

    public bool CanUnlock(string upgradeName)
    {
        var upgrade = GetUpgrade(upgradeName);

        // False both for an unknown name and for one already unlocked.
        return upgrade != null && !upgrade.unlocked;
    }

    public virtual void UnlockUnique(string upgradeName)
    {
        var upgrade = GetUpgrade(upgradeName);

        UnlockUnique(upgrade);
    }

    protected void UnlockUnique(ZS_Equipment equipment)
    {
        equipment.unlocked = true;
    }

    public bool IsUniqueUnlocked(string upgradeName)
    {
        return GetUpgrade(upgradeName).unlocked;
    }

    [ContextMenu("Toggle Nightvision")]
    public void ToggleNightvision()
    {
        // The state is reported after Use, so the hook sees the toggled value.
        nightvision.Use();
        UpdateEquipmentState(nightvision);
    }

    [ContextMenu("Toggle FlashLight")]
    public void ToggleFlashLight()
    {
        flashlight.Use();
        UpdateEquipmentState(flashlight);
    }

    [ContextMenu("Toggle Laser")]
    public void ToggleLaser()
    {
        laser.Use();
        UpdateEquipmentState(laser);
    }

    public void ResumeEquipment()
    {
        // All three are resumed before any state is reported.
        laser.Resume();
        nightvision.Resume();
        flashlight.Resume();
        UpdateEquipmentState(laser);
        UpdateEquipmentState(nightvision);
        UpdateEquipmentState(flashlight);
    }

    public void SuspendEquipment()
    {
        laser.Suspend();
        nightvision.Suspend();
        flashlight.Suspend();
        UpdateEquipmentState(laser);
        UpdateEquipmentState(nightvision);
        UpdateEquipmentState(flashlight);
    }

    /// <summary>
    /// Empty here. It is called after every toggle, suspend and resume.
    /// </summary>
    protected virtual void UpdateEquipmentState(ZS_EquipmentToggle equipment)
    {

    }
}
