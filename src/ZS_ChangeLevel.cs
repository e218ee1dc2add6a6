/*
 * Loads the named scene through the scene manager and, when fadeTime is above zero, starts a fade
 * with a clear black colour.
 */
using UnityEngine;

public class ZS_ChangeLevel : MonoBehaviour
{
	public string levelToLoad;

	public float fadeTime = 1f;

	public void ChangeLevel()
	{
		ZS_SceneManager.LoadScene(levelToLoad);
		if (fadeTime > 0f)
		{
			ZS_FadeManager.Fade(fadeTime, new Color(0f, 0f, 0f, 0f));
		}
	}
}
