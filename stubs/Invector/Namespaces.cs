// Stand-in for the character-controller package's namespaces (Invector, Invector.vCharacterController, .AI, .AI.FSMBehaviour, Invector.vMelee): the game only imports them, so each holds one of the package's types, empty.
using UnityEngine;

namespace Invector
{
	public class vMonoBehaviour : MonoBehaviour
	{
	}
}

namespace Invector.vCharacterController
{
	public class vCharacter : vMonoBehaviour
	{
	}
}

namespace Invector.vCharacterController.AI
{
	public class vControlAI : vCharacter
	{
	}
}

namespace Invector.vCharacterController.AI.FSMBehaviour
{
	public class vFSMBehaviourController : vMonoBehaviour
	{
	}
}

namespace Invector.vMelee
{
	public class vMeleeManager : vMonoBehaviour
	{
	}
}
