/*
 * Shows or hides the score tab through a canvas group transition. It starts hidden and answers
 * ZS_IShowScoreTab callbacks only while enabled.
 */
using UnityEngine;

public class ZS_ShowStatsTabUI : ZS_MonoBehaviour, ZS_IShowScoreTab
{
	[SerializeField]
	private CanvasGroupTransition transition;


	protected void Awake()
	{
		ShowScoreTab(false);
	}

	protected void OnEnable()
	{
		GlobalCallbackSystem.RegisterCallback<ZS_IShowScoreTab>(this);
	}

	protected void OnDisable()
	{
		GlobalCallbackSystem.UnregisterCallback<ZS_IShowScoreTab>(this);
	}

	public void ShowScoreTab(bool show)
	{
		transition.Enable(show);
	}
}
