/*
 * Asset describing how one weapon stat is shown: its icon, label, value format, display range, how
 * the value is applied and which direction counts as better.
 */
using System;
using UnityEngine;

[CreateAssetMenu(fileName = "stats_container.asset", menuName = "ZombieSurvival/StatsContainer")]
public class ZS_StatsContainer : SharedScriptableObject
{
	public enum Stat
	{
		Damage,
		AmmoCount,
		ReloadSpeed,
		ShotSpeed,
		Range,
	}

	public			Sprite					sprite;
	public			Stat					stat;
	public			LocalisedString			text;
	public			string					valueFormat;
	public			int						rangeMin;
	public			int						rangeMax;
	public			UnityUtilities.EApplyAlgorithm statAlgorithm;
	public			ZS_ShopSystemStatsUI.EWhatsBetter whatsBetter;




}
