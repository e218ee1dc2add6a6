/*
 * Plays one randomly picked clip from a collection through the local audio manager each time the
 * item raises the DryFire event.
 */
using UnityEngine;
public class ZS_ItemEventBehaviour_DryFireSound : ZS_Behaviour_Base
{
	private ZS_LocalAudioManager audioManager;

	[SerializeField]
	private AudioCollection dryFireCollection;

	protected override void Awake()
	{
		base.Awake();
		GetComponent(out audioManager);
		ListenForEvents("DryFire", OnEvent_dryFire);
	}

	private void OnEvent_dryFire()
	{
		int index = RandWrapper.RandomExclusive(0, dryFireCollection.Length);
		audioManager.PlayOneShot(dryFireCollection[index]);
	}
}
