using UnityEngine;
using System.Collections;
using NUnit.Framework;
using UnityEngine.SceneManagement;
using UnityEngine.TestTools;
using Object = UnityEngine.Object;

public class ZS_TestWeapons : ZS_IOnChangeHealth, ZS_IOnGunReloadStarted, ZS_IOnGunReloadEnded
{
#if UNITY_INCLUDE_TESTS
    private GameObject weaponTest;
    private ZS_PlayerControl playerControl;

    private bool damageDone = false;
    private bool gunReloadStarted = false;
    private bool gunReloadEnded = false;

    IEnumerator Prep()
    {
        SceneManager.LoadScene("Level_unit_test");
        yield return new WaitUntil(() => Object.FindObjectOfType<ZS_PlayerControl>() != null);
        ZS_GameManagerClient.ConnectedPlayer player = SingletonBase<ZS_GameManagerClient>.Instance.CurrentPlayer;
        playerControl = player.connectedPlayer.player.control;

        weaponTest = GameObject.Find("WeaponTest");
        weaponTest.gameObject.SetActive(false);
    }

    [UnityTest, Timeout(300000)]
    public IEnumerator TestWeapons()
    {
        yield return Prep();

        weaponTest.gameObject.SetActive(true);
        ZS_Health health = weaponTest.GetComponentInChildren<ZS_Health>();
        health.OnHealthChanged.Register(this);
        damageDone = false;
        ZS_Vector3 position = health.transform.position;

        ZS_WeaponBase[] weapons = ZS_GlobalList.GetAllWeapons();
        ZS_ItemSelector itemSelector = playerControl.ItemSelection;
        foreach (ZS_WeaponBase weapon in weapons)
        {
            Debug.Log("Testing weapon " + weapon.ItemName());
            if ((weapon.ItemMask & ZS_ItemSelector.WeaponMask.Slot_1) > 0)
            {
                itemSelector.SetWeaponPrefab(ZS_ItemSelector.WeaponSlot.Slot_1, weapon);
                itemSelector.EquipWeaponIndex(ZS_ItemSelector.WeaponSlot.Slot_1, false);
            }
            else if ((weapon.ItemMask & ZS_ItemSelector.WeaponMask.Slot_2) > 0)
            {
                itemSelector.SetWeaponPrefab(ZS_ItemSelector.WeaponSlot.Slot_2, weapon);
                itemSelector.EquipWeaponIndex(ZS_ItemSelector.WeaponSlot.Slot_2, false);
            }
            else if ((weapon.ItemMask & ZS_ItemSelector.WeaponMask.Slot_3) > 0)
            {
                itemSelector.SetWeaponPrefab(ZS_ItemSelector.WeaponSlot.Slot_3, weapon);
                itemSelector.EquipWeaponIndex(ZS_ItemSelector.WeaponSlot.Slot_3, false);
            }
            else
            {
                continue;
            }

            yield return new WaitForSeconds(1.0f);
            playerControl.SetTargetObjectTo(position);
            playerControl.UpdateCurrentItem(position);
            playerControl.CharacterControl.SetGunTarget(position);
            yield return new WaitForSeconds(1.0f);
            {
                GlobalCallbackSystem.RegisterCallback<ZS_IOnGunReloadStarted>(this);
                GlobalCallbackSystem.RegisterCallback<ZS_IOnGunReloadEnded>(this);
                playerControl.CharacterControl.FirePrimary(ZS_WeaponTrigger.TriggerState.Pressed);
                yield return new WaitForSeconds(3.0f);
                playerControl.CharacterControl.FirePrimary(ZS_WeaponTrigger.TriggerState.Released);
                if (!damageDone)
                {
                    Debug.LogWarning($"Failed to do any damage {weapon}");
                }

                damageDone = false;

                playerControl.CharacterControl.Reload();
                float start = Time.time;
                yield return new WaitUntil(() => gunReloadStarted || Time.time - start > 1.0f);
                yield return new WaitUntil(() => gunReloadEnded || Time.time - start > 5.0f);
            }
            GlobalCallbackSystem.UnregisterCallback<ZS_IOnGunReloadStarted>(this);
            GlobalCallbackSystem.UnregisterCallback<ZS_IOnGunReloadEnded>(this);
            gunReloadStarted = false;
            gunReloadEnded = false;

            yield return new WaitForSeconds(1f);
            if (itemSelector.CanDropCurrentWeapon())
            {
                itemSelector.DropCurrentWeapon();
            }
        }
        health.OnHealthChanged.Unregister(this);
    }

    void ZS_IOnChangeHealth.OnChangeHealth(ZS_ConnectedPlayerObject player, ZS_Health targetHealth, bool isDead, ZS_Vector3 direction, float damage, float healthFrom, float healthTo, EDamageType damageType, GameObject ownerObject, OnHealthChangeInfo info)
    {
        damageDone = true;
    }

    public void OnGunReloadStarted(ZS_WeaponBase weapon)
    {
        gunReloadStarted = true;
    }

    public void OnGunReloadEnded(ZS_WeaponBase weapon)
    {
        gunReloadEnded = true;
    }

#endif
}
