// Stand-in for the IK package's RootMotion.FinalIK.IKSolverAim: the aimed transform, its target, pole and bones.
using System;
using UnityEngine;

namespace RootMotion.FinalIK
{
	[Serializable]
	public class IKSolverAim : IKSolver
	{
		public Transform transform;
		public Transform target;
		public Transform poleTarget;
		public float poleWeight;
		public Bone[] bones = new Bone[0];
	}
}
