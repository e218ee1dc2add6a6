/*
 * Keeps blood and scorch-mark decals in the world, capped at a limit set by the blood quality
 * option. Each spawned decal is wrapped in a pooled WorldDecal and added to a list ordered oldest
 * first. Over the limit, the oldest are killed at once. When a wave starts, all are asked to fade
 * out, and Update kills each one whose removal has finished.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class ZS_WorldDecalManager : Singleton<ZS_WorldDecalManager>, ZS_IOnGraphicsOptionsChanged, GlobalCallbackSystem.GlobalCallbackInterface, GlobalCallbackSystem.LocalCallbackInterface, GlobalCallbackSystem.CallbackInterface, ZS_IOnWaveStatusChanged
{
	public enum EBloodType
	{
		RedBlood,
		GreenBlood
	}

	[Serializable]
	private class BloodStruct
	{
		[SerializeField]
		public ZS_BloodSplatDecal[] decalPrefab;

		[SerializeField]
		public ZS_BloodSplatProjector[] splatPrefabs;
	}

	[Serializable]
	private class WorldDecal : PooledObject
	{
		private ZS_IWorldDecalObject decal;

		public float creationTime;

		/// <summary>
		/// Counts removal callbacks still pending; zero means none are outstanding.
		/// </summary>
		private int removeRef;

		private bool removing;

		public bool Removing => removing;

		/// <summary>
		/// Removed is also true before any removal starts, so Update checks Removing as well.
		/// </summary>
		public bool Removed => removeRef == 0;

		public WorldDecal()
		{
			decal = null;
			creationTime = 0f;
		}

		public void SetInstance(ZS_IWorldDecalObject decal)
		{
			this.decal = decal;
			creationTime = 0f;
			removing = false;
			removeRef = 0;
		}

		public void Kill()
		{
			decal.KillDecal();
			Release();
		}

		public void Remove()
		{
			if (!removing)
			{
				removing = true;
				// The count goes up only after RemoveDecal returns, so a callback made at once
				// drops it to -1 and then back to 0, and a later callback takes it from 1 to 0;
				// either way it ends at zero.
				decal.RemoveDecal(delegate
				{
					removeRef--;
				});
				removeRef++;
			}
		}
	}

	[SerializeField]
	private BloodStruct redBlood;

	[SerializeField]
	private BloodStruct greenBlood;

	[SerializeField]
	private ZS_ScorchMarks[] scorchMarks;

	/// <summary>
	/// Default cap of 100 until the graphics options set it; 0 when blood is turned off.
	/// </summary>
	private int hardLimitInstances = 100;

	private List<WorldDecal> decals = new List<WorldDecal>();

	private BloodStruct GetStruct(EBloodType bloodType)
	{
		switch (bloodType)
		{
		case EBloodType.RedBlood:
			return redBlood;
		case EBloodType.GreenBlood:
			return greenBlood;
		default:
			throw new NotImplementedException(bloodType.ToString());
		}
	}

	protected override void OnAwake()
	{
		base.OnAwake();
		// Prepares 50 pooled copies per red prefab and 10 per green one.
		foreach (ZS_BloodSplatDecal prefab in redBlood.decalPrefab)
		{
			ZS_GlobalPoolingSystem.EnsurePrefabs(prefab, 50);
		}
		foreach (ZS_BloodSplatProjector prefab2 in redBlood.splatPrefabs)
		{
			ZS_GlobalPoolingSystem.EnsurePrefabs(prefab2, 50);
		}
		foreach (ZS_BloodSplatDecal prefab3 in greenBlood.decalPrefab)
		{
			ZS_GlobalPoolingSystem.EnsurePrefabs(prefab3, 10);
		}
		foreach (ZS_BloodSplatProjector prefab4 in greenBlood.splatPrefabs)
		{
			ZS_GlobalPoolingSystem.EnsurePrefabs(prefab4, 10);
		}
	}

	protected void Update()
	{
		// Going back one index after RemoveAt keeps the next decal from being skipped.
		for (int i = 0; i < decals.Count; i++)
		{
			if (decals[i].Removing && decals[i].Removed)
			{
				decals[i].Kill();
				decals.RemoveAt(i);
				i--;
			}
		}
	}

	protected override void OnValidate()
	{
		base.OnValidate();
		// Calls GetStruct for every enum value, so an EBloodType with no case there throws
		// NotImplementedException during validation.
		EBloodType[] values = EnumHelper<EBloodType>.GetValues();
		foreach (EBloodType bloodType in values)
		{
			GetStruct(bloodType);
		}
	}

	protected override void OnEnable()
	{
		base.OnEnable();
		GlobalCallbackSystem.RegisterCallback<ZS_IOnGraphicsOptionsChanged>(this);
		GlobalCallbackSystem.RegisterCallback<ZS_IOnWaveStatusChanged>(this);
	}

	protected override void OnDisable()
	{
		base.OnDisable();
		GlobalCallbackSystem.UnregisterCallback<ZS_IOnGraphicsOptionsChanged>(this);
		GlobalCallbackSystem.UnregisterCallback<ZS_IOnWaveStatusChanged>(this);
	}

	public void AddPiece(EBloodType bloodType, ZS_Vector3 position, ZS_Vector2 size)
	{
		// Each piece gets a random turn about the vertical axis.
		Quaternion rotation = Quaternion.AngleAxis(RandWrapper.Random(0f, 360f), Vector3.up);
		ZS_BloodSplatDecal component = ZS_GlobalPoolingSystem.SpawnPrefab(RandWrapper.Random(GetStruct(bloodType).decalPrefab), Vector3.zero, rotation, base.transform);
		component.transform.position = position;
		component.gameObject.SetActive(value: true);
		component.TargetSize = size;
		WorldDecal instance = ObjectPoolingSystem.GetInstance<WorldDecal>();
		instance.SetInstance(component);
		decals.Add(instance);
		Cleanup();
	}

	public void AddSplat(EBloodType bloodType, ZS_Vector3 position, ZS_Vector3 direction)
	{
		// The direction is flattened to the ground plane; a vertical or zero direction is ignored
		// and nothing spawns.
		direction.y = 0f;
		if (!(direction.sqrMagnitude <= 0f))
		{
			float num = ZS_Utilities.CalculateAngleDeg(new Vector2(direction.x, direction.z));
			ZS_BloodSplatProjector component = ZS_GlobalPoolingSystem.SpawnPrefab(RandWrapper.Random(GetStruct(bloodType).splatPrefabs), Vector3.zero, Quaternion.identity, base.transform);
			component.gameObject.SetActive(value: true);
			Transform transform = component.transform;
			transform.position = position;
			Vector3 eulerAngles = transform.eulerAngles;
			// Converts the 2D angle to a yaw; an angle of 0 gives a yaw of 90 degrees.
			eulerAngles.y = -num + 90f;
			transform.eulerAngles = eulerAngles;
			WorldDecal instance = ObjectPoolingSystem.GetInstance<WorldDecal>();
			instance.SetInstance(component);
			decals.Add(instance);
			Cleanup();
		}
	}

	public void AddExplosionDecal(ZS_Vector3 position, float size)
	{
		Quaternion rotation = Quaternion.AngleAxis(RandWrapper.Random(0f, 360f), Vector3.up);
		ZS_ScorchMarks component = ZS_GlobalPoolingSystem.SpawnPrefab(RandWrapper.Random(scorchMarks), Vector3.zero, rotation, base.transform);
		component.transform.position = position;
		component.gameObject.SetActive(value: true);
		component.TargetSize(size);
		WorldDecal instance = ObjectPoolingSystem.GetInstance<WorldDecal>();
		instance.SetInstance(component);
		decals.Add(instance);
		Cleanup();
	}

	private void Cleanup(bool force = false)
	{
		// Kills the oldest decals first until the count fits the cap, or until none remain when
		// force is set. Scorch marks count toward the same cap.
		while (decals.Count > hardLimitInstances || (force && decals.Count > 0))
		{
			WorldDecal worldDecal = decals[0];
			decals.RemoveAt(0);
			worldDecal.Kill();
		}
	}

	private void RemoveAll()
	{
		// Starts the fade-out only; the decals stay in the list until Update sees their removal
		// finish.
		foreach (WorldDecal decal in decals)
		{
			decal.Remove();
		}
	}

	void ZS_IOnGraphicsOptionsChanged.OnGraphicsOptionsChanged(GraphicsSettings before, GraphicsSettings after)
	{
		BloodQualitySettingContainer bloodQualitySettingContainer = GlobalOptionsManager.BloodQualitySettings(after.bloodQuality);
		// With blood disabled the cap is 0, so the Cleanup below kills every decal, scorch marks
		// included.
		int num = ((!bloodQualitySettingContainer.Enabled) ? 0 : bloodQualitySettingContainer.HardBloodSplatLimit);
		if (hardLimitInstances != num)
		{
			hardLimitInstances = num;
			Cleanup();
		}
	}

	void ZS_IOnWaveStatusChanged.OnWaveStatusChanged(int currentWave, int nextWave, EWaveState previousWaveStatus, EWaveState waveStatus)
	{
		switch (waveStatus)
		{
		case EWaveState.StartOfTheGame:
		case EWaveState.StartingWavePhase:
		case EWaveState.WavePhase:
			// Decals fade out at the start of the game and of each wave, stay during the build
			// phase, and any other state throws.
			RemoveAll();
			break;
		case EWaveState.BuildPhase:
			break;
		default:
			throw new NotImplementedException(waveStatus.ToString());
		}
	}
}
