/*
 * Fires the Animator "anim" trigger on every enable, so the animation replays each time.
 */
using UnityEngine;

public class ZS_IntroAnimHelper : MonoBehaviour 
{
	protected void OnEnable()
	{
		GetComponent<Animator> ().SetTrigger ("anim");
	}
}
