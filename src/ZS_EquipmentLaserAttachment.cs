using System;
using UnityEngine;

[Serializable]
public class ZS_EquipmentLaserAttachment : ZS_EquipmentToggle
{
    [SerializeField]
    private GameObject laserObject;

    protected override void OnInitialise()
    {
        base.OnInitialise();

        // Only a character with an item selector gets a laser, shown as its state says and
        // reparented onto the gun barrel constraint.
        if (ItemSelector != null)
        {
            laserObject.SetActive(Active);

            // Local transform is reset after reparenting so the laser sits exactly on the barrel's
            // origin, orientation and scale.
            laserObject.transform.SetParent(ItemSelector.GunBarrelConstraint.transform);
            laserObject.transform.localPosition = Vector3.zero;
            laserObject.transform.localRotation = Quaternion.identity;
            laserObject.transform.localScale = Vector3.one;

        }
        else
        {
            laserObject.SetActive(false);
        }
    }


    public override void OnUse(bool isActive)
    {
        base.OnUse(isActive);

        laserObject.SetActive(isActive);
    }
}
