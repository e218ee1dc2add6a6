// Stand-in for the IK package's RootMotion.FinalIK.AimIK: after the animation, its bones turn by their weights so that the aimed transform's forward points at the target.
using UnityEngine;

namespace RootMotion.FinalIK
{
	public class AimIK : MonoBehaviour
	{
		public IKSolverAim solver = new IKSolverAim();

		public void UpdateSolverExternal()
		{
		}

		void LateUpdate()
		{
			if (solver.transform == null || solver.target == null) return;
			foreach (IKSolver.Bone bone in solver.bones)
			{
				if (bone.transform == null) continue;
				Vector3 forward = solver.transform.forward;
				Vector3 toTarget = (solver.target.position - solver.transform.position).normalized;
				bone.transform.rotation = Quaternion.FromToRotation(forward, Vector3.Lerp(forward, toTarget, bone.weight * solver.IKPositionWeight)) * bone.transform.rotation;
			}
		}
	}
}
