// Stand-in for the GameplayIngredients package's namespace: the game only imports it, so it holds the package's Manager base class, empty.
using UnityEngine;

namespace GameplayIngredients
{
	public abstract class Manager : MonoBehaviour
	{
	}
}
