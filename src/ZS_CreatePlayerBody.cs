/*
 * Builds a character body by instantiating a ZS_PlayerBodyInfo prefab under this object, moving
 * its children onto this object and taking over its animator setup, so that this object's Animator
 * drives the new skeleton. It then points the weapon and head AimIK solvers at the bones named by
 * the body info, adds a gun holder under the body's gun parent, and returns the new body info with
 * the holder as an out value.
 */
using UnityEngine;
using RootMotion.FinalIK;

public class ZS_CreatePlayerBody : MonoBehaviour
{
	[SerializeField]
	private float aimBonesWeight1;
	[SerializeField]
	private float aimBonesWeight2;
	[SerializeField]
	private float aimBonesWeight3;

	[SerializeField]
	private AimIK weaponAiming;
	[SerializeField]
	private AimIK headAiming;

	public ZS_PlayerBodyInfo CreateBody(ZS_PlayerBodyInfo body, out Transform gunTransform)
	{
		ZS_PlayerBodyInfo newBodyInfo = Instantiate(body, transform);

		var newBodyInfoTransform = newBodyInfo.transform;
		var thisTransform = this.transform;
		{
			// Iterates backwards because each reparented child leaves the list, and forward
			// indices would skip children; false keeps their local transforms.
			for (int q = newBodyInfoTransform.childCount - 1; q >= 0; q--)
			{
				newBodyInfoTransform.GetChild(q).SetParent(thisTransform, false);
			}
		}

		var thisAnim = GetComponent<Animator>();
		var thatAnim = newBodyInfo.GetComponent<Animator>();
		if (thisAnim.runtimeAnimatorController == null && thatAnim.runtimeAnimatorController != null)
		{
			thisAnim.runtimeAnimatorController = thatAnim.runtimeAnimatorController;
		}
		// When the avatar is copied in, Rebind is not called; otherwise the existing avatar is
		// rebound to the newly moved bones.
		if (thisAnim.avatar == null && thatAnim.avatar != null)
		{
			thisAnim.avatar = thatAnim.avatar;
		}
		else
		{
			thisAnim.Rebind();
		}

		thisAnim.enabled = true;

		if (newBodyInfo.ShouldOptimise)
		{
			AnimatorUtility.OptimizeTransformHierarchy(gameObject, null);
		}

		if (weaponAiming)
		{
			// The solver is set up if any of the three bones exists; otherwise weapon aiming is
			// switched off.
			if (newBodyInfo.AimBone1 != null || newBodyInfo.AimBone2 != null || newBodyInfo.AimBone3 != null)
			{
				weaponAiming.solver.bones = new IKSolver.Bone[]
				{
					new IKSolver.Bone(newBodyInfo.AimBone1, aimBonesWeight1),
					new IKSolver.Bone(newBodyInfo.AimBone2, aimBonesWeight2),
					new IKSolver.Bone(newBodyInfo.AimBone3, aimBonesWeight3),
				};
				weaponAiming.UpdateSolverExternal();
				weaponAiming.enabled = true;
			}
			else
			{
				weaponAiming.enabled = false;
			}
		}
		
		if (headAiming != null)
		{
			if (newBodyInfo.HeadForwardBone != null || newBodyInfo.HeadForwardParentBone != null)
			{
				headAiming.solver.transform = newBodyInfo.HeadForwardBone;
				headAiming.solver.bones = new IKSolver.Bone[]
				{
					new IKSolver.Bone(newBodyInfo.HeadForwardParentBone, 1f),
				};
				headAiming.UpdateSolverExternal();
				headAiming.enabled = true;
			}
			else
			{
				headAiming.enabled = false;
			}
		}

		gunTransform = new GameObject("GunHolder").transform;
		gunTransform.SetParent(newBodyInfo.GunParent);

		transform.localScale = new ZS_Vector3(newBodyInfo.Scale);

		// Removes the copy's Animator so that only this object's Animator is left.
		Destroy(thatAnim);

		return newBodyInfo;
	}
}
