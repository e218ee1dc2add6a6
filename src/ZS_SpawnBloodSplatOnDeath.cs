/*
 * Leaves a blood decal and blood splats at this object's position when its character dies, with a
 * random size variation. It hooks the died callback of a ZS_CharacterControl found on this object,
 * a parent or a child, and draws the possible size range as gizmos in the editor.
 */
using System;
using SerializationHelper;
using SerializationHelper.Datatypes;
using UnityEngine;

public class ZS_SpawnBloodSplatOnDeath : ZS_MonoBehaviour, ZS_IOnCharacterDied
{
    [SerializeField]
    [HideInInspector]
    private CachedComponent<ZS_CharacterControl> character;
    private ZS_CharacterControl Character
    {
        get
        {
            return character.GetComponent;
        }
    }

    [SerializeField]
    private ZS_WorldDecalManager.EBloodType bloodType;
    [SerializeField]
    private ZS_Vector2 scale = ZS_Vector2.one;
    /// <summary>
    /// Random size offset: the decal size changes by a value between -min and max.
    /// </summary>
    [SerializeField]
    private Range scaleRandom = new Range(0, 0.5f);

    public ZS_SpawnBloodSplatOnDeath()
    {
        character = new CachedComponent<ZS_CharacterControl>(
            this,
            ESourceOfCachedComponent.ComponentOnSelfOrParentOrChild,
            true, true, false, false);
    }

    protected void OnEnable()
    {
        Character.callback_OnCharacterDied.Register(this);
    }

    protected void OnDisable()
    {
        Character.callback_OnCharacterDied.Unregister(this);
    }

    protected void OnDrawGizmosSelected()
    {
        Gizmos.color = Color.green;
        // Green shows the base size; the red boxes show the smallest and largest sizes the random
        // offset can produce.
        Gizmos.DrawWireCube(transform.position, new Vector3(scale.x, 0.1f, scale.y));

        Gizmos.color = Color.red;
        Gizmos.DrawWireCube(transform.position, new Vector3(scale.x - scaleRandom.min, 0.1f, scale.y - scaleRandom.min));
        Gizmos.DrawWireCube(transform.position, new Vector3(scale.x + scaleRandom.max, 0.1f, scale.y + scaleRandom.max));
    }

    void ZS_IOnCharacterDied.OnCharacterDied(ZS_CharacterControl character, ZS_Vector3 direction, EDamageType damageType, DeathCircumstance death)
    {
        // A death flagged as removed leaves no blood.
        if (!death.removed)
        {
            // One offset is added to both axes, so with scale (1, 1) and range (0, 0.5) the decal
            // is a square between 1 and 1.5 wide.
            float scaleSelection = RandWrapper.Random(-scaleRandom.min, scaleRandom.max);

            // Spawn blood
            ZS_Vector3 position = this.transform.position;
            SingletonBase<ZS_WorldDecalManager>.Instance.AddPiece(bloodType, position, new ZS_Vector2(
                scale.x + scaleSelection,
                scale.y + scaleSelection));

            // Spawn blood splats
            SingletonBase<ZS_WorldDecalManager>.Instance.AddSplat(
                bloodType,
                position,
                direction);
        }
    }
}
