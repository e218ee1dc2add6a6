// Stand-in for the cut-scene package's Slate namespace: the game only imports it, so it holds the package's Cutscene component, empty.
using UnityEngine;

namespace Slate
{
	public class Cutscene : MonoBehaviour
	{
	}
}
