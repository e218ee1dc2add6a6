// Stand-in for the NavMesh components package's UnityEngine.AI.NavMeshModifier: marks an object's area, whether it is left out of the build, and which agent types it affects.
using System.Collections.Generic;

namespace UnityEngine.AI
{
	public class NavMeshModifier : MonoBehaviour
	{
		public bool overrideArea;
		public int area;
		public bool ignoreFromBuild;
		// -1 as the first entry means every agent type.
		public List<int> affectedAgents = new List<int> { -1 };

		public bool AffectsAgentType(int agentTypeID)
		{
			if (affectedAgents.Count == 0)
			{
				return false;
			}
			return affectedAgents[0] == -1 || affectedAgents.Contains(agentTypeID);
		}
	}
}
