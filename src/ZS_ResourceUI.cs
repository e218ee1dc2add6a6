/*
 * Shows the local score and cash by writing each number in front of the text the label held at
 * Awake. It listens for score and cash changes only while enabled, registering in OnEnable and
 * unregistering in OnDisable. Both labels are set to zero at start.
 */
using UnityEngine;
using UnityEngine.UI;

public class ZS_ResourceUI : ZS_MonoBehaviour, ZS_IOnScoreChanged, ZS_IOnCashChanged
{
    [SerializeField]
    private Text targetTextScore;
    [SerializeField]
    private Text targetTextResources;

    /// <summary>
    /// The label text captured in Awake becomes a fixed suffix; for example, an initial " pts" with
    /// a score of 12 shows "12 pts".
    /// </summary>
    private string initialStringScore;
    private string initialStringResources;

    protected void Awake()
    {
        initialStringScore = targetTextScore.text;
        initialStringResources = targetTextResources.text;

        // Both labels show zero until the first change callback arrives.
        UpdateResources(0);
        UpdateScore(0);
    }

    protected void OnEnable()
    {
        GlobalCallbackSystem.RegisterCallback<ZS_IOnCashChanged>(this);
        GlobalCallbackSystem.RegisterCallback<ZS_IOnScoreChanged>(this);
    }

    protected void OnDisable()
    {
        GlobalCallbackSystem.UnregisterCallback<ZS_IOnScoreChanged>(this);
        GlobalCallbackSystem.UnregisterCallback<ZS_IOnCashChanged>(this);
    }

    public void UpdateScore(int score)
    {
        string concat = score + initialStringScore;
        targetTextScore.text = concat;
    }

    public void UpdateResources(int resources)
    {
        string concat = resources + initialStringResources;
        targetTextResources.text = concat;
    }

    void ZS_IOnScoreChanged.OnScoreChanged(ZS_GameManagerClient.ConnectedPlayer player, ZS_Score from, ZS_Score to)
    {
        // The new score is converted to float and floored, so a value of 7.9 is shown as 7.
        UpdateScore(Mathf.FloorToInt((float)to));
    }

    void ZS_IOnCashChanged.OnCashChanged(ZS_GameManagerClient.ConnectedPlayer player, ZS_ResourceCash from, ZS_ResourceCash to)
    {
        // Cash is floored the same way before it is shown.
        UpdateResources(Mathf.FloorToInt((float)to));
    }
}
