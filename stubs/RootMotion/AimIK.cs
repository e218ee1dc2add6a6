// Stand-in for the IK package's RootMotion.FinalIK.AimIK: holds its aim solver's settings; nothing is solved, the pose stays as animated.
using UnityEngine;

namespace RootMotion.FinalIK
{
	public class AimIK : MonoBehaviour
	{
		public IKSolverAim solver = new IKSolverAim();

		public void UpdateSolverExternal()
		{
		}
	}
}
