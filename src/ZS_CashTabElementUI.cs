/*
 * Drives one row of the cash tab for a connected player: an eased cash number, health and armour
 * bars, a ready or dead status icon, and popups that total recent cash changes. Initialise binds
 * the row to a player and reads its cash, readiness, death state and health. Global callbacks then
 * update the cash target, readiness, death and respawn state, and a single watched ZS_Health
 * pushes health changes to the bar. LateUpdate releases a popup once changes have waited
 * kHoldTime, eases the shown number toward the target, and reads the health and armour
 * percentages. OnDisable unregisters everything and clears Player, so a re-enabled row starts
 * empty until it is initialised again.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class ZS_CashTabElementUI : ZS_MonoBehaviour, ZS_IOnCashChanged, GlobalCallbackSystem.GlobalCallbackInterface, GlobalCallbackSystem.LocalCallbackInterface, GlobalCallbackSystem.CallbackInterface, ZS_IOnChangeHealth, ZS_IOnPlayerDied, ZS_IOnPlayerReadinessChanged, ZS_ISpawnDeadPlayers, ZS_IOnPlayerSpawned
{
    /// <summary>
    /// Status icon of the row. The parent is hidden when neither ready nor dead applies.
    /// </summary>
    [Serializable]
    private struct PlayerState
    {
        public RectTransform parent;
        public Image playerState;
        public Sprite playerStateReady;
        public Sprite playerStateDead;
    }

    public ZS_GameManagerClient.ConnectedPlayer Player
    {
        get;
        private set;
    }

    [SerializeField]
    private ZS_TextObjectUI cashElement;

    [SerializeField]
    private Image previewElement;

    [SerializeField]
    private ZS_CashTabElementPopupUI popupElement;

    [SerializeField]
    private Scrollbar healthBar;

    [SerializeField]
    private Scrollbar armourBar;

    [SerializeField]
    private ImageTransition background;

    /// <summary>
    /// Cash changes are collected for this many seconds after the first one, then shown as one
    /// popup. For example, +10 at 5.0 s and +15 at 5.1 s produce a single "+25" popup after 5.25 s.
    /// </summary>
    private const float kHoldTime = 0.25f;

    /// <summary>
    /// Pool of popup copies made from the serialized popupElement, which serves as the template.
    /// </summary>
    private ZS_PoolingSystem<ZS_CashTabElementPopupUI> poolingSystem = new ZS_PoolingSystem<ZS_CashTabElementPopupUI>();

    /// <summary>
    /// Unfloored cash value currently on screen, eased toward toCashAmount. Initialise sets both to
    /// the player's cash, so easing starts from the real amount.
    /// </summary>
    private float previousToCashAmount = float.MinValue;

    /// <summary>
    /// Last number written to the text. int.MinValue makes the first SetValue call always write.
    /// </summary>
    private int currentValue = int.MinValue;
    
    /// <summary>
    /// Cash change not yet shown in a popup. cashAddedTime is the time of the first change in the
    /// batch, and 0 means no batch is pending.
    /// </summary>
    private float cashAdded;
    private float cashAddedTime;

    private float toCashAmount = 0;

    /// <summary>
    /// Used as a Lerp fraction per frame. At 60 fps the fraction is about 0.083, so the gap to the
    /// target shrinks by roughly 8% each frame.
    /// </summary>
    private const float moneyIncreasePerSecond = 5.0f;

    [SerializeField]
    private PlayerState playerStateStruct;

    private bool isPlayerDead;
    private bool isPlayerReady;

    /// <summary>
    /// The health of the row's player's body, whose changes move the health bar as they happen.
    /// </summary>
    private ZS_Health watchedHealth;

	protected void Awake()
	{
		cashElement.Start(this);

        GameObject poolingParent = new GameObject("PoolingSystem");
        poolingParent.transform.SetParent(transform);

        poolingSystem.SetPrefab(popupElement);
		poolingSystem.SetCommonTransform(transform);
        // The template itself stays hidden; only revived copies are shown.
        popupElement.gameObject.SetActive(false);

        // With both flags false, the status icon starts hidden.
        UpdateState();
    }

    protected override void OnValidate()
    {
        base.OnValidate();
    }

	protected void OnEnable()
	{
		GlobalCallbackSystem.RegisterCallback<ZS_IOnCashChanged>(this);
		GlobalCallbackSystem.RegisterCallback<ZS_IOnPlayerDied>(this);
		GlobalCallbackSystem.RegisterCallback<ZS_IOnPlayerReadinessChanged>(this);
		GlobalCallbackSystem.RegisterCallback<ZS_ISpawnDeadPlayers>(this);
		GlobalCallbackSystem.RegisterCallback<ZS_IOnPlayerSpawned>(this);

        // Runs with Player null whenever CashTabUI activates the row before calling Initialise,
        // because OnDisable cleared it. The row resets to a blank state here, and Initialise then
        // sets the real one.
        if (Player == null)
        {
            background.SetTargetAlpha(0.0f);

            this.isPlayerDead = false;
            this.isPlayerReady = false;
            UpdateState();
        }
    }



	protected void OnDisable()
	{
		GlobalCallbackSystem.UnregisterCallback<ZS_IOnCashChanged>(this);
		GlobalCallbackSystem.UnregisterCallback<ZS_IOnPlayerDied>(this);
		GlobalCallbackSystem.UnregisterCallback<ZS_IOnPlayerReadinessChanged>(this);
		GlobalCallbackSystem.UnregisterCallback<ZS_ISpawnDeadPlayers>(this);
		GlobalCallbackSystem.UnregisterCallback<ZS_IOnPlayerSpawned>(this);
		// Unregisters from the watched health so a disabled row no longer receives health changes.
		WatchHealth(null);

        this.SetPlayerControl(null);
    }

    protected void LateUpdate()
    {
        // Totals below 1 in size stay pending. A popup is released only after the hold time has
        // passed since the batch's first change.
        if(Mathf.Abs(cashAdded) >= 1 && Time.time > cashAddedTime + kHoldTime)
        {
            RectTransform dupeTransform = (RectTransform)poolingSystem.GetPrefab().transform;
            // Revived at the template's local position, rotation and parent, with its size and
            // scale copied below.
            ZS_CashTabElementPopupUI cashInfo = poolingSystem.Revive(dupeTransform.localPosition, dupeTransform.localRotation, dupeTransform.parent);

            RectTransform duplicateTrans = cashInfo.transform as RectTransform;

            cashInfo.UpdateText(Mathf.FloorToInt(cashAdded));
            duplicateTrans.sizeDelta = dupeTransform.sizeDelta;
            duplicateTrans.localScale = dupeTransform.localScale;

            cashAdded = 0.0f;
            // Resetting the time to 0 lets the next change start a new hold window.
            cashAddedTime = 0.0f;
        }

        //Lerp the actual text value
        float moneyIncreaseStep = moneyIncreasePerSecond * Time.deltaTime;
        // Mathf.Lerp clamps its fraction, so on a very long frame the value jumps straight to the
        // target.
        float lerpMoney = Mathf.Lerp(previousToCashAmount, toCashAmount, moneyIncreaseStep);

        // Snaps once within 1 of the target, so the eased value reaches it instead of approaching
        // it without end.
        if (Mathf.Abs(toCashAmount - lerpMoney) < 1)
        {
            lerpMoney = toCashAmount;
        }

        // Next, the value is floored with a 1e-05 nudge, so float error such as 99.99999 shows as
        // 100.
        previousToCashAmount = lerpMoney;

        //Set the value using Floor Rounding to ensure fake/visible values align with what the server will do.
        SetValue(Mathf.FloorToInt(lerpMoney + 1e-05f));

        if (healthBar != null)
        {
            float healthCounter = 0;
            if (Player != null)
            {
                // The bars fall to 0 when the row has no player or the player has no control
                // object.
                ZS_PlayerControl controlPlayer = this.Player.connectedPlayer.player.control;
                if (controlPlayer != null)
                {
                    healthCounter = controlPlayer.Health.HealthPerc;
                }
            }

            // The bar is written only when its value differs.
            if(healthCounter != healthBar.size)
            {
                healthBar.size = healthCounter;
            }
        }

        if (armourBar != null)
        {
            float armourCounter = 0;
            if (Player != null)
            {
                ZS_PlayerControl controlPlayer = this.Player.connectedPlayer.player.control;
                if (controlPlayer != null)
                {
                    armourCounter = controlPlayer.Health.ArmourPerc;
                }
            }

            if (armourCounter != armourBar.size)
            {
                armourBar.size = armourCounter;
            }
        }
    }

    private void SetValue(int val)
    {
        // Reads the player's name, so this needs a Player; a row without one writes nothing.
        if (currentValue != val && Player != null)
            cashElement.UpdateText(currentValue = val, Player.connectedPlayer.player.PlayerName);
    }

    public void Initialise(ZS_GameManagerClient.ConnectedPlayer player)
    {
        this.SetPlayerControl(player);

        this.previewElement.sprite = player.BodyInfo.Preview;

        // Both values start at the player's cash, so a reused row does not ease from the previous
        // player's amount.
        this.previousToCashAmount = toCashAmount = player.cash;
        SetValue(Mathf.FloorToInt(toCashAmount));

        ZS_ConnectedPlayerObject connectedPlayer = player.connectedPlayer.player;
        {
            // Readiness comes from the game manager's lookup by player object, not from the
            // argument.
            ZS_GameManagerClient.ConnectedPlayer owner = SingletonBase<ZS_GameManagerClient>.Instance.GetPlayer(connectedPlayer);
            if (owner != null)
            {
                this.isPlayerReady = owner.ready;
            }

            // A player with no control object counts as dead.
            this.isPlayerDead = (connectedPlayer.control == null || connectedPlayer.control.Health.IsDead);
        }
        WatchHealth(connectedPlayer.control != null ? connectedPlayer.control.Health : null);
        UpdateState();
    }

    private void WatchHealth(ZS_Health health)
    {
        // The old health is unregistered before the new one is registered, so the row listens to
        // at most one ZS_Health at a time.
        if (watchedHealth != null)
            watchedHealth.OnHealthChanged.Unregister(this);
        watchedHealth = health;
        if (health != null)
            health.OnHealthChanged.Register(this);
    }

    void ZS_IOnPlayerSpawned.OnPlayerSpawned(ZS_PlayerControl player, bool isLocal)
    {
        // On a spawn of this row's player, the row starts watching the spawned player's Health.
        if (Player != null && player.CharacterControl.OwningPlayer == Player.connectedPlayer.player)
            WatchHealth(player.Health);
    }

    public void SetColour(Color textColor)
    {
        cashElement.SetColour(textColor);
    }

    private void SetPlayerControl(ZS_GameManagerClient.ConnectedPlayer player)
    {
        Player = player;
    }

    void ZS_IOnCashChanged.OnCashChanged(ZS_GameManagerClient.ConnectedPlayer player, ZS_ResourceCash from, ZS_ResourceCash to)
    {
        if (Player == player)
        {
            // Changes add up until LateUpdate releases them as a popup.
            cashAdded += to - from;

            // Only the first change of a batch sets the time, so more changes do not extend the
            // hold window.
            if (this.cashAddedTime == 0)
                cashAddedTime = Time.time;

            toCashAmount = to;
        }
    }

    void ZS_IOnChangeHealth.OnChangeHealth(ZS_ConnectedPlayerObject player, ZS_Health targetHealth, bool isDead, ZS_Vector3 direction, float damage, float healthFrom, float healthTo, EDamageType damageType, GameObject ownerObject, OnHealthChangeInfo info)
    {
        // player is the one who did the damage; the row follows its own player's health.
        if(Player != null && targetHealth == watchedHealth)
        {
            // Updates the bar at once. LateUpdate also sets it every frame from the same player's
            // health.
            healthBar.size = targetHealth.HealthPerc;
        }
    }

    void ZS_IOnPlayerReadinessChanged.OnPlayerReadinessChanged(PlayerIdentity playerIdentity, bool isReady)
    {
        // Readiness events are matched by identity, while death events below are matched by
        // control object.
        if(Player != null && Player.connectedPlayer.identity == playerIdentity)
        {
            this.isPlayerReady = isReady;
            this.UpdateState();
        }
    }

    void ZS_IOnPlayerDied.OnPlayerDied(ZS_PlayerControl player, EDamageType damageType)
    {
        if (Player != null && Player.connectedPlayer.player.control == player)
        {
            this.isPlayerDead = true;
            this.UpdateState();
        }
    }

    void ZS_ISpawnDeadPlayers.SpawnDeadPlayers()
    {
        // Clears the dead flag on every row that has it, whichever player the row holds.
        if(this.isPlayerDead)
        {
            this.isPlayerDead = false;
            this.UpdateState();
        }
    }

    private void UpdateState()
    {
        // Ready takes priority over dead. A player flagged both ready and dead shows the ready
        // icon and a solid background.
        this.background.SetTargetAlpha(this.isPlayerReady ? 1 : 0);
        if (this.isPlayerReady)
        {
            this.playerStateStruct.parent.gameObject.SetActive(true);
            this.playerStateStruct.playerState.sprite = this.playerStateStruct.playerStateReady;
        }
        else
        {
            if (this.isPlayerDead)
            {
                this.playerStateStruct.parent.gameObject.SetActive(true);
                this.playerStateStruct.playerState.sprite = this.playerStateStruct.playerStateDead;
            }
            else
            {
                this.playerStateStruct.parent.gameObject.SetActive(false);
            }
        }
    }
}
