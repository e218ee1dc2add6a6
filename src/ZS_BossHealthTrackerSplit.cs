/*
 * Links a split-off zombie to the zombie it split from across the network, and raises the
 * boss-split-spawned callback on every machine. When the character initialises, the host reads
 * ParentZombie and sends its instance ID to all other peers, or the invalid ID when there is no
 * parent. The host then raises the callback locally. Clients receive the message, resolve the ID
 * back to a zombie controller, store it in ParentZombie and raise the same callback, so
 * ParentZombie has to be set on the host before initialisation for peers to see it.
 */
using UnityEngine;

[RequireComponent(typeof(ZS_ZombieController))]
public class ZS_BossHealthTrackerSplit : ZS_MonoBehaviour
{
	[SerializeField, HideInInspector]
	private CachedComponent<ZS_ZombieController> zombieController;
	public ZS_ZombieController ZombieController => zombieController;

	[HideInInspector]
	public ZS_ZombieController ParentZombie;

	public ZS_BossHealthTrackerSplit()
	{
		// Built in the constructor so the cached controller already exists when Awake reads
		// ZombieController.
		zombieController = new CachedComponent<ZS_ZombieController>(this, default(ESourceOfCachedComponent), true, true, false, false);
	}

	protected void Awake()
	{
		ZS_CharacterControl _characterControl = ZombieController.CharacterController;
		// Awake wires both paths: the initialise event drives the host side, and the registered
		// message drives the receiving side.
		_characterControl.OnInitialiseCallback.AddListener(OnInitialise);

		_characterControl.Register<BossHealthTrackerSplitInitialiseMessage>(EInstancedGameMessages.BossHealthTrackerSplitInitialise, OnMessage);
	}

	private void OnInitialise()
	{
		PlatformIntegration_Matchmaking _matchmaking = PlatformIntegrationBase.Matchmaking;
		if(_matchmaking.AreWeHost)
		{
			if(_matchmaking.ShouldSendMessages)
			{
				// kInvalid stands for "no parent"; receivers treat it as clearing ParentZombie.
				ZS_InstanceID _instance = ZS_InstanceID.kInvalid;
				if(ParentZombie != null)
				{
					_instance = ParentZombie.CharacterController.InstanceID;
				}

				BossHealthTrackerSplitInitialiseMessage _message = ObjectPoolingSystem.GetInstance<BossHealthTrackerSplitInitialiseMessage>();
				_message.Set(_instance);
				ZombieController.CharacterController.SendNetworkMessage(PlatformIntegration_Networking.ESendTo.ToEveryoneButMe, _message);
			}
			
			// The host raises the callback even when messages are not being sent.
			Call(ParentZombie, ZombieController);
		}
	}

	private void OnMessage(BossHealthTrackerSplitInitialiseMessage message)
	{
		if (message.InstanceID.IsValid())
		{
			ZS_NetworkedMonoBehaviour networkedObject = ZS_NetworkComponentContainer.GetNetworkedObject(message.InstanceID);
			if(networkedObject == null)
			{
				// An ID that no longer resolves leaves ParentZombie unchanged and raises no
				// callback.
				return;
			}

			ZS_ZombieController zombie = networkedObject.GetComponent<ZS_ZombieController>();
			if(zombie == null)
			{
				DebugWrapper.LogException("The provided object is not of type ZS_ZombieController");
				return;
			}

			ParentZombie = zombie;
		}
		else
		{
			ParentZombie = null;
		}

		// Reached for both a resolved parent and a cleared (null) parent.
		Call(ParentZombie, ZombieController);
	}

	public static void Call(ZS_ZombieController parent, ZS_ZombieController us)
	{
		// Skips the dispatch when nothing is listening for the split event.
		if (GlobalCallbackSystem.CallbackSystemHelperBase<ZS_IOnBossSplitSpawned>.ShouldCall())
		{
			ZS_IOnBossSplitSpawnedHelper.Call(parent, us);
		}
	}

	/// <summary>
	/// Payload holding only the parent's instance ID, read in OnParse after the base fields.
	/// </summary>
	public class BossHealthTrackerSplitInitialiseMessage : InstancedGameMessage
	{
		public ZS_InstanceID InstanceID;

		public BossHealthTrackerSplitInitialiseMessage() : base(EInstancedGameMessages.BossHealthTrackerSplitInitialise)
		{
		}

		public void Set(ZS_InstanceID instance)
		{
			InstanceID = instance;
		}

		protected override void OnParse(IMessageInterface parser)
		{
			base.OnParse(parser);

			InstanceID.Parse(parser);
		}
	}
}
