/*
 * Shows or hides a flashlight object as its toggle state changes, and keeps that object attached
 * to whichever player body is current. Initialisation registers for body-change notifications, and
 * each change points the parent constraint at the new body's flashlight mount.
 */
using System;
using UnityEngine;
using UnityEngine.Animations;

[Serializable]
public class ZS_EquipmentFlashlight : ZS_EquipmentToggle, ZS_IOnPlayerBodyChanged
{
    [SerializeField]
    private GameObject flashLightObject;
    [SerializeField]
    private ParentConstraint flashlightParent;

    protected override void OnInitialise()
    {
        base.OnInitialise();

        CharacterControl.OnPlayerBodyChanged.Register(this);
    }

    public void OnPlayerBodyChanged(ZS_CharacterControl characterControl, ZS_PlayerBodyInfo playerBody)
    {
        var source = new ConstraintSource()
        {
            sourceTransform = playerBody.FlashlightParent,
            weight = 1
        };


        // Reusing slot 0 keeps a single source, so the light follows only the new body rather than
        // a blend of the old and new mounts.
        if (flashlightParent.sourceCount > 0)
        {
            flashlightParent.SetSource(0, source);
        }
        else
        {

            flashlightParent.AddSource(source);
        }


        flashlightParent.constraintActive = true;
    }


    public override void OnUse(bool isActive)
    {
        base.OnUse(isActive);

        flashLightObject.SetActive(isActive);
    }
}
