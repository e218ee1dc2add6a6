/*
 * Gives every instance one profile, loaded from Resources on first access and kept in a static
 * field, and assigns it in Start only during play mode.
 */
using UnityEngine;
using UnityEngine.PostProcessing;

public class ZS_PostProcessingBehaviour : PostProcessingBehaviour {
	private static PostProcessingProfile sPostProcessingProfile;
	public static PostProcessingProfile SharedPostProcessingProfile {
		get {
			if(sPostProcessingProfile == null) {
				sPostProcessingProfile = Resources.Load<PostProcessingProfile>("DefaultPostProcessingProfile");
			}
			return sPostProcessingProfile;
		}
	}

	protected void Start() {
		if (Application.isPlaying) {
			profile = SharedPostProcessingProfile;
		}
	}
}
