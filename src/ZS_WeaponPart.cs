/*
 * Serves as the base for components that sit on a weapon object and react to its lifecycle. Weapon
 * and WeaponInterface are cached lookups on the same object. Initialise runs OnInitialise at most
 * once, either from Start or earlier from any caller that needs the state before then. The other
 * virtual hooks do nothing unless a subclass overrides them.
 */
using UnityEngine;

public class ZS_WeaponPart : ZS_MonoBehaviour
{
    [SerializeField][HideInInspector]
    private CachedComponent<ZS_WeaponBase> weapon;

    private CachedComponent<ZS_IWeaponBase> weaponInterface;

    private bool initialised;

    protected ZS_WeaponBase Weapon => weapon.GetComponent;
    protected ZS_IWeaponBase WeaponInterface => weaponInterface.GetComponent;


    public ZS_WeaponPart()
    {
        weapon = new CachedComponent<ZS_WeaponBase>(this, ESourceOfCachedComponent.fromSelf, false, true, false, false);
        weaponInterface = new CachedComponent<ZS_IWeaponBase>(this, ESourceOfCachedComponent.fromSelf, true, true, false, false);
    }

    protected virtual void Start()
    {
        Initialise();
    }

    public void Initialise()
    {
        if (initialised)
            return;
        initialised = true;

        OnInitialise();
    }

    protected virtual void OnInitialise() { }

    public virtual void OnEquipped() { }

    public virtual void OnUnequip() { }

    public virtual void SetTrigger(ZS_WeaponTrigger.TriggerState triggerState) { }

    public virtual void AssignedCharacterController(ZS_ConnectedPlayerObject player, ZS_CharacterControl controller, ZS_ItemSelector itemSelector) { }
}
