// Stand-in for the weather package's UniStormManager: the component under the weather system that the game looks up; the game calls none of its members.
using UnityEngine;

public class UniStormManager : MonoBehaviour
{
}
