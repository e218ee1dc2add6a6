/*
 * Presents a weapon lying in the world and lets a player take it. Start moves the child weapon
 * under a generated pivot, and each Update bobs that pivot by a curve, spins it continuously, and
 * applies a simple gravity fall while the object is pushed. Interacting goes through the required
 * ZS_Interactable to Pickup. Pickup fills the first free slot the weapon allows or swaps the
 * weapon into the current slot, and destroys the dropped object on success.
 */
using UnityEngine;

[RequireComponent(typeof(ZS_Interactable))]
public class ZS_DroppedWeapon : ZS_MonoBehaviour
{
    /// <summary>
    /// Added to the curve value, so the pivot sits at curve(progress) + floatingHeight above this
    /// object.
    /// </summary>
    [SerializeField] private float floatingHeight;

    [Tooltip("Time modifier")] [SerializeField]
    private float bobbingSpeed = 1.0f;

    /// <summary>
    /// Evaluated at the accumulated bobbing progress, so the curve's wrap mode decides whether the
    /// bobbing repeats.
    /// </summary>
    [SerializeField] private AnimationCurve yBobbingCurve;

    [Tooltip("Time it takes to do a full rotation")] [SerializeField]
    private float rotationSpeed = 6.0f;

    private float bobbingProgress = 0.0f;
    private float rotatingProgress = 0.0f;

    [SerializeField] private PushingStruct pushingStruct = new PushingStruct();

    [System.Serializable]
    private class PushingStruct
    {
        [System.NonSerialized]
        public bool isPushing = false;

        public float pushingSpeed = 1.0f;

        // This can't be serialized
        [System.NonSerialized]
        public ZS_Vector3 pushingDirection;

        [System.NonSerialized]
        public ZS_Vector3 currentSpeed;

        /// <summary>
        /// Height the object is lifted by when a push starts, before it falls under gravity.
        /// </summary>
        [System.NonSerialized]
        public float startHeight = 1.0f;
    }

    private ZS_WeaponBase weapon;
    private Transform bobbingTransform;
    private ZS_Interactable interactible;

    protected void Start()
    {
        // Start needs a ZS_WeaponBase in the children; the weapon.transform access below relies on
        // it having been found.
        GetComponentInChildren(ref weapon);

        // A separate pivot child carries the bobbing and spin, leaving this object's own transform
        // free for the push motion.
        if (bobbingTransform == null)
        {
            var go = new GameObject("BobbingParent");
            bobbingTransform = go.transform;
            bobbingTransform.transform.SetParent(transform);
        }

        bobbingTransform.localPosition = ZS_Vector3.zero;
        bobbingTransform.localEulerAngles = ZS_Vector3.zero;

        Transform weaponTransform = weapon.transform;
        // Reparenting and zeroing the weapon's local pose makes it follow the pivot exactly.
        weaponTransform.SetParent(bobbingTransform);
        weaponTransform.localPosition = ZS_Vector3.zero;
        weaponTransform.localEulerAngles = ZS_Vector3.zero;

        // Applying bobbing and rotation once here sets the starting pose before the first Update.
        UpdateBobbing();
        UpdateRotation();

        GetComponent(out interactible);

        interactible.OnInteract.AddListener((ZS_PlayerControl player) => { OnInteraction(player); });
    }

    private void OnInteraction(ZS_PlayerControl player)
    {
        ZS_ItemSelector selector = player.ItemSelection;
        Pickup(selector);
    }

    /// <summary>
    /// Tries slots 1, 2 and 3 in that order, taking the first slot that the weapon's mask allows
    /// and that is empty, then equips it. For example, a mask with slots 1 and 2, where slot 1 is
    /// full and slot 2 is empty, goes into slot 2. If both were full and the player held slot 3,
    /// nothing would happen and the object would stay.
    /// </summary>
    public void Pickup(ZS_ItemSelector itemSelector)
    {
        bool canPickupWeapon = false;


        ZS_ItemSelector.WeaponSlot currentWeaponSlot = itemSelector.GetCurrentWeaponSlot();

        // First Preference
        if (!(canPickupWeapon))
        {
            if ((weapon.ItemMask & ZS_ItemSelector.WeaponMask.Slot_1) == (ZS_ItemSelector.WeaponMask.Slot_1))
            {
                if (itemSelector.GetWeapon(ZS_ItemSelector.WeaponSlot.Slot_1) == null)
                {
                    itemSelector.SetWeapon(ZS_ItemSelector.WeaponSlot.Slot_1, weapon);
                    itemSelector.EquipWeaponIndex(ZS_ItemSelector.WeaponSlot.Slot_1, false);
                    canPickupWeapon = true;
                }
            }
        }

        // Second Preference
        if (!(canPickupWeapon))
        {
            if ((weapon.ItemMask & ZS_ItemSelector.WeaponMask.Slot_2) == (ZS_ItemSelector.WeaponMask.Slot_2))
            {
                if (itemSelector.GetWeapon(ZS_ItemSelector.WeaponSlot.Slot_2) == null)
                {
                    itemSelector.SetWeapon(ZS_ItemSelector.WeaponSlot.Slot_2, weapon);
                    itemSelector.EquipWeaponIndex(ZS_ItemSelector.WeaponSlot.Slot_2, false);
                    canPickupWeapon = true;
                }
            }
        }

        // Third Preference
        if (!(canPickupWeapon))
        {
            if ((weapon.ItemMask & ZS_ItemSelector.WeaponMask.Slot_3) == (ZS_ItemSelector.WeaponMask.Slot_3))
            {
                if (itemSelector.GetWeapon(ZS_ItemSelector.WeaponSlot.Slot_3) == null)
                {
                    itemSelector.SetWeapon(ZS_ItemSelector.WeaponSlot.Slot_3, weapon);
                    itemSelector.EquipWeaponIndex(ZS_ItemSelector.WeaponSlot.Slot_3, false);
                    canPickupWeapon = true;
                }
            }
        }

        // No Valid Preferences
        if (!(canPickupWeapon))
        {
            // Fallback when every allowed slot is full: the weapon must share a bit with the
            // current slot's mask, otherwise nothing is picked up.
            if (((int) weapon.ItemMask & (int) ZS_ItemSelector.GetWeaponMask(currentWeaponSlot)) > 0)
            {
                // is main weapon is valid slot, replace with that one,
                if (itemSelector.CanDropCurrentWeapon())
                {
                    // If dropping is not allowed, SetWeapon still replaces the weapon in the
                    // current slot, and no equip call follows.
                    itemSelector.DropCurrentWeapon();
                }

                itemSelector.SetWeapon(currentWeaponSlot, weapon);
                canPickupWeapon = true;
            }
        }

        if (canPickupWeapon)
        {
            // Destroying only on success leaves the pickup lying there when the player has no
            // room.
            Destroy(gameObject);
        }
    }

    protected void Update()
    {
        if(pushingStruct.isPushing)
        {
            // Velocity gains gravity first and position then moves by the new velocity, both
            // scaled by the frame time.
            pushingStruct.currentSpeed += Physics.gravity * Time.deltaTime;
            var pos = transform.position;
            pos += (Vector3)pushingStruct.currentSpeed * Time.deltaTime;

            // World height 0 is treated as the ground: the push ends there and y is clamped so the
            // object does not sink below it.
            if(pos.y <= 0)
            {
                pushingStruct.isPushing = false;
                pos = new Vector3(pos.x, 0, pos.z);
            }

            transform.position = pos;
        }

        bobbingProgress += bobbingSpeed * Time.deltaTime;
        // Progress is in degrees; UpdateRotation wraps it into the 0 to 360 range so the
        // accumulator stays bounded.
        rotatingProgress += (360.0f / rotationSpeed) * Time.deltaTime;

        UpdateBobbing();
        UpdateRotation();
    }

    private void UpdateBobbing()
    {
        float height = yBobbingCurve.Evaluate(bobbingProgress);
        Vector3 position = bobbingTransform.localPosition;
        position.y = height + floatingHeight;
        bobbingTransform.localPosition = position;
    }

    private void UpdateRotation()
    {
        rotatingProgress = ZS_Utilities.WrapNumber(rotatingProgress, 0.0f, 360.0f);

        Vector3 eulerAngles = bobbingTransform.localEulerAngles;
        eulerAngles.y = rotatingProgress;
        bobbingTransform.localEulerAngles = eulerAngles;
    }

    /// <summary>
    /// Starts a push by lifting the object by startHeight and launching it at pushingSpeed. Update
    /// then carries it until it reaches height 0. The direction is normalised, so (3,0,4) with
    /// speed 1 gives a velocity of (0.6,0,0.8).
    /// </summary>
    public void Push(ZS_Vector3 direction)
    {
        pushingStruct.isPushing = true;
        pushingStruct.pushingDirection = direction;
        transform.position += new ZS_Vector3(0.0f, pushingStruct.startHeight, 0.0f);
        pushingStruct.currentSpeed = direction.normalized * pushingStruct.pushingSpeed;
    }
}
