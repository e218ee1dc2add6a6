using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One leaderboard row: rank, name, wave reached, class, kills and an optional trophy.
/// </summary>
public class ZS_LeaderboardEntry : ZS_UIElement
{
	// Token: 0x04000B7A RID: 2938
	[SerializeField]
	private Text rankElement;
	// Token: 0x04000B7B RID: 2939
	[SerializeField]
	private Text nameElement;
	// Token: 0x04000B7C RID: 2940
	[SerializeField]
	private Text waveReachedElement;
	// Token: 0x04000B7D RID: 2941
	[SerializeField]
	private Text classElement;
	// Token: 0x04000B7E RID: 2942
	[SerializeField]
	private Text killsElement;
	// Token: 0x04000B7F RID: 2943
	[SerializeField]
	private Image trophy;
	// Token: 0x04000B80 RID: 2944
	private int rankValue;
	// Token: 0x04000B81 RID: 2945
	private string nameValue;
	// Token: 0x04000B82 RID: 2946
	private int waveReachedValue;
	// Token: 0x04000B83 RID: 2947
	private int classValue;
	// Token: 0x04000B84 RID: 2948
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
		this.nameElement.enabled = true;
		this.waveReachedElement.text = waveReachedValue.ToString();
		this.waveReachedElement.enabled = true;
		// A class of -1, or one that GetClass does not return, shows "-".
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
		// The trophy image is hidden when no sprite is given.
		this.trophy.enabled = trophy != null;
	}

	/// <summary>
	/// Clears a row to its rank only. The other texts are hidden rather than blanked, and Set
	/// enables them again.
	/// </summary>
	public void ResetEntry(int rank, Sprite trophy)
	{
		this.rankValue = rank;
		this.nameValue = "";
		this.waveReachedValue = 0;
		this.classValue = 0;
		this.killsValue = 0;
		this.rankElement.text = rankValue.ToString();
		this.nameElement.enabled = false;
		this.waveReachedElement.enabled = false;
		this.classElement.enabled = false;
		this.killsElement.enabled = false;
		this.trophy.sprite = trophy;
		this.trophy.enabled = trophy != null;
	}
}
