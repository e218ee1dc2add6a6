/*
 * Each time the component is enabled, it takes a clip from the serialized array through the Random
 * extension, assigns it to the cached AudioSource and plays it.
 */
using UnityEngine;


public class AssignRandomAudioClip : SharedMonoBehaviour
{
	private CachedComponent<AudioSource> audioSource;
	private AudioSource AudioSource => audioSource.GetComponent;

	[SerializeField] private AudioClip[] audioClips;

	public AssignRandomAudioClip()
	{
		audioSource = new CachedComponent<AudioSource>(this);
	}

	protected void OnEnable()
	{
		AudioSource.clip = audioClips.Random();
		AudioSource.Play();
	}
}
