// Stand-in for the NavMesh components package's UnityEngine.AI.NavMeshModifierVolume: a box (centre and size in local space) that marks an area.
namespace UnityEngine.AI
{
	public class NavMeshModifierVolume : MonoBehaviour
	{
		public Vector3 center = new Vector3(0f, 1f, 0f);
		public Vector3 size = new Vector3(4f, 3f, 4f);
		public int area;
	}
}
