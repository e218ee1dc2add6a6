/*
 * Displays one leaderboard row. Set fills every column from a score record and makes each column
 * visible. ResetEntry keeps only the rank and trophy and hides the other columns, for a rank that
 * has no record. The raw values are stored in fields alongside the displayed text.
 */
using UnityEngine;
using UnityEngine.UI;

public class ZS_LeaderboardEntry : ZS_UIElement
{
	[SerializeField]
	private Text rankElement;
	[SerializeField]
	private Text nameElement;
	[SerializeField]
	private Text waveReachedElement;
	[SerializeField]
	private Text classElement;
	[SerializeField]
	private Text killsElement;
	[SerializeField]
	private Image trophy;
	private int rankValue;
	private string nameValue;
	private int waveReachedValue;
	private int classValue;
	private int killsValue;

	public void Set(int rankValue, string nameValue, int waveReachedValue, int classValue, int killsValue, Sprite trophy)
	{
		this.rankValue = rankValue;
		this.nameValue = nameValue;
		this.waveReachedValue = waveReachedValue;
		this.classValue = classValue;
		this.killsValue = killsValue;
		this.rankElement.text = rankValue.ToString();
		this.nameElement.text = nameValue;
		// Each column is re-enabled here because ResetEntry may have disabled it.
		this.nameElement.enabled = true;
		this.waveReachedElement.text = waveReachedValue.ToString();
		this.waveReachedElement.enabled = true;
		// A class value of -1 shows "-"; so does any value for which GetClass returns null.
		if (classValue == -1)
		{
			this.classElement.text = "-";
		}
		else
		{
			ZS_SkillManager.SkillClass skillClass = ZS_SkillManager.GetClass(classValue);
			if (skillClass != null)
				this.classElement.text = skillClass.className;
			else
				this.classElement.text = "-";
		}
		this.classElement.enabled = true;
		this.killsElement.text = killsValue.ToString();
		this.killsElement.enabled = true;
		this.trophy.sprite = trophy;
		// A null trophy hides the image, so only ranks that are given a sprite show one.
		this.trophy.enabled = trophy != null;
	}

	public void ResetEntry(int rank, Sprite trophy)
	{
		this.rankValue = rank;
		this.nameValue = "";
		this.waveReachedValue = 0;
		this.classValue = 0;
		this.killsValue = 0;
		this.rankElement.text = rankValue.ToString();
		// The text components are disabled rather than cleared, so their old strings stay hidden
		// until Set enables them again.
		this.nameElement.enabled = false;
		this.waveReachedElement.enabled = false;
		this.classElement.enabled = false;
		this.killsElement.enabled = false;
		this.trophy.sprite = trophy;
		this.trophy.enabled = trophy != null;
	}
}
