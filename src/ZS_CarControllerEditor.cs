/*
 * Offers inspector sliders for drive, brake and steer, and looks up the required ZS_CarController
 * on the same object in Awake.
 */
using UnityEngine;

[RequireComponent(typeof(ZS_CarController))]
public class ZS_CarControllerEditor : ZS_MonoBehaviour
{
    #region Editor
    [Range(-1f, 1f)]
    public float applyDrive;
    [Range(0f, 1f)]
    public float applyBreak;
    [Range(-1f, 1f)]
    public float applySteer;
    #endregion
    #region Variables
    private ZS_CarController car;
    #endregion

    protected void Awake()
    {
        GetComponent(out car);
    }
}
