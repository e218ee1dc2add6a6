/*
 * Stores one binding per game control and maps each ControlType value to its field through a
 * get/set indexer. Enumeration and conflict detection walk the values EnumHelper returns for
 * ControlType and read each binding through that indexer. A control therefore works only once its
 * enum value has a case in both switches. GetConficts compares every pair of controls and reports
 * the pairs that share a valid key. KeyCombo and its nested Key build display text, and Key.Fancy
 * looks up localised key names.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Handles all settings related to controls
/// </summary>
[Serializable]
public struct ControlsSettings
{
    /// <summary>
    /// Each field holds one control's binding and is serialized by Unity even though it is private;
    /// within this struct they are read and written only through the indexer.
    /// </summary>
    [SerializeField] private KeyCombo keys_MoveLeft;
    [SerializeField] private KeyCombo keys_MoveRight;
    [SerializeField] private KeyCombo keys_MoveUp;
    [SerializeField] private KeyCombo keys_MoveDown;
    [SerializeField] private KeyCombo keys_Dive;
    [SerializeField] private KeyCombo keys_Sprint;
    [SerializeField] private KeyCombo keys_UsePrimary;
    [SerializeField] private KeyCombo keys_UseSecondary;
    [SerializeField] private KeyCombo keys_Reload;
    [SerializeField] private KeyCombo keys_DropWeapon;
    [SerializeField] private KeyCombo keys_NextWeapon;
    [SerializeField] private KeyCombo keys_PreviousWeapon;
    [SerializeField] private KeyCombo keys_EquipPistol;
    [SerializeField] private KeyCombo keys_EquipPrimary;
    [SerializeField] private KeyCombo keys_EquipSecondary;
    [SerializeField] private KeyCombo keys_UseItem;
    [SerializeField] private KeyCombo keys_Interact;
    [SerializeField] private KeyCombo keys_UseHealing;
    [SerializeField] private KeyCombo keys_UseLaser;
    [SerializeField] private KeyCombo keys_UseNightvision;
    [SerializeField] private KeyCombo keys_UseFlashlight;
    [SerializeField] private KeyCombo keys_ZoomIn;
    [SerializeField] private KeyCombo keys_ZoomOut;
    [SerializeField] private KeyCombo keys_ShowScore;
    [SerializeField] private KeyCombo keys_ToggleBuildMode;
    [SerializeField] private KeyCombo keys_RotateBuilding;
    [SerializeField] private KeyCombo keys_ShowShop;
    [SerializeField] private KeyCombo keys_ReadyPlayer;
    [SerializeField] private KeyCombo keys_CancelUI;
    [SerializeField] private KeyCombo keys_PauseGame;
    [SerializeField] private KeyCombo keys_RepairSellAll;
    [SerializeField] private KeyCombo keys_InteractBuildingMode;
    [SerializeField] private KeyCombo keys_CancelBuildingMode;
    [SerializeField] private KeyCombo keys_SlowMo;
    [SerializeField] private KeyCombo keys_StopTime;
    [SerializeField] private KeyCombo keys_ShowLayoutWindow;
    [SerializeField] private KeyCombo keys_ToggleFreeCam;
    [SerializeField] private KeyCombo keys_FreeCamUp;
    [SerializeField] private KeyCombo keys_FreeCamDown;
    [SerializeField] private KeyCombo keys_SwitchSpectator;
    [SerializeField] private KeyCombo keys_StartChatting;
    [SerializeField] private KeyCombo keys_SendChatMessage;
    [SerializeField] private KeyCombo keys_ToggleHUD;

    /// <summary>
    /// Gives each control its own bit in a 64-bit mask, so sets of controls can be OR-ed together:
    /// Reload (7) gives 1L &lt;&lt; 7 = 128. C# uses only the low six bits of a long shift count,
    /// so a member numbered 64 or more would wrap onto a lower bit.
    /// </summary>
    public static long BitShift(ControlType control) { return 1L << (int)control; }

    /// <summary>
    /// ORs the bit of every value EnumHelper returns into one mask; numbers with no member, such as
    /// 20 or 26, stay zero, so the result is not a solid run of ones.
    /// </summary>
    public static long MaxControlBits()
    {
        long control_bits = 0;
        var keys = EnumHelper<ControlType>.GetValues();
        foreach(var key in keys)
        {
            control_bits = control_bits | BitShift(key);
        }
        return control_bits;
    }

    /// <summary>
    /// Allows the iteration over keys
    /// </summary>
    public IEnumerator<KeyCombo> GetEnumerator()
    {
        // A public GetEnumerator is enough for foreach over the struct, yielding one combo per
        // value in EnumHelper's order. An iterator on a struct works on a copy taken at the call,
        // so later changes to the original are not seen.
        var keys = EnumHelper<ControlType>.GetValues();
        foreach (var key in keys)
        {
            yield return this[key];
        }
    }



    /// <summary>
    /// The explicit numbers leave gaps at 20, 26, 27, 30 to 32 and 39, and members after an
    /// explicit number count up from it, so PauseGame is 29 and SwitchSpectator is 38. Each number
    /// is also the member's bit in BitShift, so renumbering changes every mask. A new member needs
    /// a case in both indexer switches, or reading or writing its binding throws.
    /// </summary>
    public enum ControlType
    {
        MoveLeft = 0,
        MoveRight,
        MoveUp,
        MoveDown,
        
        UsePrimary,
        UseSecondary,
        ToggleBuildMode,
        Reload,
        ShowScore,
        NextWeapon,
        PreviousWeapon,   
        EquipPistol,
        EquipPrimary,
        EquipSecondary,
        UseItem,
        Interact,
        RotateBuilding,

        ReadyPlayer,
        ShowShop,
        Sprint,

        //Torches
        UseLaser = 21,
        UseNightvision,
        UseFlashlight,

        //Camera
        ZoomIn,
        ZoomOut,

        //Pausing
        CancelUI = 28,
        PauseGame,

        //Build mode
        InteractBuildingMode = 33,
        CancelBuildingMode,

        //FreeCam
        ToggleFreeCam,
        FreeCamUp,
        FreeCamDown,

        SwitchSpectator,

        StartChatting = 40,
        SendChatMessage
    }

    /// <summary>
    /// Any value without a case, including a cast number such as (ControlType)20, throws
    /// ArgumentOutOfRangeException instead of returning an empty binding.
    /// </summary>
    public KeyCombo this[ControlType key]
    {
        // KeyCombo is a struct, so the getter returns a copy; to change a binding, edit the copy
        // and assign it back through the setter.
        get
        {
            switch (key)
            {
                case ControlType.MoveLeft: return keys_MoveLeft;
                case ControlType.MoveRight: return keys_MoveRight;
                case ControlType.MoveUp: return keys_MoveUp;
                case ControlType.MoveDown: return keys_MoveDown;
                case ControlType.UsePrimary: return keys_UsePrimary;
                case ControlType.UseSecondary: return keys_UseSecondary;
                case ControlType.ToggleBuildMode: return keys_ToggleBuildMode;
                case ControlType.Reload: return keys_Reload;
                case ControlType.ShowScore: return keys_ShowScore;
                case ControlType.NextWeapon: return keys_NextWeapon;
                case ControlType.PreviousWeapon: return keys_PreviousWeapon;
                case ControlType.EquipPistol: return keys_EquipPistol;
                case ControlType.EquipPrimary: return keys_EquipPrimary;
                case ControlType.EquipSecondary: return keys_EquipSecondary;
                case ControlType.UseItem: return keys_UseItem;
                case ControlType.Interact: return keys_Interact;
                case ControlType.RotateBuilding: return keys_RotateBuilding;
                case ControlType.ReadyPlayer: return keys_ReadyPlayer;
                case ControlType.ShowShop: return keys_ShowShop;
                case ControlType.Sprint: return keys_Sprint;
                case ControlType.UseLaser: return keys_UseLaser;
                case ControlType.UseNightvision: return keys_UseNightvision;
                case ControlType.UseFlashlight: return keys_UseFlashlight;
                case ControlType.ZoomIn: return keys_ZoomIn;
                case ControlType.ZoomOut: return keys_ZoomOut;
                case ControlType.CancelUI: return keys_CancelUI;
                case ControlType.PauseGame: return keys_PauseGame;
                case ControlType.InteractBuildingMode: return keys_InteractBuildingMode;
                case ControlType.CancelBuildingMode: return keys_CancelBuildingMode;
                case ControlType.ToggleFreeCam: return keys_ToggleFreeCam;
                case ControlType.FreeCamUp: return keys_FreeCamUp;
                case ControlType.FreeCamDown: return keys_FreeCamDown;
                case ControlType.SwitchSpectator: return keys_SwitchSpectator;
                case ControlType.StartChatting: return keys_StartChatting;
                case ControlType.SendChatMessage: return keys_SendChatMessage;

                default:
                    throw new ArgumentOutOfRangeException(string.Format("The given key {0} has not been implemented", key));
            }
        }

        // ControlsSettings is itself a struct, so the setter changes only the variable it is
        // called on; setting a key on a local copy of an asset's settings leaves the asset
        // unchanged.
        set
        {
            switch (key)
            {
                case ControlType.MoveLeft: keys_MoveLeft = value; break;
                case ControlType.MoveRight: keys_MoveRight= value; break;
                case ControlType.MoveUp: keys_MoveUp= value; break;
                case ControlType.MoveDown: keys_MoveDown= value; break;
                case ControlType.UsePrimary: keys_UsePrimary= value; break;
                case ControlType.UseSecondary: keys_UseSecondary= value; break;
                case ControlType.ToggleBuildMode: keys_ToggleBuildMode= value; break;
                case ControlType.Reload: keys_Reload= value; break;
                case ControlType.ShowScore: keys_ShowScore= value; break;
                case ControlType.NextWeapon: keys_NextWeapon = value; break;
                case ControlType.PreviousWeapon: keys_PreviousWeapon = value; break;
                case ControlType.EquipPistol: keys_EquipPistol = value; break;
                case ControlType.EquipPrimary: keys_EquipPrimary= value; break;
                case ControlType.EquipSecondary: keys_EquipSecondary= value; break;
                case ControlType.UseItem: keys_UseItem= value; break;
                case ControlType.Interact: keys_Interact= value; break;
                case ControlType.RotateBuilding: keys_RotateBuilding= value; break;
                case ControlType.ReadyPlayer: keys_ReadyPlayer = value; break;
                case ControlType.ShowShop: keys_ShowShop = value; break;
                case ControlType.Sprint: keys_Sprint = value; break;
                case ControlType.UseLaser: keys_UseLaser = value; break;
                case ControlType.UseNightvision: keys_UseNightvision = value; break;
                case ControlType.UseFlashlight: keys_UseFlashlight = value; break;
                case ControlType.ZoomIn: keys_ZoomIn = value; break;
                case ControlType.ZoomOut: keys_ZoomOut = value; break;
                case ControlType.CancelUI: keys_CancelUI = value; break;
                case ControlType.PauseGame: keys_PauseGame= value; break;
                case ControlType.InteractBuildingMode: keys_InteractBuildingMode= value; break;
                case ControlType.CancelBuildingMode: keys_CancelBuildingMode= value; break;
                case ControlType.ToggleFreeCam: keys_ToggleFreeCam= value; break;
                case ControlType.FreeCamUp: keys_FreeCamUp= value; break;
                case ControlType.FreeCamDown: keys_FreeCamDown= value; break;
                case ControlType.SwitchSpectator: keys_SwitchSpectator= value; break;

                case ControlType.StartChatting: keys_StartChatting= value; break;
                case ControlType.SendChatMessage: keys_SendChatMessage= value; break;

                default:
                    throw new ArgumentOutOfRangeException(string.Format("The given key {0} has not been implemented", key));
            }
        }
    }

    /// <summary>
    /// Falls back to ValueType.Equals, which compares every field, including each Key's changeable
    /// flag that Key.IsSame ignores.
    /// </summary>
    public static bool operator ==(ControlsSettings lhs, ControlsSettings rhs)
    {
        return lhs.Equals(rhs);
    }

    public static bool operator !=(ControlsSettings lhs, ControlsSettings rhs)
    {
        return !lhs.Equals(rhs);
    }

    /// <summary>
    /// Gets a list of conflicting keys
    /// </summary>
    public IEnumerable<KeyValuePair<ControlType, ControlType>> GetConficts()
    {
        // Lazily yields each unordered pair once, because j starts at i+1: a clash between Reload
        // and Interact comes out in only one order. If EnumHelper returns all 35 declared members,
        // that is 35*34/2 = 595 comparisons. The equality guard matters only if the value list
        // holds a duplicate.
        var targetControls = EnumHelper<ControlType>.GetValues();
        for (int i = 0; i < targetControls.Length; ++i)
        {
            for(int j=i+1; j < targetControls.Length; ++j)
            {
                var control_one = targetControls[i];
                var control_two = targetControls[j];

                if(control_one == control_two) { continue; }

                var combo_one = this[control_one];
                var combo_two = this[control_two];

                // An unset Key (no modifiers, key 0) equals every other unset Key, so both sides
                // are checked for validity to keep empty slots from counting as clashes.
                var one_primary_valid = combo_one.primary.Valid();
                var one_secondary_valid = combo_one.secondary.Valid();
                var two_primary_valid = combo_two.primary.Valid();
                var two_secondary_valid = combo_two.secondary.Valid();

                // Every pairing of primary and secondary keys is tested, so two controls sharing
                // any valid key are reported.
                var targetCollides = false;
                // Keys are compared whole: Left shift plus a key does not match the bare key, and
                // Left shift does not match Right shift.
                targetCollides |= (one_primary_valid && combo_one.primary.IsSame(combo_two.primary) && two_primary_valid);
                targetCollides |= (one_primary_valid && combo_one.primary.IsSame(combo_two.secondary) && two_secondary_valid);
                targetCollides |= (one_secondary_valid && combo_one.secondary.IsSame(combo_two.primary) && two_primary_valid);
                targetCollides |= (one_secondary_valid && combo_one.secondary.IsSame(combo_two.secondary) && two_secondary_valid);

                if (targetCollides)
                {
                    yield return new KeyValuePair<ControlType, ControlType>(control_one, control_two);
                }
            }
        }

    }

    /// <summary>
    /// Holds two alternative keys for one control; GetConficts treats each valid one as taken.
    /// </summary>
    [Serializable]
    public struct KeyCombo
    {
        public Key primary;
        public Key secondary;

        public KeyCombo(Key p, Key s)
        {
            primary = p;
            secondary = s;
        }

        /// <summary>
        /// Compares slot by slot, so (A, B) and (B, A) are not the same combo even though they hold
        /// the same keys.
        /// </summary>
        public bool IsSame(KeyCombo rhs)
        {
            return primary.IsSame(rhs.primary) && secondary.IsSame(rhs.secondary);
        }

        public override string ToString()
        {
            return "{primary=" + primary.ToString() + ",secondary=" + secondary.ToString() + "}";
        }

        /// <summary>
        /// Joins two valid keys as "primary / secondary", or shows whichever one is valid. A combo
        /// with neither key valid throws, so callers must not format empty bindings, whereas
        /// Key.Fancy returns "None".
        /// </summary>
        public string Fancy()
        {
            if (primary.Valid() && secondary.Valid())
            {
                return primary.Fancy() + " / " + secondary.Fancy();
            }
            if (primary.Valid())
            {
                return primary.Fancy();
            }
            if (secondary.Valid())
            {
                return secondary.Fancy();
            }
            throw new Exception("Something has gone wrong");
        }

        /// <summary>
        /// Holds one key with optional Shift, Control and Alt requirements; each modifier is None
        /// or names the side, Left or Right.
        /// </summary>
        [Serializable]
        public struct Key
        {
            public enum ModifierAllowed
            {
                None = 0,
                Left = 1,
                Right = 2,
            }

            public ModifierAllowed modifier_shift;
            public ModifierAllowed modifier_control;
            public ModifierAllowed modifier_alt;
            public InputCode key;

            /// <summary>
            /// Set by the constructor and compared by ==, but ignored by Valid and IsSame.
            /// </summary>
            public bool changeable;

            public Key(ModifierAllowed shift, ModifierAllowed control, ModifierAllowed alt, InputCode key, bool changeable)
            {
                modifier_shift = shift;
                modifier_control = control;
                modifier_alt = alt;
                this.key = key;
                this.changeable = changeable;
            }

            /// <summary>
            /// check if this is valid, a Key with no modifier and no key input code is not valid
            /// </summary>
            public bool Valid()
            {
                // A lone modifier counts as valid, so Left shift with key 0 passes, while all None
                // with key 0 fails; InputCode 0 is read as "no key".
                return modifier_shift != ModifierAllowed.None ||
                    modifier_control != ModifierAllowed.None ||
                    modifier_alt != ModifierAllowed.None ||
                    key != 0;
            }

            public bool IsSame(Key rhs)
            {
                return (modifier_alt == rhs.modifier_alt) &&
                       (modifier_control == rhs.modifier_control) &&
                       (modifier_shift == rhs.modifier_shift) &&
                       (key == rhs.key);
            }

            public override string ToString()
            {
                // "{{" and "}}" are literal braces. Each set modifier adds its side name and " + "
                // in shift, control, alt order, and the key is always printed, even when it is 0.
                return string.Format("{{{0}{1}{2}{3}}}",
                    modifier_shift != ModifierAllowed.None ? string.Format("{0} + ", modifier_shift): "",
                    modifier_control != ModifierAllowed.None ? string.Format("{0} + ", modifier_control)  : "",
                    modifier_alt != ModifierAllowed.None ? string.Format("{0} + ", modifier_alt ) : "",
                    key  
                    );
            }

            public string Fancy()
            {
                // Collects at most four parts (three modifiers and the key), which fills the
                // four-slot array. The order is shift, alt, control, key, unlike ToString's shift,
                // control, alt.
                var elems = new StackArray_4<string>();
                var i = 0;

                if (modifier_shift != ModifierAllowed.None)
                {
                    elems[i++] = modifier_shift.ToString();
                }
                if (modifier_alt != ModifierAllowed.None)
                {
                    elems[i++] = modifier_alt.ToString();
                }
                if (modifier_control != ModifierAllowed.None)
                {
                    elems[i++] = modifier_control.ToString();
                }
                if (key != 0)
                {
                    elems[i++] = LocalisedString(key) ?? key.ToString();
                }

                // i is 0 to 4 here, and 0 means an unset key and gives "None". For example, Left
                // shift plus a key makes two parts: "Left + <key name>".
                switch (i)
                {
                    case 0: return "None";
                    case 1: return elems[0];
                    case 2: return string.Format("{0} + {1}", elems[0], elems[1]);
                    case 3: return string.Format("{0} + {1} + {2}", elems[0], elems[1], elems[2]);
                    case 4: return string.Format("{0} + {1} + {2} + {3}", elems[0], elems[1], elems[2], elems[3]);
                    default:
                        throw new Exception(string.Format("Unkown index {0}", i));
                }
            }

            private static string LocalisedString(InputCode code)
            {
                // Looks up "KEY." plus the upper-cased enum name, so a member named Space becomes
                // "KEY.SPACE"; with no entry the plain enum name is returned.
                var name = code.ToString();
                var locationKey = "KEY."+name.ToUpper();
                if (LocalisationManager.DoesLocalisationExistParsed(locationKey))
                {
                    return LocalisationManager.GetLocalisationParsed(locationKey);
                }
                else
                {
                    return name;
                }
            }
        }
    }
}

/// <summary>
/// Lets callers write control.BitShift() to get the same value as
/// ControlsSettings.BitShift(control).
/// </summary>
internal static class ControlTypeExtensions
{
    public static long BitShift(this ControlsSettings.ControlType e)
    {
        return ControlsSettings.BitShift(e);
    }
}
