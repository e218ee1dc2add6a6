/*
 * Fills the inherited ragdoll bone fields from a humanoid Animator and exposes the ragdoll build
 * and cleanup steps as inspector context-menu commands. With ExecuteInEditMode, Update refreshes
 * the bones every frame in the editor as well as in play. OnDrawGizmos draws the resolved skeleton
 * so missing mappings are visible before building.
 */
using System;
using UnityEditor;
using UnityEngine;

[ExecuteInEditMode]
public
class
ZS_RagdollCreator : RagdollBuilder {
	protected
	void
	Update() {
		Gather();
	}

	private
	void
	Gather() {
		// Without an Animator the fields keep whatever values they had.
		Animator	animator = GetComponent<Animator>();
		if (animator != null) {
			this.pelvis			= animator.GetBoneTransform(HumanBodyBones.Hips);
			this.leftHips		= animator.GetBoneTransform(HumanBodyBones.LeftUpperLeg);
			this.leftKnee		= animator.GetBoneTransform(HumanBodyBones.LeftLowerLeg);
			this.leftFoot		= animator.GetBoneTransform(HumanBodyBones.LeftFoot);
			this.rightHips		= animator.GetBoneTransform(HumanBodyBones.RightUpperLeg);
			this.rightKnee		= animator.GetBoneTransform(HumanBodyBones.RightLowerLeg);
			this.rightFoot		= animator.GetBoneTransform(HumanBodyBones.RightFoot);
			this.leftArm		= animator.GetBoneTransform(HumanBodyBones.LeftUpperArm);
			this.leftElbow		= animator.GetBoneTransform(HumanBodyBones.LeftLowerArm);
			this.rightArm		= animator.GetBoneTransform(HumanBodyBones.RightUpperArm);
			this.rightElbow		= animator.GetBoneTransform(HumanBodyBones.RightLowerArm);
			// UpperChest is an optional humanoid bone, and GetBoneTransform returns null when it
			// is unmapped, so Chest is used as the spine instead.
			this.middleSpine	= animator.GetBoneTransform(HumanBodyBones.UpperChest);
			if (this.middleSpine == null) {
				this.middleSpine = animator.GetBoneTransform(HumanBodyBones.Chest);
			}
			this.head			= animator.GetBoneTransform(HumanBodyBones.Head);
		}
	}

	[ContextMenu("Create")]
	public
	void
	CreateRagdoll() {
		// Gathering first ensures the build steps see the current Animator mapping; PrepareBones
		// and OnWizardCreate then run in that order.
		Gather();
		PrepareBones();
		OnWizardCreate();
	}

    [ContextMenu("Cleanup")]
    public
    void
    CleanupRagdoll() {
		// No Gather here, so cleanup works on the bones from the last Update or Create.
		PrepareBones();
		Cleanup();
    }

	protected
	void
	OnDrawGizmos() {
		// Both helpers skip null transforms, so a partly mapped rig still draws its known bones.
		Action<Transform> draw = delegate(Transform transform) {
			if (transform != null) {
				Gizmos.DrawWireSphere(transform.position, 0.1f);
			}
		};

		Action<Transform, Transform> drawLine = delegate(Transform t1, Transform t2) {
			if (t1 != null && t2 != null) {
				Gizmos.DrawLine(t1.position, t2.position);
			}
		};

		// Red spheres of radius 0.1 mark each bone. Lines join the pelvis to the hips and spine,
		// each leg down to the foot, and the spine to the head and both arms.
		Gizmos.color = Color.red;

		draw(pelvis);
		drawLine(pelvis, leftHips);
		drawLine(pelvis, rightHips);
		drawLine(pelvis, middleSpine);

		draw(leftHips);
		drawLine(leftHips, leftKnee);

		draw(leftKnee);
		drawLine(leftKnee, leftFoot);

		draw(leftFoot);

		draw(rightHips);
		drawLine(rightHips, rightKnee);

		draw(rightKnee);
		drawLine(rightKnee, rightFoot);

		draw(rightFoot);

		draw(leftArm);
		drawLine(leftArm, leftElbow);

		draw(leftElbow);

		draw(rightArm);
		drawLine(rightArm, rightElbow);

		draw(rightElbow);

		draw(middleSpine);
		drawLine(middleSpine, head);
		drawLine(middleSpine, leftArm);
		drawLine(middleSpine, rightArm);

		draw(head);
	}
}
