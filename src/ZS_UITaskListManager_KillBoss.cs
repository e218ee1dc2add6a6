/// <summary>
/// Keeps a high-priority kill-the-boss line on the task list while any counted boss is alive. Each
/// boss spawn, and each split spawn with no parent, increments bossesAlive and creates the line if
/// none exists. Each boss death decrements the count, and the line is dismissed when the count
/// reaches zero.
/// </summary>
public class ZS_UITaskListManager_KillBoss : ZS_UITaskListManagerInterface, ZS_IOnBossSpawned, ZS_IOnBossSplitSpawned, ZS_IOnBossDied
{
    [UnityEngine.SerializeField]
    private LocalisedString localisedString;

    private ZS_IUITaskListCallback callback;
    private int bossesAlive;

    protected void OnEnable()
    {
        GlobalCallbackSystem.RegisterCallback<ZS_IOnBossSpawned>(this);
        GlobalCallbackSystem.RegisterCallback<ZS_IOnBossSplitSpawned>(this);
        GlobalCallbackSystem.RegisterCallback<ZS_IOnBossDied>(this);
    }
    protected void OnDisable()
    {
        GlobalCallbackSystem.UnregisterCallback<ZS_IOnBossSpawned>(this);
        GlobalCallbackSystem.UnregisterCallback<ZS_IOnBossSplitSpawned>(this);
        GlobalCallbackSystem.UnregisterCallback<ZS_IOnBossDied>(this);
    }

    void ZS_IOnBossSpawned.OnBossSpawned(ZS_ZombieController boss)
    {
        this.BossSpawn();
    }

    void ZS_IOnBossSplitSpawned.OnBossSplitSpawned(ZS_ZombieController parent, ZS_ZombieController boss)
    {
        // Split spawns that have a parent are not counted as new bosses.
        if(parent == null)
        {
            this.BossSpawn();
        }
    }

    private void BossSpawn()
    {
        this.bossesAlive++;
        if (this.callback == null)
        {
            // Priority -100 places the line above default-priority lines.
            this.callback = this.Manager.Add(-100);
            this.callback.SetText(this.localisedString);
        }
    }

    void ZS_IOnBossDied.OnBossDied(ZS_BossHealthElement element)
    {
        if (this.callback != null)
        {
            // Deaths are counted only while a line exists.
            if(--this.bossesAlive == 0)
            {
                this.callback.Dismiss();
                this.callback = null;
            }
        }
    }
}
