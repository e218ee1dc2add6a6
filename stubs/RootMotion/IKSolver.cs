// Stand-in for the IK package's RootMotion.FinalIK.IKSolver and IKSolver.Bone: a solver's weight and the bones it would rotate.
using System;
using UnityEngine;

namespace RootMotion.FinalIK
{
	[Serializable]
	public abstract class IKSolver
	{
		public float IKPositionWeight = 1f;

		public void SetIKPositionWeight(float weight)
		{
			IKPositionWeight = Mathf.Clamp(weight, 0f, 1f);
		}

		[Serializable]
		public class Bone
		{
			public Transform transform;
			public float weight = 1f;

			public Bone(Transform transform, float weight)
			{
				this.transform = transform;
				this.weight = weight;
			}
		}
	}
}
