/*
 * Manages a character's three weapon slots and one usable item. It creates weapon instances from
 * prefabs under a holding transform, keeps one held item at a time in currentlyEquipped, and
 * raises global callbacks when slots or the held item change. Weapons come in through SetWeapon,
 * or through TryEquipDefault on the host at start, which stores a hidden instance and may equip
 * it. EquipWeaponIndex, EquipNextWeapon and EquipPreviousWeapon then pick a filled slot, move its
 * item under GunHolderTransform through EquipItem, and fire the equip callbacks. Dropping moves
 * the current weapon into a pushed DroppedWeapon object and refills its slot with the default
 * pistol when the masks overlap. While a usable item is in hand, isItemBeingUsed blocks weapon
 * swaps until its finish callback re-equips the current slot.
 */
using System;
using Sirenix.OdinInspector;
using UnityEngine;

public class ZS_ItemSelector : ZS_MonoBehaviour
{
    /// <summary>
    /// Bit flags, so one weapon can fit several slots; bit n belongs to WeaponSlot value n, as
    /// GetWeaponMask maps them.
    /// </summary>
    [System.Serializable, System.Flags]
    public enum WeaponMask
    {
        Slot_1 = 1 << 0,
        Slot_2 = 1 << 1,
        Slot_3 = 1 << 2,
    }

    /// <summary>
    /// These values index weaponList directly, so they must stay within 0..Count-1.
    /// </summary>
    [System.Serializable]
    public enum WeaponSlot
    {
        Slot_1 = 0,
        Slot_2 = 1,
        Slot_3 = 2,
    }

    /// <summary>
    /// True from the start of a UseUsableItem call until OnUsableFinished. While it is set,
    /// EquipItem refuses every swap and no second use can start.
    /// </summary>
    private bool isItemBeingUsed = false;
    private ZS_UsableItem usableItem = null;
    /// <summary>
    /// Changed only by EquipWeaponIndex, and only after EquipItem has succeeded.
    /// </summary>
    private WeaponSlot currentWeaponIndex = WeaponSlot.Slot_1;
    private ZS_WeaponBase[] weaponList = new ZS_WeaponBase[EnumHelper<WeaponSlot>.Count];
    /// <summary>
    /// When this is false, SetWeapon equips a newly stored weapon at once. Equip and UnEquip check
    /// it so their work is not done twice.
    /// </summary>
    private bool weaponEquipped = false;
    private bool weaponUnequipped = false;
    /// <summary>
    /// May hold the usable item rather than a weapon; EquipItem holsters it before taking the next
    /// one.
    /// </summary>
    private ZS_Holdableitem currentlyEquipped;
    /// <summary>
    /// Read by Trigger_Draw: true plays the draw animation, false just shows the current weapon.
    /// </summary>
    private bool triggerDraw = true;

    [Tooltip("This is where an unequipped item will be placed"), SerializeField] 
    private Transform itemParentTransform;
    [SerializeField, ReadOnly]
    private Transform gunHolderTransform = null;
    [SerializeField]
    private ZS_SetPositionAndRotationFromTarget gunBarrelConstraint = null;
    [SerializeField]
    private ZS_SetPositionAndRotationFromTarget bulletEjectionConstraint = null;
    [SerializeField]
    private ZS_SetPositionAndRotationFromTarget magazineEjectionConstraint = null;
    [SerializeField]
    private ZS_CharacterControl characterController = null;
    [SerializeField]
    private ZS_WeaponBase defaultPistol = null;
    [SerializeField]
    private ZS_Skill_AutoReloadHelper skillAutoReload = new ZS_Skill_AutoReloadHelper(true);
    [SerializeField]
    private ZS_Skill_StartingWeaponHelper skillStartingWeapon = new ZS_Skill_StartingWeaponHelper(true);

    [SerializeField] 
    private ZS_AnimationWeaponReceiver weaponAnimator = null;
    [SerializeField] 
    private AnimatorEvents animatorEvents = null;
    
    public Transform GunHolderTransform { get => gunHolderTransform; set => gunHolderTransform = value; }
    public Transform GunBarrelConstraint { get => gunBarrelConstraint.transform; }

    public Transform BulletEjectConstraint { get => bulletEjectionConstraint.transform; }
    public Transform MagazineejectionConstraint { get => magazineEjectionConstraint.transform; }

    /// <summary>
    /// Falls back to this object's own transform and caches it in the field. SetWeapon and
    /// HolsterCurrentItem read the field directly, so they see the cached value afterwards.
    /// </summary>
    public Transform ItemParentTransform
    {
        get
        {
            if (itemParentTransform == null)
            {
                itemParentTransform = transform;
            }

            return itemParentTransform;
        }
    }

    public ZS_AnimationWeaponReceiver WeaponAnimator => weaponAnimator;

    public AnimatorEvents AnimatorEvents => animatorEvents;

    public bool TriggerDraw
    {
        get => triggerDraw;
        set => triggerDraw = value;
    }

    /// <summary>
    /// EquipItem wires the held weapon's AimChangeCallback to AimChange, which forwards the aim
    /// state here; HolsterCurrentItem unwires it.
    /// </summary>
    public Action<bool> OnAimingChangeCallback { get; set; }

    /// <summary>
    /// Rebuilt on wake so there is one empty entry per WeaponSlot.
    /// </summary>
    protected void Awake()
    {
        weaponList = new ZS_WeaponBase[EnumHelper<WeaponSlot>.Count];
    }

    protected void Start()
    {
        // Starting weapons are handed out only by the host.
        if(PlatformIntegrationBase.Matchmaking.AreWeHost)
        {
            TryEquipDefault();
        }
    }

    /// <summary>
    /// The default pistol goes in first. The skill's starting weapon can then replace it, because
    /// TryEquipDefault overwrites slots that hold a default weapon.
    /// </summary>
    private void TryEquipDefault()
    {
        TryEquipDefault(defaultPistol);

        if (characterController != null)
        {
            TryEquipDefault(skillStartingWeapon.Value(characterController.Owner));
        }
    }

    private void TryEquipDefault(ZS_WeaponBase weapon)
    {
        if(weapon == null)
        {
            return;
        }
        
        // A weapon whose mask has several bits is placed in every matching slot that is empty or
        // holds a default weapon, one fresh instance per slot.
        var weaponMask = weapon.ItemMask;
        
        // Position i in this array is used as the weaponList index, so WeaponMask values must come
        // back in WeaponSlot order. For example, mask Slot_1|Slot_3 matches i=0 and i=2 and fills
        // Slot_1 and Slot_3.
        var weaponMasks = EnumHelper<WeaponMask>.GetValues();

        for (int i = 0; i < weaponMasks.Length; i++)
        {
            var criteria = weaponMasks[i];

            if ((weaponMask & criteria) > 0 && (weaponList[i] == null || weaponList[i].IsDefaultWeapon))
            {
                //Can be placed there
                WeaponSlot weaponSlot = GetWeaponSlot(criteria);
                //Set the prefab as default so when you drop this weapon ( even if it was started with, it's temporary )
                //will make it the other pistol.
                SetWeapon(weaponSlot, weapon, true);
                // This call is not forced, so it switches only when the target differs from the
                // current slot. SetWeapon has already equipped the weapon if the hand was empty.
                EquipWeaponIndex(weaponSlot, false);
            }
        }
    }

    private ZS_WeaponBase InstantiateWeapon(ZS_WeaponBase weaponPrefab)
    {
        return ZS_WeaponBase.InstantiateWeapon(weaponPrefab, ItemParentTransform);
    }

    private ZS_WeaponBase InstantiateDefaultWeapon()
    {
        var weapon = InstantiateWeapon(defaultPistol);
        weapon.IsDefaultWeapon = true;

        return weapon;
    }

    /// <summary>
    /// Shows or hides whatever is in hand, so something must have been equipped first.
    /// </summary>
    public void ShowEquippedItem(bool shouldShow)
    {
        currentlyEquipped.gameObject.SetActive(shouldShow);
    }

    /// <summary>
    /// Resizes in the editor, keeping the first min(old, new) entries; for example, a 2-entry array
    /// grows to 3 with the third entry null.
    /// </summary>
    protected override void OnValidate()
    {
        base.OnValidate();
        int size = EnumHelper<WeaponSlot>.Count;

        if (weaponList.Length != size)
        {
            Debug.LogWarning("There should be a certain amount of items( they can be empty )");
            ZS_WeaponBase[] items = new ZS_WeaponBase[size];

            for (int i = 0, iMax = Mathf.Min(size, weaponList.Length); i < iMax; ++i)
            {
                items[i] = weaponList[i];
            }

            weaponList = items;
        }
    }

    /// <summary>
    /// Returns false when no weapon is in hand, so an empty hand does not count as a default
    /// weapon.
    /// </summary>
    public bool IsCurrentWeaponDefault()
    {
        var weapon = GetCurrentWeapon();
        if (weapon == null)
        {
            return false;
        }

        return IsDefaultWeapon(weapon);
    }

    public bool IsDefaultWeapon(ZS_WeaponBase weapon)
    {
        return weapon.IsDefaultWeapon;
    }

    /// <summary>
    /// Only an equipped weapon that is not a default can be dropped.
    /// </summary>
    public bool CanDropCurrentWeapon()
    {
        return GetCurrentWeapon() != null && !IsCurrentWeaponDefault();
    }


    public ZS_DroppedWeapon DropCurrentWeapon()
    {
        var droppedWeaponPrefab = Resources.Load<ZS_DroppedWeapon>("Weapons/Helper/DroppedWeapon");

        // The loaded prefab is made inactive so the copy below starts inactive. The copy is
        // switched on only at the end, once the weapon is parented and pushed.
        droppedWeaponPrefab.gameObject.SetActive(false);

        var slot = GetCurrentWeaponSlot();
        var weapon = GetCurrentWeapon();

        var droppedWeapon = Instantiate(droppedWeaponPrefab);
        droppedWeapon.transform.position = transform.position;

        //Equip the next one
        EquipNextWeapon();
        //Remove the weapon
        RemoveWeapon(slot);

        // The slot gets the default pistol only if its mask overlaps the pistol's ItemMask.
        // EquipNextWeapon ran while the slot was still filled. So if the dropped weapon was the
        // only one, the character stays on this slot, and SetWeapon then force-equips the new
        // pistol there.
        if ((GetWeaponMask(slot) & defaultPistol.ItemMask) > 0)
        {
            //Set it to empty
            SetWeaponDefault(slot);
        }

        // These steps run after the refill because equipping the pistol holsters the dropped
        // weapon if it is still held, which hides it and moves it back under ItemParentTransform.
        weapon.gameObject.SetActive(true);
        // Passes a null player, controller and animator events, keeping only this selector.
        weapon.AssignCharacterController(null, null, this, null);
        weapon.transform.SetParent(droppedWeapon.transform);

        ZS_Vector3 dir = transform.forward;
        droppedWeapon.Push(dir);

        droppedWeapon.gameObject.SetActive(true);

        return droppedWeapon;
    }

    /// <summary>
    /// Listeners are told the slot is null before it is actually cleared.
    /// </summary>
    private void RemoveWeapon(WeaponSlot weaponSlot)
    {
        if (GlobalCallbackSystem.CallbackSystemHelperBase<ZS_IOnWeaponChanged>.ShouldCall())
        {
            ZS_IOnWeaponChangedHelper.Call(this, weaponSlot, null);
        }

        weaponList[(int) weaponSlot] = null;
    }

    /// <summary>
    /// Forced, so the current slot is shown again even though it is already current; nothing
    /// happens again until UnEquip runs.
    /// </summary>
    internal void Equip()
    {
        if (weaponEquipped == false)
        {
            weaponEquipped = true;
            EquipWeaponIndex(currentWeaponIndex, true);
        }
    }

    /// <summary>
    /// weaponUnequipped is set even when nothing was equipped; EquipWeaponIndex clears it.
    /// </summary>
    internal void UnEquip()
    {
        if (weaponEquipped)
        {
            weaponEquipped = false;
            HolsterCurrentItem(currentlyEquipped);
        }

        weaponUnequipped = true;
    }

    public void SetWeaponPrefab(WeaponSlot itemSlot, ZS_WeaponBase prefab)
    {
        SetWeapon(itemSlot, prefab, false);
    }

    public void SetWeaponDefault(WeaponSlot itemSlot)
    {
        SetWeapon(itemSlot, defaultPistol, true);
    }

    public virtual void SetWeapon(WeaponSlot itemSlot, ZS_WeaponBase prefab, bool isDefault)
    {
        var oldItem = weaponList[(int) itemSlot];

        //If we're trying to put the same item into the same spot, do nothing, this method will get called on each weapon pick up
        if (oldItem != null && oldItem.OrigPrefab == prefab)
        {
            return;
        }

        // The instance is created under ItemParentTransform. IsDefaultWeapon is set before storing
        // so drop checks see it.
        var instantiatedItem = InstantiateWeapon(prefab);
        instantiatedItem.IsDefaultWeapon = isDefault;

        SetWeapon(itemSlot, instantiatedItem);
    }

    /// <summary>
    /// If the slot already holds an item with the same OrigPrefab, the method returns without
    /// touching the slot. Otherwise the old instance gets OnUnequip and is destroyed before the new
    /// one is parented, hidden, bound to an owner and stored.
    /// </summary>
    public void SetWeapon(WeaponSlot itemSlot, ZS_WeaponBase item)
    {
        var oldItem = weaponList[(int) itemSlot];

        if (oldItem != null)
        {
            if (oldItem.OrigPrefab == item.OrigPrefab)
            {
                return;
            }
            
            oldItem.OnUnequip();
            Destroy(oldItem.gameObject);
        }

        item.transform.SetParent(itemParentTransform);

        // hide the item we added
        item.gameObject.SetActive(false);

        // Without a CharacterControl, the owner comes from ZS_ServerManagment's current player and
        // no controller is set.
        if (characterController != null)
        {
            item.AssignCharacterController(
                characterController.OwningPlayer,
                characterController,
                this,
                animatorEvents);
        }
        else
        {
            //For ES2, we haven't instantiated this, so assume the player after the host (eg themselves)
            item.AssignCharacterController(
                SingletonBase<ZS_ServerManagment>.Instance.GetCurrentPlayer(false),
                null,
                this,
                animatorEvents);
        }

        item.transform.localPosition = Vector3.zero;
        item.transform.localRotation = Quaternion.identity;
        weaponList[(int)itemSlot] = item;

        if (GlobalCallbackSystem.CallbackSystemHelperBase<ZS_IOnWeaponChanged>.ShouldCall())
        {
            ZS_IOnWeaponChangedHelper.Call(this, itemSlot, item);
        }

        // Equips automatically when the hand is empty or when the replaced slot is the current
        // one. It is forced so the same-slot early return in EquipWeaponIndex does not skip it.
        if (weaponEquipped == false || currentWeaponIndex == itemSlot)
        {
            weaponEquipped = true;
            EquipWeaponIndex(itemSlot, true);
        }
    }

    [ContextMenu("Equip Next Weapon")]
    public void EquipNextWeapon()
    {
        for (int i = 1; i < weaponList.Length; ++i)
        {
            int index = ZS_Utilities.WrapNumber((int) currentWeaponIndex + i, 0, weaponList.Length);

            WeaponSlot weaponSlot = (WeaponSlot) index;

            if (weaponList[index] != null)
            {
                EquipWeaponIndex(weaponSlot);
                return;
            }
        }
        //There is only one weapon, so try to equip it again.
        EquipWeaponIndex(currentWeaponIndex);
    }

    [ContextMenu("Equip Previous Weapon")]
    public void EquipPreviousWeapon()
    {
        for (int i = 1; i < weaponList.Length; ++i)
        {
            int index = ZS_Utilities.WrapNumber((int)currentWeaponIndex - i, 0, weaponList.Length);

            WeaponSlot weaponSlot = (WeaponSlot)index;

            if (weaponList[index] != null)
            {
                EquipWeaponIndex(weaponSlot);
                return;
            }
        }

        //There is only one weapon, so try to equip it again.
        EquipWeaponIndex(currentWeaponIndex);
    }

    /// <summary>
    /// Undoes EquipItem. For weapons it removes the aim and reload listeners; it then hides the
    /// item and moves it back under ItemParentTransform. A null item is only logged.
    /// </summary>
    private void HolsterCurrentItem(ZS_Holdableitem item)
    {
        var weapon = item as ZS_WeaponBase;
        if (weapon != null)
        {
            weapon.AimChangeCallback.RemoveListener(AimChange);
            weapon.OnReloadCallback.RemoveListener(OnGunReload);
        }

        if (item != null)
        {
            item.OnUnequip();
            item.gameObject.SetActive(false);
            item.transform.SetParent(itemParentTransform);
        }
        else
        {
            Debug.LogError(
                "The weapon we're trying to holster is null. This shouldn't really happen but hopefully it's " +
                "not fatal");
        }
    }

    protected virtual void AimChange(bool isAiming)
    {
        if (OnAimingChangeCallback != null)
        {
            OnAimingChangeCallback(isAiming);
        }
    }

    /// <summary>
    /// Returns false while a usable item is in use and leaves the hand alone. Otherwise it holsters
    /// the held item and copies the item's GunTransform local pose onto GunHolderTransform, so each
    /// item's offset lives on the holder. The item then sits at the holder's origin with unit
    /// scale.
    /// </summary>
    private bool EquipItem(ZS_Holdableitem item)
    {
        if (isItemBeingUsed)
        {
            return false;
        }

        var current = weaponList[(int)currentWeaponIndex];

        if (currentlyEquipped)
        {
            HolsterCurrentItem(currentlyEquipped);
        }

        var transform = item.GunTransform;
        //Guns don't bounce with us since they're constrained to weapon slots
        GunHolderTransform.localPosition = transform.localPosition;   // place position
        GunHolderTransform.localEulerAngles = transform.localEulerAngles;      // set angles, local to our character
        GunHolderTransform.localScale = transform.localScale;

        // Stays hidden here; Trigger_Draw or ShowEquippedItem makes it visible.
        item.gameObject.SetActive(false);
        item.transform.SetParent(GunHolderTransform.transform);
        item.transform.localPosition = Vector3.zero;
        item.transform.localRotation = Quaternion.identity;
        item.transform.localScale = Vector3.one;

        currentlyEquipped = item;

        var weapon = item as ZS_WeaponBase;
        if (weapon != null)
        {
            // Matches the RemoveListener calls in HolsterCurrentItem, so each equip adds one
            // listener and each holster removes it.
            weapon.AimChangeCallback.AddListener(AimChange);
            weapon.OnReloadCallback.AddListener(OnGunReload);
        }

        return true;
    }

    /// <summary>
    /// Plays the draw animation through the weapon animator or, when drawing is off, shows the
    /// current weapon right away.
    /// </summary>
    internal void Trigger_Draw()
    {
        if (TriggerDraw)
        {
            WeaponAnimator.Trigger_Draw();
        }
        else
        {
            GetCurrentWeapon().gameObject.SetActive(true);
        }
    }

    private void EquipItemPost(ZS_Holdableitem item)
    {
        item.OnEquipped();
    }

    /// <summary>
    /// Equips the first filled slot at or after index, wrapping around. For example, with slots
    /// [null, B, null] and index Slot_3, the search goes Slot_3, Slot_1, Slot_2 and equips B. When
    /// force is false and that slot is already current, it stops after the try-changing callback
    /// has fired.
    /// </summary>
    public virtual void EquipWeaponIndex(WeaponSlot index, bool force = false)
    {
        var wrappedIndex = (WeaponSlot) ZS_Utilities.WrapNumber((int) index, 0, weaponList.Length);

        while (GetWeapon(wrappedIndex) == null)
        {
            wrappedIndex = (WeaponSlot) ZS_Utilities.WrapNumber((int) wrappedIndex + 1, 0, weaponList.Length);

            // If every slot is empty, the search stops after a full cycle with nextItem null,
            // which is logged below.
            if (wrappedIndex == index)
            {
                break;
            }
        }

        // Read before currentWeaponIndex changes, so the callbacks can report both the old and the
        // new slot.
        var currentIndex = currentWeaponIndex;
        var currentItem = weaponList[(int) currentWeaponIndex];
        var nextItem = weaponList[(int) wrappedIndex];

        if (GlobalCallbackSystem.CallbackSystemHelperBase<ZS_IOnItemEquipTryChanging>.ShouldCall())
        {
            ZS_IOnItemEquipTryChangingHelper.Call(this, currentIndex, currentItem, wrappedIndex, nextItem);
        }

        if (currentWeaponIndex == wrappedIndex && !force)
        {
            return;
        }

        if (nextItem == null)
        {
            DebugWrapper.LogException(
                $"Can't equip a weapon as there is nothing ther eto equip, index={index}, nextIndex={wrappedIndex}",
                DebugWrapper.ErrorSeverity.RecoverableError);
        }
        else
        {
            // A failed equip, which happens while a usable item is in use, returns before any
            // timestamp, index or callback changes.
            if (EquipItem(nextItem) == false)
            {
                DebugWrapper.LogException($"Failed to equip the weapon '{nextItem}'",
                    DebugWrapper.ErrorSeverity.RecoverableError);
                return;
            }

            if (currentItem != null)
            {
                currentItem.UnequipTime = Time.time;
            }

            if (nextItem != null)
            {
                nextItem.EquipTime = Time.time;

                if (characterController != null)
                {
                    // A non-zero skill value is the number of seconds a weapon must have been away
                    // before drawing it again reloads it. For example, with value 5, a weapon put
                    // away at 10s and drawn at 16s has 6 ≥ 5, so ForceReload runs.
                    var reloadAfter = skillAutoReload.Value(characterController.Owner);
                    if (reloadAfter != 0f)
                    {
                        var timeDifference = nextItem.EquipTime - nextItem.UnequipTime;
                        if (timeDifference >= reloadAfter)
                        {
                            nextItem.ForceReload();
                        }
                    }
                }
            }

            if (currentItem != null && GlobalCallbackSystem.CallbackSystemHelperBase<ZS_IOnWeaponUnequipped>.ShouldCall())
            {
                    // currentWeaponIndex still holds the old slot here, so this callback gets the
                    // slot being left.
                    ZS_IOnWeaponUnequippedHelper.Call(this, currentWeaponIndex, currentItem);
                }
            
            if (GlobalCallbackSystem.CallbackSystemHelperBase<ZS_IOnWeaponEquipped>.ShouldCall())
            {
                    ZS_IOnWeaponEquippedHelper.Call(this, wrappedIndex, nextItem);
                }

            // Hands the three constraint components to the new weapon before its OnEquipped runs.
            nextItem.ApplyConstraints(gunBarrelConstraint, bulletEjectionConstraint, magazineEjectionConstraint);

            currentWeaponIndex = wrappedIndex;
            weaponUnequipped = false;

            EquipItemPost(nextItem);

            if (GlobalCallbackSystem.CallbackSystemHelperBase<ZS_IOnItemEquippedChanged>.ShouldCall())
            {
                ZS_IOnItemEquippedChangedHelper.Call(this, currentIndex, currentItem, wrappedIndex, nextItem);
            }
        }
    }

    protected virtual void OnGunReload()
    {
    }

    /// <summary>
    /// Each fire method passes the call to the weapon in hand and does nothing when
    /// GetCurrentWeapon returns null. The overloads that take a target set it on the weapon first.
    /// </summary>
    public virtual void FirePrimary(ZS_WeaponTrigger.TriggerState triggerState)
    {
        var weapon = GetCurrentWeapon();

        if (weapon != null)
        {
            weapon.FirePrimary(triggerState);
        }
    }

    public virtual void FirePrimary(ZS_Vector3 target, ZS_WeaponTrigger.TriggerState triggerState)
    {
        var weapon = GetCurrentWeapon();

        if (weapon != null)
        {
            weapon.SetTargetLocation(target);
            weapon.FirePrimary(triggerState);
        }
    }

    public virtual void FireSecondary(ZS_WeaponTrigger.TriggerState triggerState)
    {
        var weapon = GetCurrentWeapon();

        if (weapon != null)
        {
            weapon.FireSecondary(triggerState);
        }
    }

    public virtual void FireSecondary(ZS_Vector3 target, ZS_WeaponTrigger.TriggerState triggerState)
    {
        var weapon = GetCurrentWeapon();
        if (weapon != null)
        {
            weapon.SetTargetLocation(target);
            weapon.FireSecondary(triggerState);
        }
    }

    public ZS_WeaponBase GetWeapon(WeaponSlot weaponSlot)
    {
        return weaponList[(int) weaponSlot];
    }

    /// <summary>
    /// Returns null when the current slot is empty or its weapon's IsEquipped is false;
    /// IsCurrentWeaponEquipped runs the same test as a bool.
    /// </summary>
    public ZS_WeaponBase GetCurrentWeapon()
    {
        var theWeapon = weaponList[(int) currentWeaponIndex];

        if (theWeapon != null && theWeapon.IsEquipped)
        {
            return theWeapon;
        }

        return null;
    }

    public bool IsCurrentWeaponEquipped()
    {
        var theWeapon = weaponList[(int) currentWeaponIndex];

        return theWeapon != null && theWeapon.IsEquipped;
    }

    /// <summary>
    /// Maps each slot to its single mask bit; any other value throws.
    /// </summary>
    public static WeaponMask GetWeaponMask(WeaponSlot itemSlot)
    {
        switch (itemSlot)
        {
            case WeaponSlot.Slot_1:
                return WeaponMask.Slot_1;
            case WeaponSlot.Slot_2:
                return WeaponMask.Slot_2;
            case WeaponSlot.Slot_3:
                return WeaponMask.Slot_3;
            default:
                throw new ArgumentOutOfRangeException(nameof(itemSlot), itemSlot, null);
        }
    }

    /// <summary>
    /// The lowest set bit wins, so Slot_2|Slot_3 gives Slot_2; a mask with none of the three bits
    /// throws.
    /// </summary>
    public static WeaponSlot GetWeaponSlot(WeaponMask itemMask)
    {
        if ((WeaponMask.Slot_1 & itemMask) > 0)
        {
            return WeaponSlot.Slot_1;
        }
        if ((WeaponMask.Slot_2 & itemMask) > 0)
        {
            return WeaponSlot.Slot_2;
        }
        if ((WeaponMask.Slot_3 & itemMask) > 0)
        {
            return WeaponSlot.Slot_3;
        }

        throw new System.NotImplementedException(itemMask.ToString());
    }

    public WeaponSlot GetCurrentWeaponSlot()
    {
        return currentWeaponIndex;
    }

    /// <summary>
    /// Returns the live array, so writes through it change slots without raising callbacks.
    /// </summary>
    public ZS_WeaponBase[] GetWeaponList()
    {
        return weaponList;
    }

    public virtual void UpdateInitialState(PlayerIdentity player)
    {
    }
    
    /// <summary>
    /// Applies to every stored weapon, not just the one in hand, and skips empty slots.
    /// </summary>
    public void EnableBerserkMode(bool enable, float damage)
    {
        foreach (var weapon in weaponList)
        {
            if(weapon == null)
            {
                continue;
            }
            
            weapon.EnableBerserkMode(enable, damage);
        }
    }
    
    /// <summary>
    /// Replaces the single usable item: the previous one is destroyed, and the new one is hidden
    /// under ItemParentTransform and bound to the character. Unlike SetWeapon, this has no fallback
    /// for a null characterController.
    /// </summary>
    public void SetUsableItem(ZS_UsableItem item)
    {
        if (usableItem != null)
        {
            Destroy(usableItem.gameObject);
            usableItem = null;
        }

        item.transform.SetParent(itemParentTransform);

        // hide the item we added
        item.gameObject.SetActive(false);

        item.AssignCharacterController(
            characterController.OwningPlayer,
            characterController,
            this,
            animatorEvents);

        item.transform.localPosition = Vector3.zero;
        item.transform.localRotation = Quaternion.identity;
        usableItem = item;

        if (GlobalCallbackSystem.CallbackSystemHelperBase<ZS_IOnUsableItemChanged>.ShouldCall())
        {
            ZS_IOnUsableItemChangedHelper.Call(this, item);
        }
    }

    /// <summary>
    /// Starts a use only when an item exists, reports CanUse and no use is running. The flag is set
    /// after EquipItem because EquipItem refuses while it is set; from then on it blocks weapon
    /// swaps until OnUsableFinished is called back.
    /// </summary>
    public void UseUsableItem(ZS_Vector3 target)
    {
        var usable = GetUsableItem();

        if (usable != null && usable.CanUse() && !isItemBeingUsed)
        {
            EquipItem(usable);
            EquipItemPost(usable);
            isItemBeingUsed = true;
            usable.Use(OnUsableFinished, target);
        }
    }

    /// <summary>
    /// Clears the lock first, because EquipItem refuses while it is set. It then force-equips the
    /// current slot, since the slot index did not change during the use.
    /// </summary>
    private void OnUsableFinished()
    {
        isItemBeingUsed = false;
        EquipWeaponIndex(currentWeaponIndex, true);
    }

    public ZS_UsableItem GetUsableItem()
    {
        return usableItem;
    }
}
