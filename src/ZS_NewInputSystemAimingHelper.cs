using System.Collections.Generic;
using UnityEngine;

public class ZS_NewInputSystemAimingHelper : ZS_MonoBehaviour
{
    private class ValueGetter : QuickSort.ValueGetter<WorldCollisionContainer.WorldCollision> {
        public override float GetValue (WorldCollisionContainer.WorldCollision obj) {
            return obj.distance;
        }
        public static ValueGetter s = new ValueGetter();
    }
    public ZS_UICrosshair2 Crosshair { get { return crosshair; } }
    public WorldCollisionContainer.WorldCollision AboveGround { get { return worldCollisionContainer.AboveGround; } }
	[SerializeField]
	ZS_UICrosshair2 crosshair;

    const int kMaxRaycasts = 100;
    RaycastHit[] mouseRaycastHits = new RaycastHit[kMaxRaycasts];
	WorldCollisionContainer worldCollisionContainer;
    List<WorldCollisionContainer.WorldCollision> bufferList = new List<WorldCollisionContainer.WorldCollision>();

	protected void Awake()
	{
		EnableCrosshair (false);
	}

    #if UNITY_EDITOR
    protected override void OnValidate()
    {
        base.OnValidate();
    }
    #endif
    public ZS_Interactable GetInteractible()
    {
        var camToMouse = ZS_PlayerCamera.TargetCamera.ScreenPointToRay(ZS_Input.mousePosition);
        ZS_Interactable interactible = null;
        if (Physics.Raycast (camToMouse, out RaycastHit hit, float.MaxValue, ZS_GameUtilities.GetLayerInteractible ())) {
            if (hit.rigidbody != null) {
                interactible = hit.rigidbody.GetComponent<ZS_Interactable> ();
            } else {
                interactible = hit.collider.GetComponentInParent<ZS_Interactable> ();
            }
        }
        if (interactible != null && !interactible.enabled) {
            interactible = null;
        }
        return interactible;
    }
    public void UpdateWorldCollision(ZS_Vector3 barrelEnd)
    {
        int layerInteractible = ZS_GameUtilities.GetLayerAimable ();

        var camToMouse = ZS_PlayerCamera.TargetCamera.ScreenPointToRay(ZS_Input.mousePosition);
        bufferList.Clear ();

        WorldCollisionContainer.WorldCollision wi = null;
        Plane plane = new Plane(Vector3.up, new Vector3(0, barrelEnd.y, 0));
        if(plane.Raycast(camToMouse, out float enter))
        {
            Vector3 pos = camToMouse.GetPoint(enter);
            wi = new WorldCollisionContainer.WorldCollision() {
                position = pos,
                realPosition = pos,
                distance = enter,
                collider = null,
                rigidbody = null
            };
        }
        worldCollisionContainer.SetAboveGround(wi);

        int count = Physics.RaycastNonAlloc (camToMouse, mouseRaycastHits, float.MaxValue, layerInteractible);
        for (int i = 0; i < count; ++i) {
            RaycastHit hit = mouseRaycastHits [i];
            var wic = new WorldCollisionContainer.WorldCollision () {
                position = hit.point, // aim point
                realPosition = hit.point, // or where the gun is pointing
                distance = hit.distance,
                collider = hit.collider,
                rigidbody = hit.rigidbody
            };
            bufferList.Add (wic);
        }
        QuickSort.Sort(bufferList, 0, bufferList.Count-1, ValueGetter.s);
        if (bufferList.Count > 0)
        {
            var wicTemp = bufferList[0];
            var cc = wicTemp.rigidbody == null ? null : wicTemp.rigidbody.GetComponent<ZS_CharacterControl>();
            if(cc != null)
            {
                var point = cc.TargetPoint;
                wicTemp.position.y = point.y;
            }
        }
        QuickSort.Sort(bufferList, 0, bufferList.Count - 1, ValueGetter.s);
        worldCollisionContainer.SetMouseCollisions (bufferList.ToArray());
    }
    public void EnableCrosshair(bool isEnabled)
    {
		Crosshair.Enable (isEnabled);
		InputWrapper.CursorVisible = !isEnabled;
    }
    public bool Aim(ZS_PlayerControl player, ZS_Vector3 barrelEnd, ZS_CameraController cameraController)
	{
        return Aim(out ZS_Vector3 result, player, barrelEnd, cameraController);
	}
    public bool Aim(out ZS_Vector3 targetPosition, ZS_PlayerControl player, ZS_Vector3 barrelEnd, ZS_CameraController cameraController)
    {
		var hit = worldCollisionContainer.GetClosest (true);
        if(hit == null)
        {
            hit = worldCollisionContainer.AboveGround;
        }
		if (hit == null) {
			EnableCrosshair (false);
            targetPosition = default(ZS_Vector3);
			return false;
		}
		EnableCrosshair (true);
		var screenPos = ZS_PlayerCamera.TargetCamera.WorldToScreenPoint (hit.realPosition);
        Crosshair.SetPosition((ZS_Vector3)screenPos);

        player.SetTargetObjectTo(hit.position);

		var center_x = Screen.width * 0.5f;
		var center_y = Screen.height * 0.5f;

        var mouseX = Mathf.Clamp (ZS_Input.mousePosition.x, 0, Screen.width);
        var mouseY = Mathf.Clamp (ZS_Input.mousePosition.y, 0, Screen.height);
        var diff_x = mouseX - center_x;
		var diff_y = mouseY - center_y;
		var perc_x = (float)diff_x / (float)center_x;
		var perc_y = (float)diff_y / (float)center_y;
        var desired = new ZS_Vector2(perc_x, perc_y);
        desired = ZS_Utilities.RotateVectorDeg (desired, cameraController.CameraAbsoluteRotationDegreeY);
        cameraController.SetTargetOffset(desired, true);
        targetPosition = hit.position;
        return true;
    }
    public WorldCollisionContainer.WorldCollision GetWorldPoint()
    {
        return worldCollisionContainer.GetWorldPoint ();
    }
    public WorldCollisionContainer.WorldCollision GetAboveGround()
    {
        return worldCollisionContainer.AboveGround;
    }
    public WorldCollisionContainer.WorldCollision GetFloorPoint()
    {
        return worldCollisionContainer.GetFloorPoint();
    }
    internal WorldCollisionContainer.WorldCollision GetClosest(bool allowTriggers)
    {
        return worldCollisionContainer.GetClosest(allowTriggers);
    }
    internal WorldCollisionContainer.WorldCollision GetFurthest(bool allowTriggers)
    {
        return worldCollisionContainer.GetFurthest(allowTriggers);
    }
}
