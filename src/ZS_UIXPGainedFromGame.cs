/*
 * End-of-game XP panel. On enable it reads the current player's class, the XP gained and the total
 * XP, resets the panel, and starts EnableTransitions. That coroutine reveals the header, XP-gained
 * and bar sections one second apart, then starts a 5-second count-up. Update eases the XP from the
 * pre-game total to the new total and refreshes the bar and text through UpdateStuff. UpdateStuff
 * adds a level-number label each time the computed level changes. Labels animate in, stay idle,
 * then fade out once a newer label has arrived, and go back to inactiveLevelInstances for reuse.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;


public class ZS_UIXPGainedFromGame : ZS_MonoBehaviour
{
	#region Classes/Structs

	/// <summary>
	/// Animation state for one level label. It holds scale and colour endpoints with absolute end
	/// times.
	/// </summary>
	private class				ActiveLevelInstanceContainer
	{
		public enum				EState
		{
			AnimatingIn,
			Idle,
			AnimatingOut
		}

		public Text				text;
		public float			timeStart;

		public Vector3			sizeStart;
		public Vector3			sizeEnd;
		public float			sizeTimeEnd;

		public Color			colourStart;
		public Color			colourEnd;
		public float			colourTimeEnd;

		public EState			state;

		public					ActiveLevelInstanceContainer(Text text, float timeStart, Vector3 sizeStart, Vector3 sizeEnd, float sizeTimeEnd,
															  Color colourStart, Color colourEnd, float colourTimeEnd)
		{
			this.text			= text;
			this.timeStart		= timeStart;

			this.sizeStart		= sizeStart;
			this.sizeEnd		= sizeEnd;
			// Durations are stored as absolute times. For example, a start of 10 with a duration
			// of 0.5 gives an end time of 10.5.
			this.sizeTimeEnd	= timeStart + sizeTimeEnd;

			this.colourStart	= colourStart;
			this.colourEnd		= colourEnd;
			this.colourTimeEnd	= timeStart + colourTimeEnd;

			state				= EState.AnimatingIn;

			text.transform.localScale	= sizeStart;
			text.color					= colourStart;
		}

		/// <summary>
		/// Shows a label at its final scale and colour straight away, already Idle.
		/// </summary>
		public					ActiveLevelInstanceContainer(Text text, Vector3 size, Color colour)
		{
			this.text					= text;
			state						= EState.Idle;

			text.transform.localScale	= size;
			text.color					= colour;
		}
	}

	#endregion


	[SerializeField]
	private Scrollbar					xpBar								= null;

	[SerializeField]
	private ZS_TextObjectUI				xpGainedText						= default;

	[SerializeField]
	private ZS_TextObjectUI				xpText								= default;

	[SerializeField]
	private Text						levelTextPrefab						= null;

	[SerializeField]
	private CanvasGroupTransition		canvasGroupTransitionHeader			= null;

	[SerializeField]
	private CanvasGroupTransition		canvasGroupTransitionXPGained		= null;

	[SerializeField]
	private CanvasGroupTransition		canvasGroupTransitionXPBar			= null;

	[SerializeField]
	private Image						playerPreview						= null;

	[SerializeField]
	private Image						classIcon							= null;

	[SerializeField]
	private Text						classNameField						= null;


	/// <summary>
	/// Length in seconds of the XP count-up.
	/// </summary>
	private const float					kTime								= 5f;
	/// <summary>
	/// Zero means the count-up has not started; Update does nothing until EnableTransitions sets
	/// this.
	/// </summary>
	private float						timeStarted							= 0f;

	private float						xpGained							= 0;
	private float						xpStarted							= 0;
	/// <summary>
	/// Level shown by the newest label. int.MinValue marks a freshly reset panel so the first label
	/// plays no level-up sound.
	/// </summary>
	private int							activeLevel							= 0;

	private List<ActiveLevelInstanceContainer>
										activeLevelInstances				= new List<ActiveLevelInstanceContainer>();
	private List<Text>					inactiveLevelInstances				= new List<Text>();

	private static readonly WaitForSeconds
										kWaitForSecond						= new WaitForSeconds(1f);


	[SerializeField]
	private ZS_AudioController				audioControllerLeveling				= null;

	[SerializeField]
	private ZS_AudioController				audioControllerLevelUp				= null;

	[SerializeField]
	private AudioCollection					audioLeveling						= null;

	[SerializeField]
	private AudioCollection					audioLevelUp						= null;


	protected void				Awake()
	{
		xpGainedText.Start(this);
		xpText.Start(this);

		// The prefab is kept as a hidden template, and copies are created beside it under the same
		// parent.
		levelTextPrefab.gameObject.SetActive(false);
	}

	protected void				OnEnable()
	{
		if (SingletonBase<ZS_ServerManagment>.Instance == null)
		{
			return;
		}

		PlayerIdentity currentPlayerIdentity = PlatformIntegrationBase.Matchmaking.CurrentPlayerIdentity;

		if (currentPlayerIdentity.IsInvalid)
		{
			return;
		}

		audioControllerLeveling.Play(audioLeveling, 0f);

		timeStarted				= 0f;

		ZS_SkillContainerInterface scInterface = SingletonBase<ZS_ServerManagment>.Instance.GetSkillContainer(currentPlayerIdentity, true);

		if (scInterface == null)
		{
			DebugWrapper.LogException("Tried to enable the xp panel, but failed to get a valid skill container, aborting");
			return;
		}

		ZS_SkillManager.SkillClass cls = ZS_SkillManager.GetClass(scInterface.ClassID);

		classIcon.sprite		= cls.backgroundInfo.icon;
		classNameField.text	= (string)cls.classLocalisedName;

		ZS_GameManagerClient.ConnectedPlayer player = SingletonBase<ZS_GameManagerClient>.Instance.GetConnectedPlayer(currentPlayerIdentity);

		if (player != null)
		{
			xpGained			= player.xp;
		}
		else
		{
			xpGained		= 0f;
		}

		// The pre-game total is the stored total minus the XP gained. For example, a total of 1500
		// with 300 gained starts the count at 1200.
		xpStarted			= scInterface.Container.GetTotalXP(scInterface.ClassID) - xpGained;

		xpGainedText.UpdateText(Mathf.FloorToInt(xpGained));

		if (canvasGroupTransitionHeader != null)
		{
			canvasGroupTransitionHeader.EnableInstantly(false);
		}

		if (canvasGroupTransitionXPGained != null)
		{
			canvasGroupTransitionXPGained.EnableInstantly(false);
		}

		if (canvasGroupTransitionXPBar != null)
		{
			canvasGroupTransitionXPBar.EnableInstantly(false);
		}

		// Labels from an earlier showing go back to the pool before the panel is rebuilt.
		foreach (ActiveLevelInstanceContainer container in activeLevelInstances)
		{
			inactiveLevelInstances.Add(container.text);
			container.text.gameObject.SetActive(false);
		}

		activeLevelInstances.Clear();
		// This sentinel makes the UpdateStuff(0) call below create the first label without the
		// level-up sound.
		activeLevel						= int.MinValue;

		// Shows the pre-game state. Update stays idle because timeStarted is still 0.
		UpdateStuff(0f);
		
		// Stops a reveal sequence from an earlier enable so two sequences cannot race to set
		// timeStarted.
		StopAllCoroutines();
		StartCoroutine(EnableTransitions());

		playerPreview.sprite			= PlatformIntegration.Instance.GetPlayerAvatar();
	}

	private IEnumerator			EnableTransitions()
	{
		// A missing section is skipped along with its wait. With all three present, the count-up
		// starts one frame plus four seconds after enable.
		yield return null;
		if (canvasGroupTransitionHeader != null)
		{
			yield return kWaitForSecond;
			canvasGroupTransitionHeader.Enable();
		}

		if (canvasGroupTransitionXPGained != null)
		{
			yield return kWaitForSecond;
			canvasGroupTransitionXPGained.Enable();
		}

		if (canvasGroupTransitionXPBar != null)
		{
			yield return kWaitForSecond;
			canvasGroupTransitionXPBar.Enable();
		}

		yield return kWaitForSecond;
		timeStarted				= Time.time;
	}

	protected void				Update()
	{
		if (SingletonBase<ZS_ServerManagment>.Instance == null || timeStarted <= 0f)
		{
			return;
		}

		float perc				= UnityUtilities.CalculatePercentage(Time.time - timeStarted, 0f, kTime, true);
		// Ease-out curve: halfway through the time, 1 − 0.5² = 0.75 of the gained XP has been
		// counted.
		perc					= 1f - Mathf.Pow(1f - perc, 2f);

		UpdateStuff(perc);

		// The leveling sound is audible only while the eased fraction is strictly between 0 and 1.
		audioControllerLeveling.SetTargetVolume((perc == 0f || perc == 1f) ? 0 : 1);

		for (int i = 0; i < activeLevelInstances.Count; ++i)
		{
			ActiveLevelInstanceContainer container = activeLevelInstances[i];

			switch (container.state)
			{
			case ActiveLevelInstanceContainer.EState.Idle:
				break;
			case ActiveLevelInstanceContainer.EState.AnimatingIn:
				{
					float time = Time.time;

					// Size and colour advance on their own timelines. The label becomes Idle only
					// when both have finished.
					float colourPerc = UnityUtilities.CalculatePercentage(time, container.timeStart, container.colourTimeEnd);
					float sizePerc = UnityUtilities.CalculatePercentage(time, container.timeStart, container.sizeTimeEnd);

					if (colourPerc >= 1f && sizePerc >= 1f)
					{
						container.state		= ActiveLevelInstanceContainer.EState.Idle;
					}

					container.text.transform.localScale		= Vector3.Lerp(container.sizeStart, container.sizeEnd, sizePerc);
					container.text.color					= Color.Lerp(container.colourStart, container.colourEnd, colourPerc);
				}
				break;
			case ActiveLevelInstanceContainer.EState.AnimatingOut:
				{
					float colourPerc = UnityUtilities.CalculatePercentage(Time.time, container.timeStart, container.colourTimeEnd);

					if (colourPerc >= 1f)
					{
						container.text.gameObject.SetActive(false);
						inactiveLevelInstances.Add(container.text);

						// Decrementing i keeps the loop from skipping the entry that moves into
						// this slot.
						activeLevelInstances.RemoveAt(i--);
					}
					else
					{
						container.text.color = Color.Lerp(container.colourStart, container.colourEnd, colourPerc);
					}
				}
				break;
			default:
				throw new System.Exception();
			}
		}

		// Each Idle label whose successor is no longer animating in gets a 0.25 s fade to
		// transparent. The fade starts when the successor finished arriving. The last label has no
		// successor, so only older labels fade.
		if (activeLevelInstances.Count > 1)
		{
			for (int i = 0; i < activeLevelInstances.Count - 1; ++i)
			{
				ActiveLevelInstanceContainer container = activeLevelInstances[i];
				ActiveLevelInstanceContainer nextContainer = activeLevelInstances[i + 1];

				if (container.state == ActiveLevelInstanceContainer.EState.Idle && nextContainer.state != ActiveLevelInstanceContainer.EState.AnimatingIn)
				{
					container.state			= ActiveLevelInstanceContainer.EState.AnimatingOut;
					container.timeStart		= Mathf.Max(nextContainer.sizeTimeEnd, nextContainer.colourTimeEnd);
					container.colourTimeEnd		= container.timeStart + 0.25f;
					container.colourStart		= container.colourEnd;
					container.colourEnd			= new Color(1f, 1f, 1f, 0f);
				}
			}
		}

	}

	private void				UpdateStuff(float perc)
	{
		float xpCurrent					= xpGained * perc;

		// Despite its name, this is the total XP floored to an integer, and it is what the level
		// lookups receive.
		int levelCurrent				= Mathf.FloorToInt(xpStarted + xpCurrent);
		int xpLevelCurrent				= ZS_SkillContainer.GetLevelForXP(levelCurrent);
		int levelNext					= xpLevelCurrent + 1;
		int xpNextLevel					= ZS_SkillContainer.GetXPForLevelIndividual(levelNext);
		int xpNeededTillNext			= ZS_SkillContainer.GetXPLeft(levelCurrent);

		// The bar size is the ratio of XP left to the next level's individual requirement. For
		// example, 200 left of 500 gives 0.4.
		xpBar.size						= xpNeededTillNext / (float)xpNextLevel;

		xpText.UpdateText(xpNeededTillNext, xpNextLevel);

		// Runs only when the computed next level changes, so crossing a level mid-count adds one
		// label and plays the level-up sound.
		if (activeLevel != levelNext)
		{
			if (activeLevel != int.MinValue)
			{
				audioControllerLevelUp.PlayOneShot(audioLevelUp, 1f);
			}

			activeLevel					= levelNext;

			Text nextLevelIndicator;

			// A pooled label is reused before a new copy of the prefab is made.
			if (inactiveLevelInstances.Count > 0)
			{
				nextLevelIndicator		= inactiveLevelInstances[0];
				inactiveLevelInstances.RemoveAt(0);
			}
			else
			{
				nextLevelIndicator		= Instantiate(levelTextPrefab, levelTextPrefab.transform.parent);
			}

			nextLevelIndicator.gameObject.SetActive(true);
			nextLevelIndicator.text		= activeLevel.ToString();

			// When labels already exist, the new one shrinks from scale 2 to 1 and fades in over
			// 0.5 s. Only a label added to an empty list appears instantly.
			if (activeLevelInstances.Count > 0)
			{
				ActiveLevelInstanceContainer container		= new ActiveLevelInstanceContainer(nextLevelIndicator,
																				   Time.time,
																				   new Vector3(2, 2, 2),
																				   new Vector3(1, 1, 1),
																				   0.50f,
																				   new Color(1, 1, 1, 0),
																				   new Color(1, 1, 1, 1),
																				   0.50f);

				activeLevelInstances.Add(container);
				return;
			}

			ActiveLevelInstanceContainer forcedContainer		= new ActiveLevelInstanceContainer(nextLevelIndicator,
																				   new Vector3(1, 1, 1),
																				   new Color(1, 1, 1, 1.0f));

			activeLevelInstances.Add(forcedContainer);
		}
	}
}
