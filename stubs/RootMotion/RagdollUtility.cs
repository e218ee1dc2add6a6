// Stand-in for the IK package's RootMotion.FinalIK.RagdollUtility: switching to ragdoll stops the character's Animator and hands its bones' rigidbodies over to physics; nothing is simulated.
using UnityEngine;

namespace RootMotion.FinalIK
{
	public class RagdollUtility : MonoBehaviour
	{
		public void EnableRagdoll()
		{
			Animator animator = GetComponentInChildren<Animator>();
			if (animator != null)
			{
				animator.enabled = false;
			}
			foreach (Rigidbody rigidbody in GetComponentsInChildren<Rigidbody>())
			{
				rigidbody.isKinematic = false;
			}
		}
	}
}
