using UnityEngine;

public class ZS_SupportAbilityPlaneRun : ZS_SupportAbility
{
	[SerializeField]
	private ZS_PlaneRun planeRunPrefab;

	public ZS_PlaneRun PlaneRunPrefab => planeRunPrefab;

	protected void Awake()
	{
	}

	protected override void OnActivate()
	{
		base.OnActivate();

		// The plane run is not spawned here; the player, listening on itself, reads PlaneRunPrefab
		// to do so.
		player.OnPlayerActivateSupportAbilityPlaneRun.Call((callback) =>
		{
			callback.OnPlayerActivateSupportAbilityPlaneRun(this);
		});
	}
}
