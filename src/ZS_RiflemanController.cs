/*
 * Controls a rifleman bot. Every frame it targets the nearest zombie, places its crosshair just
 * above it, aims the gun and turns toward it. A coroutine presses and releases the primary trigger
 * on a timing that depends on the weapon's firing mode. Firing stops when no zombie is left.
 * Touching a dropped weapon stops firing, drops the current weapon if allowed, and picks up the
 * new one. The weapon just dropped is ignored for one second so it is not picked straight back up.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ZS_RiflemanController : ZS_CharacterControl, ZS_IOnTriggerEnter3D, GlobalCallbackSystem.CallbackInterface
{
    #region Configuration
    [SerializeField]
    private float automaticGunTimeHeldDown = 0.25f;
    [SerializeField]
    private float automaticGunTimePostDelay = 0.5f;

    [SerializeField]
    private float singleShootEvery = 1.0f;

    [SerializeField]
    private Transform crosshair;

    [SerializeField]
    private ZS_CollisionDetection3D weaponCollection;

    /// <summary>
    /// Weapons this character just dropped, ignored by the pickup trigger until RemoveFromList
    /// removes them.
    /// </summary>
    private List<ZS_DroppedWeapon> ignoreList = new List<ZS_DroppedWeapon>( );
    #endregion

    ZS_ItemSelector itemSelector;
    ZS_CharacterControl target;

    /// <summary>
    /// Whether there was a target last frame. The firing coroutine is started when a target appears
    /// and stopped when it disappears.
    /// </summary>
    bool previousFiring = false;
    Coroutine firingCoroutine;

    protected override void Awake( )
    {
        base.Awake( );

        this.GetComponent( out this.itemSelector );

        this.weaponCollection.callbackSystem_TriggerEnter.Register( this );
    }

    protected void Update( )
    {
        ZS_CharacterControl[] zombies = ZS_CharacterManager.GetCharacters( ZS_EFaction.Zombie );

        ZS_CharacterControl closestZombie = null;
        // Starting at float.MaxValue makes any zombie closer. If there are no zombies,
        // closestZombie stays null.
        float currentShortestDistance = float.MaxValue;
        foreach( ZS_CharacterControl zombie in zombies )
        {
            float distance = ( zombie.transform.position - this.transform.position ).magnitude;
            if( distance < currentShortestDistance )
            {
                closestZombie = zombie;
                currentShortestDistance = distance;
            }
        }

        this.target = closestZombie;

        // Unity's bool conversion also treats a destroyed character as no target.
        if( this.target )
        {
            this.FireLogic( );
        }
        else if( this.previousFiring )
        {
            this.FireLogicStop( );
        }

        this.previousFiring = this.target != null;
    }

    private void FireLogic( )
    {
        // The aim point is 0.5 units above the target's position.
        this.crosshair.position = this.target.transform.position + new ZS_Vector3( 0.0f, 0.5f, 0.0f );
        this.SetGunTarget( this.crosshair.position );

        if( !this.previousFiring )
            this.firingCoroutine = this.StartCoroutine( this.FireLogicCoroutine( ) );

        this.RotateTowards( ( (ZS_Vector3)( this.target.transform.position - this.transform.position ) ).XZ );
    }

    private IEnumerator FireLogicCoroutine( )
    {
        while( true )
        {
            this.FirePrimary( ZS_WeaponTrigger.TriggerState.Pressed );
            // The weapon is read again on each cycle, so after a pickup the new weapon's mode
            // applies. Automatic: hold the trigger for 0.25 s, release it, then wait 0.5 s. Single
            // and burst modes: press, wait 1 s, release, then wait 1 s. Any other mode ends the
            // coroutine.
            switch( this.itemSelector.GetCurrentWeapon( ).Trigger.FiringMode )
            {
                case ZS_WeaponTrigger.FiringModeEnum.Automatic:
                    yield return new WaitForSeconds( this.automaticGunTimeHeldDown );
                    this.FirePrimary( ZS_WeaponTrigger.TriggerState.Released );

                    yield return new WaitForSeconds( this.automaticGunTimePostDelay );
                    break;
                case ZS_WeaponTrigger.FiringModeEnum.Single:
                case ZS_WeaponTrigger.FiringModeEnum.Burst2:
                case ZS_WeaponTrigger.FiringModeEnum.Burst3:
                    yield return new WaitForSeconds( this.singleShootEvery );
                    FirePrimary( ZS_WeaponTrigger.TriggerState.Released );
                    yield return new WaitForSeconds( this.singleShootEvery );
                    break;
                default:
                    yield break;
            }
        }
    }

    /// <summary>
    /// The trigger is released after stopping, so it is not left pressed.
    /// </summary>
    private void FireLogicStop( )
    {
        if( this.firingCoroutine != null )
            this.StopCoroutine( this.firingCoroutine );
        this.FirePrimary( ZS_WeaponTrigger.TriggerState.Released );
    }

    public void CollisionDetection_OnTriggerEnter( ZS_CollisionDetection3D thisObject, Collider other )
    {
        ZS_DroppedWeapon droppedWeapon = other.attachedRigidbody.GetComponent<ZS_DroppedWeapon>( );

        if( droppedWeapon != null )
        {
            if( this.ignoreList.Contains( droppedWeapon ) == false )
            {
                this.FireLogicStop( );
                // Clearing this makes the next Update's FireLogic start a fresh firing coroutine,
                // which uses the newly picked-up weapon.
                this.previousFiring = false;

                if( this.itemSelector.CanDropCurrentWeapon( ) )
                {
                    ZS_DroppedWeapon weapon = this.itemSelector.DropCurrentWeapon( );
                    this.ignoreList.Add( weapon );
                    // The dropped weapon can be picked up again after one second.
                    this.StartCoroutine( this.RemoveFromList( weapon, 1.0f ) );
                }

                droppedWeapon.Pickup( this.itemSelector );
            }
        }
    }

    private IEnumerator RemoveFromList( ZS_DroppedWeapon droppedWeapon, float delaySeconds )
    {
        yield return new WaitForSeconds( delaySeconds );
        this.ignoreList.Remove( droppedWeapon );
    }
}
