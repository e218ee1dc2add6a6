/*
 * Bot version of a connected player: at Awake it picks one random entry from a fixed name and
 * body-type table, exposes the name with a bot- prefix, appends it to its GameObject's name, and
 * has no online avatar.
 */
using UnityEngine;

public class ZS_NetworkedBotObject : ZS_ConnectedPlayerObject
{
	private struct RandomSet
	{
		public string name;
		public int bodyType;
	}

	private static RandomSet[] kPlayers = new RandomSet[]
	{
		new RandomSet {name="Richard", bodyType = 0},
		new RandomSet {name="Joseph", bodyType = 1},
		new RandomSet {name="Artis", bodyType = 2},
	};

	string randomName;

	public override string PlayerName { get { return randomName; } }
	public override Sprite GetPlayerOnlinePreview()
	{
		return null;
	}
	
	protected override void Awake()
	{
		base.Awake();
		var set = RandWrapper.Random(kPlayers);
		this.randomName = "bot-" + set.name;
		this.BodyType = set.bodyType;
		this.gameObject.name += set.name;
	}
}
