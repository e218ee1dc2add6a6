/// <summary>
/// The level's music, started once the game begins.
/// </summary>
public class ZS_IngameMusicController : ZS_MusicPlayer
{
	public void StartPlayer()
	{
		audioSource.Play();
	}
}
