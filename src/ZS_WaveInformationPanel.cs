/*
 * Briefly shows a panel of short message lines when the wave state changes. The cash reward
 * appears when the build phase begins, and a zombies-grow-stronger line when a wave is about to
 * start. OnEnable builds a pool of five Text lines the first time, using the prefab as the first
 * line and cloning four more under the same parent. UpdatePanel fills one pooled line per message,
 * hides the rest and sets hideAt. Update checks hideAt to fade the panel out after showFor
 * seconds.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.UI;

/// <summary>
/// Displays wave information messages for a short time
/// </summary>
public class ZS_WaveInformationPanel : ZS_MonoBehaviour, ZS_IOnWaveStatusChanged
{
    //Show for a total of this many seconds
    [SerializeField]
    private float showFor = 5f;
    /// <summary>
    /// A value of -1 (any value not above 0) means no fade-out is pending.
    /// </summary>
    private float hideAt = -1f;

    [SerializeField]
    private Text prefabSmallText = default;
    private Text bigText;

    [SerializeField]
    private CanvasGroupTransition transition = default;

    private List<Text> smallTexts;

    /// <summary>
    /// Starting at int.MaxValue means the first reward shown is not treated as a repeat.
    /// </summary>
    private int lastMoneyGainWave = int.MaxValue;

    [SerializeField]
    private LocalisedString body_zombieHealth = default;
    [SerializeField]
    private LocalisedString body_moneyGain = default;
    [SerializeField]
    private LocalisedString body_zombieGrowStronger = default;
    [SerializeField]
    private LocalisedString body_zombieAliveNormal = default;
    [SerializeField]
    private LocalisedString body_zombieAliveSpecial = default;

    [SerializeField]
    private AudioCollection moneySound = default;
    [SerializeField]
    private AudioMixerGroup audioGroup = default;


    protected void Awake()
    {
        ZS_UISoundManager.ReserveInstances(moneySound, audioGroup, 1);
    }

    protected override void OnValidate()
    {
        base.OnValidate();
    }
    protected void OnEnable()
    {
        if (smallTexts == null)
        {
            smallTexts = new List<Text>(5);

            smallTexts = new List<Text>();
            smallTexts.Add(prefabSmallText);
            // The prefab plus four clones gives five lines, so one UpdatePanel call can show at
            // most five messages.
            for (int i = 0; i < 4; i++)
            {
                Text small = Instantiate(prefabSmallText);
                small.transform.SetParent(prefabSmallText.transform.parent);
                smallTexts.Add(small);
            }

            // Hides the panel instantly on first enable so it does not fade out visibly at
            // startup.
            transition.EnableInstantly(false);
        }

        GlobalCallbackSystem.RegisterCallback((ZS_IOnWaveStatusChanged)this);
    }
    protected void OnDisable()
    {
        GlobalCallbackSystem.UnregisterCallback((ZS_IOnWaveStatusChanged)this);
    }

    protected void Update()
    {
        // Resetting hideAt first makes the fade-out start only once per showing.
        if (hideAt > 0f && Time.time >= hideAt)
        {
            hideAt = -1f;
            transition.Enable(false);
        }
    }
    private enum EToDisplay
    {
        ZombieHealth,
        MoneyGain,
        ZombiesGrowStronger,
        ZombiesAliveSpecial,
    }

    private void UpdatePanel(int wave, params EToDisplay[] toDisplay)
    {
        transition.Enable(true);
        // Each call restarts the timer. With showFor 5 at Time.time 100, the panel fades at 105.
        hideAt = Time.time + showFor;

        // The special count is fetched at most once per call and reused if the type repeats.
        int special = -1;

        int index = 0;
        foreach (EToDisplay type in toDisplay)
        {
            Color colour = Color.white;
            string str;
            switch (type)
            {
                case EToDisplay.ZombieHealth:
                    str = Format(body_zombieHealth, ZS_WaveSystemClient.GetBaseZombieHealth(wave));
                    break;
                case EToDisplay.MoneyGain:
                    // The reward for a wave shows once. A later MoneyGain for the same wave skips
                    // the line, and continue leaves index unchanged so the next message takes this
                    // slot.
                    if (lastMoneyGainWave == wave)
                        continue;
                    lastMoneyGainWave = wave;

                    float money = ZS_WaveSystemClient.Instance.CashRewardForWave(wave);
                    // A zero or negative reward shows no line and plays no sound.
                    if (money <= 0f)
                        continue;

                    ZS_UISoundManager.Play(moneySound, this);
                    str = Format(body_moneyGain, money);
                    // Reward lines are drawn in pure green; all other lines stay white.
                    colour = new Color(0f, 1f, 0f, 1f);
                    break;
                case EToDisplay.ZombiesGrowStronger:
                    str = body_zombieGrowStronger;
                    break;
                case EToDisplay.ZombiesAliveSpecial:
                    DebugWrapper.LogException("This should be updated to use the value from the wave system", DebugWrapper.ErrorSeverity.Projects);
                    if (special < 0)
                        ZS_WaveSystemClient.GetZombieCount(wave, out _, out special);
                    str = Format(body_zombieAliveSpecial, special);
                    break;
                default:
                    str = type.ToString();
                    DebugWrapper.LogException($"Unknown display type {toDisplay[index].ToString()}", DebugWrapper.ErrorSeverity.Projects);
                    break;
            }

            // index advances only when a line is written, so it counts the filled lines.
            Text text = smallTexts[index++];
            text.gameObject.SetActive(true);
            text.text = str;
            text.color = colour;
        }

        // Pooled lines not used by this call are hidden so old messages do not linger.
        for (; index < smallTexts.Count; index++)
        {
            smallTexts[index].gameObject.SetActive(false);
        }
    }

    void ZS_IOnWaveStatusChanged.OnWaveStatusChanged(int currentWave, int nextWave, EWaveState previousWaveStatus, EWaveState waveStatus)
    {
        switch (waveStatus)
        {
            case EWaveState.BuildPhase:
                // The reward is looked up for currentWave, the wave just finished, while the
                // warning below uses nextWave.
                UpdatePanel(currentWave, EToDisplay.MoneyGain);
                break;
            case EWaveState.StartingWavePhase:
                UpdatePanel(nextWave, EToDisplay.ZombiesGrowStronger);
                break;
            case EWaveState.StartOfTheGame:
            case EWaveState.WavePhase:
                // The panel is hidden at the start of the game and when a wave begins, whatever
                // its timer says.
                transition.Enable(false);
                break;
            default:
                throw new NotImplementedException(waveStatus.ToString());
        }
    }

    private string Format(string format, params object[] args)
    {
        return string.Format(format, args);
    }

}
