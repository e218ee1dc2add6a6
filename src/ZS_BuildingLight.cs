/*
 * Fades a building's child lights toward a target brightness: each light's starting intensity
 * times three multipliers for damage blackout, health-based flicker and the on/off switch.
 * LateUpdate moves each light toward that target at a speed set by turningOnTime or
 * turningOffTime. Health changes start a short blackout and choose a flicker entry that the
 * endless FlickeringLogic coroutine plays back. Switching on or off goes through TurnOn and
 * OnLightChangeState: a non-host client sends its change to the host, and the host relays every
 * change to the other players.
 */
using UnityEngine;
using System.Collections;

public class ZS_BuildingLight : ZS_BuildingBase
{
	// Private

	private Light[] lights;
	/// <summary>
	/// Holds each light's intensity as read in OnInstantiate, in the same order as lights. It is
	/// both the full-brightness target and the basis for the fade speed.
	/// </summary>
	private float[] startLightIntensity;
    [SerializeField] private string stateText_On = "On";
    [SerializeField] private string stateText_Off = "Off";


	// Serialized variables

	[SerializeField] private ParticleSystem sparks;
    [SerializeField] private AudioSource buzzingSound;
    [SerializeField] private ZS_AudioController sparksAudioSource;
    [SerializeField] private AudioCollection sparksAudioCollection;
	
	[SerializeField] private Flickering flickering;
	
	[SerializeField] private float turningOffTime = 0.05f;
	[SerializeField] private float turningOnTime = 0.2f;


	// Private

	private bool isLightOn = true;
	/// <summary>
	/// Each multiplier is only ever set to 0 or 1 here, so any one at 0 fades the light fully out.
	/// </summary>
	private float lightIntensityGlobal = 1.0f;
	private float lightIntensityFlicker = 1.0f;
	private float lightIntensityInteractive = 1.0f;
	
	
	private Coroutine damageFlicker;

	
	
	public class BuildingLightOnMessage : InstancedGameMessage
	{
		public bool IsOn;

		public BuildingLightOnMessage() : base(EInstancedGameMessages.BuildingLightOn)
		{
		}

		public void Set(bool isOn)
		{
			IsOn = isOn;
		}

		protected override void OnParse(IMessageInterface parser)
		{
			base.OnParse(parser);
			parser.Serialize(ref IsOn, "IsOn");
		}
	}


	
	[System.Serializable]
	struct Flickering
	{
		public float flickerLengthWhenDamaged;
		public FlickerControl[] flickers;

		[ReadOnly]	
		public int currentFlickIndex;
		
		[System.Serializable]
		public struct FlickerControl
		{
			public float lightIntensity;
			public float startAt;

			public float offFor;
			public float offForRandom;

			public float onFor;
			public float onForRandom;
		}	
	}




	protected override void OnInstantiate()
	{
		base.OnInstantiate();

		lights = GetComponentsInChildren<Light>();
		startLightIntensity = new float[lights.Length];
		for(int i = 0; i < lights.Length; i++)
		{
			startLightIntensity[i] = lights[i].intensity;
		}

		// A value of -1 selects no flicker entry, so FlickeringLogic just waits a frame at a time
		// until damage selects one.
		flickering.currentFlickIndex = -1;

		Register<BuildingLightOnMessage>(EInstancedGameMessages.BuildingLightOn, OnMessage);
	}
	
	protected override void OnValidate()
	{
		base.OnValidate();
	}
	
	protected override void Start()
	{
        base.Start();
		StartCoroutine(FlickeringLogic());

        // Passing isInitial as true applies the state locally without sending any network message.
        TurnOn(true, true);
	}
	
	
	protected void LateUpdate()
	{
		for(int i = 0; i < lights.Length; i++)
		{
			float from = lights[i].intensity;
			float to = startLightIntensity[i] * lightIntensityGlobal * lightIntensityFlicker * lightIntensityInteractive;

			float dist = to - from;
			float moveBy = 0.0f;

			// The threshold is 0.0001, so a light this close to its target is left alone.
			if((Mathf.Abs(dist)) > 0.01f / 100.0f)
			{
				float sign = Mathf.Sign(dist);
				float moveY = sign >= 0 ? turningOnTime : turningOffTime;				
			
				// With a starting intensity of 2, turning on at 0.2 moves 10 units per second, so
				// a full fade takes 0.2 s. Turning off at 0.05 moves 40 units per second. A step
				// larger than the remaining gap snaps the light to the target.
				moveBy = (startLightIntensity[i] / moveY) * Time.deltaTime;

				if(Mathf.Abs(dist) < moveBy)
				{
					lights[i].intensity = to;
				}
				else if(sign > 0.0f)
				{
					lights[i].intensity += moveBy;
				}
				else if(sign < 0.0f)
				{
					lights[i].intensity -= moveBy;
				}
			}
		}
	}
	
	IEnumerator FlickeringLogic()
	{		
		while(true)
		{
			lightIntensityFlicker = 1.0f; 
		
			if(flickering.currentFlickIndex != -1)
			{
				var flicker = flickering.flickers[flickering.currentFlickIndex];
			
				lightIntensityFlicker = 0.0f; 
				CauseSparks();
				
				// The random part is centred on offFor: offFor 0.3 with offForRandom 0.2 waits
				// between 0.2 and 0.4 seconds.
				yield return new WaitForSeconds(flicker.offFor + RandWrapper.Random(-flicker.offForRandom * 0.5f, flicker.offForRandom * 0.5f));
				lightIntensityFlicker = 1.0f;
	
				yield return new WaitForSeconds(flicker.onFor + RandWrapper.Random(-flicker.onForRandom * 0.5f, flicker.onForRandom * 0.5f));
			}

			yield return null;
		}
	}

	IEnumerator DamageFlickerLogic()
	{
		lightIntensityGlobal = 0.0f; 
		CauseSparks();
		yield return new WaitForSeconds(flickering.flickerLengthWhenDamaged);
		lightIntensityGlobal = 1.0f;
	}
	
	
	void CauseSparks()
	{
		// A disabled component skips the sparks and their sound, but the flicker timing still
		// changes the light.
		if(!this.enabled) return;
        
        sparksAudioSource.PlayOneShot(sparksAudioCollection, -1);
        sparks.Play();
	}




    public override string GetBuildingStatus()
    {
        if(!isLightOn) return stateText_Off;
        return stateText_On;
    }

    public void Toggle()
    {
        TurnOn(!isLightOn, false);
    }

    public void TurnOn(bool on, bool isInitial = false)
    {        
        OnLightChangeState(on, isInitial);

        var Matchmaking = PlatformIntegrationBase.Matchmaking;
        // Clients send their change to the host, and the host broadcasts from OnLightChangeState.
        if (!isInitial && Matchmaking.ShouldSendMessages && !Matchmaking.AreWeHost)
        {
            var msg = ObjectPoolingSystem.GetInstance<BuildingLightOnMessage>();
            msg.Set(on);
            SendNetworkMessage(PlatformIntegration_Networking.ESendTo.Host, msg);
        }
    }

    void OnLightChangeState(bool on, bool isInitial = false)
    {
        isLightOn = on;
        lightIntensityInteractive = on ? 1 : 0;

        if (buzzingSound != null)
        {
            if(on)
            {
                buzzingSound.Play();
            }
            else
            {
                buzzingSound.Pause();
            }
        }

        var Matchmaking = PlatformIntegrationBase.Matchmaking;
        // On the host this also relays client requests, because OnMessage calls this method with
        // isInitial false. Clients receiving the broadcast are not the host, so they don't echo
        // it.
        if (!isInitial && Matchmaking.ShouldSendMessages && Matchmaking.AreWeHost)
        {
            var msg = ObjectPoolingSystem.GetInstance<BuildingLightOnMessage>();
            msg.Set(on);
            SendNetworkMessage(PlatformIntegration_Networking.ESendTo.Others, msg);
        }
    }




    protected override void OnChangeHealth(ZS_ConnectedPlayerObject player, ZS_Health targetHealth, bool isDead, ZS_Vector3 direction, float damage, float healthFrom, float healthTo, EDamageType damageType, GameObject ownerObject, OnHealthChangeInfo info)
	{
		base.OnChangeHealth(player, targetHealth, isDead, direction, damage, healthFrom, healthTo, damageType, ownerObject, info);

		float healthPerc = targetHealth.HealthPerc;

		// Stopping a running blackout part-way would leave the global multiplier at 0, so it is
		// reset to 1 first.
		if(damageFlicker != null) StopCoroutine(damageFlicker);
		lightIntensityGlobal = 1.0f;
		if(healthPerc < 1.0f)
		{
			damageFlicker = StartCoroutine(DamageFlickerLogic());
			
			// Picks the highest index whose startAt is at or above the health fraction. For
			// startAt values 0.75, 0.5 and 0.25 at health 0.4, index 1 is chosen. With no match,
			// the previous index stays.
			for(int i = flickering.flickers.Length - 1; i >= 0; i--)
			{
				if(flickering.flickers[i].startAt >= healthPerc)
				{
					flickering.currentFlickIndex = i;
					break;
				}
			}
		}		
	}

    void OnMessage(BuildingLightOnMessage message)
    {
        OnLightChangeState(message.IsOn);
    }
}
