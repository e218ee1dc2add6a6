/*
 * Deals continuous damage to characters standing in this building's damaging area. The
 * ZS_BuildingDamaging component on the same object reports enemies entering and leaving, and
 * entries are added to a tracked list and switch on a fixed-step callback. Each step applies
 * damagePerSecond, scaled by the fixed timestep, to every listed character on behalf of the
 * building's owning player. Characters that leave, die or turn null are dropped from the list, and
 * the callback switches itself off once the list is empty.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Serialization;

public class ZS_BuildingSpike : ZS_MonoBehaviour, ZS_IDamagingBuildingDamaging, ZS_IOnCharacterDied, IOnExternalFixedUpdate
{
    [SerializeField]
    [HideInInspector]
    private CachedComponent<ZS_BuildingDamaging> buildingDamaging;
    private ZS_BuildingDamaging BuildingDamaging
    {
        get
        {
            return buildingDamaging.GetComponent;
        }
    }

    private CachedValue_Lists<ZS_CharacterControl> characterList;

    [SerializeField]
    private ExternalFixedUpdate externalFixedUpdate;
    [SerializeField]
    private DatabaseValueFloatNew damagePerSecond;
    [SerializeField]
    private DatabaseValueBoolNew shouldDistributeIncome;

    public ZS_BuildingSpike()
    {
        // The component is looked up on this same GameObject (ESourceOfCachedComponent.Self).
        buildingDamaging = new CachedComponent<ZS_BuildingDamaging>(this, ESourceOfCachedComponent.Self, true, true, false, false);
    }

    protected void Awake()
    {
        // Registered in Awake, so it happens once per instance rather than on every enable.
        BuildingDamaging.Callback_DamagingBuildingDamaging.Register(this);
    }

    protected override void OnValidate()
    {
        base.OnValidate();

        if (externalFixedUpdate == null)
        {
            // Runs in the editor, so the fixed-update driver exists on the object before play.
            externalFixedUpdate = GetOrAddComponent<ExternalFixedUpdate>();
        }
    }

    protected void OnEnable()
    {
        characterList.OnEnter();

        GlobalCallbackSystem.CallbackSystemHelperBase<ZS_IOnCharacterDied>.Register(this);
    }

    protected void OnDisable()
    {
        GlobalCallbackSystem.CallbackSystemHelperBase<ZS_IOnCharacterDied>.Unregister(this);

        characterList.OnExit();
        // The callback stops here and is switched back on only when a new enemy enters.
        externalFixedUpdate.SetCallback(this, false);
    }

    void IOnExternalFixedUpdate.OnExternalFixedUpdate()
    {
        int count = characterList.Count;
        if (count > 0)
        {
            // The rate is scaled to one fixed step, for example 30 per second with a 0.02 second
            // step gives 0.6 damage per step.
            float damage = damagePerSecond * Time.fixedDeltaTime;
            if (damage > 0.0f)
            {
                ZS_ConnectedPlayerObject ownerPlayer = BuildingDamaging.OwningPlayer;
                for (int index = 0; index < characterList.Count; ++index)
                {
                    ZS_CharacterControl character = characterList[index];
                    ZS_Health health = null;
                    if (character == null || (health = character.Health) == null || health.IsDead)
                    {
                        // The index is stepped back so the element that shifts into this slot is
                        // still visited.
                        characterList.RemoveAt(index--);
                        continue;
                    }

                    health.TakeDamage(ownerPlayer, damage, default, EDamageType.Physical, gameObject, EAttackType.Buffered, shouldDistributeIncome, modifierCharacters: 1.0f, modifierBuildings: 1.0f, modifierBosses: 1.0f);
                }
            }
        }

        // This is checked outside the damage branch, so an emptied list stops the callback even
        // when damage is zero.
        if (characterList.Count == 0)
        {
            externalFixedUpdate.SetCallback(this, false);
        }
    }

    void ZS_IDamagingBuildingDamaging.OnDamagingBuildingEnemyEnter(ZS_CharacterControl enemy)
    {
        characterList.Add(enemy);
        externalFixedUpdate.SetCallback(this, true);
    }

    void ZS_IDamagingBuildingDamaging.OnDamagingBuildingEnemyExit(ZS_CharacterControl enemy)
    {
        characterList.Remove(enemy);
    }
    void ZS_IOnCharacterDied.OnCharacterDied(ZS_CharacterControl character, ZS_Vector3 direction, EDamageType damageType, DeathCircumstance death)
    {
        characterList.Remove(character);
    }
}
