/*
 * Shows one connected player's name, role and health in a row of the server console, and offers
 * buttons that heal, kill, give cash or give score to that player. A parent list creates each row
 * and hands it its player through AssignPlayer, and from then on Update reads that player every
 * frame. Heal and kill act only while the player has a control object, which is also when their
 * buttons are interactable. Cash and score grants are scaled by ten while LeftShift is held.
 */
using UnityEngine.UI;

public class ZS_GameServerConsole_ConnectedPlayerEntry : ZS_MonoBehaviour
{

    [UnityEngine.SerializeField]
    private Text name;

    [UnityEngine.SerializeField]
    private Button buttonHeal;

    [UnityEngine.SerializeField]
    private Button buttonKill;

    [UnityEngine.SerializeField]
    private Button buttonKick;

    [UnityEngine.SerializeField]
    private Button buttonGiveCach;

    [UnityEngine.SerializeField]
    private ZS_ResourceCash cashToGive;

    [UnityEngine.SerializeField]
    private Button buttonGiveScore;

    [UnityEngine.SerializeField]
    private ZS_Score scoreToGive;


    /// <summary>
    /// Set only through AssignPlayer; Update and every button handler read through it without a
    /// null check, so a row must be assigned before it is active.
    /// </summary>
    private ZS_GameManagerClient.ConnectedPlayer connectedPlayer;
    public ZS_GameManagerClient.ConnectedPlayer ConnectedPlayer
    {
        get
        {
            return this.connectedPlayer;
        }
    }


    protected void Awake()
    {
        // The kick button is hidden from the start and nothing here shows it again, so ButtonKick
        // can only run if another script activates it.
        this.buttonKick.gameObject.SetActive(false);
        this.buttonHeal.onClick.AddListener(delegate { this.ButtonHeal(); });
        this.buttonKill.onClick.AddListener(delegate { this.ButtonKill(); });
        this.buttonKick.onClick.AddListener(delegate { this.ButtonKick(); });
        this.buttonGiveCach.onClick.AddListener(delegate { this.ButtonGiveCash(); });
        this.buttonGiveScore.onClick.AddListener(delegate { this.ButtonGiveScore(); });
    }

    protected void Update()
    {
        // The label is rebuilt from scratch each frame, for example "<name>, other, 75/100" for a
        // remote non-host player with a control object.
        this.name.text = this.connectedPlayer.connectedPlayer.player.PlayerName;

        this.name.text += ", " + (this.connectedPlayer.connectedPlayer.current ? "me" : "other");

        if (this.connectedPlayer.connectedPlayer.host)
        {
            this.name.text += ", host";
        }

        // Without a control object there is no health to show, so the health part is left off and
        // heal and kill are disabled.
        if (this.connectedPlayer.connectedPlayer.player.control != null)
        {
            this.name.text += ", " + string.Format("{0}/{1}", this.connectedPlayer.connectedPlayer.player.control.Health.Health, this.connectedPlayer.connectedPlayer.player.control.Health.MaxHealth);
            this.buttonHeal.interactable = this.buttonKill.interactable = true;
        }
        else
        {
            this.buttonHeal.interactable = this.buttonKill.interactable = false;
        }
    }


    public void AssignPlayer(ZS_GameManagerClient.ConnectedPlayer player)
    {
        this.connectedPlayer = player;
    }


    private void ButtonKick()
    {
        // The kick request is sent only when this entry's IsHost is true; otherwise the click does
        // nothing.
        if (this.connectedPlayer.IsHost)
        {
            SingletonBase<ZS_ServerManagment>.Instance.AdminKick(this.connectedPlayer.connectedPlayer.identity);
        }
    }

    private void ButtonKill()
    {
        if (this.connectedPlayer.connectedPlayer.player.control != null)
        {
            ZS_Health health = this.connectedPlayer.connectedPlayer.player.control.Health;

            // The damage dealt equals the current health, so it brings health to exactly zero;
            // this row's GameObject is passed as the fifth argument.
            health.TakeDamage(null, health.Health, ZS_Vector3.zero, EDamageType.Unknown, this.gameObject);
        }
    }

    private void ButtonHeal()
    {
        if (this.connectedPlayer.connectedPlayer.player.control != null)
        {
            ZS_Health health = this.connectedPlayer.connectedPlayer.player.control.Health;
            // Heals by the missing amount, e.g. 30 of 100 health heals 70 and reaches full health.
            health.Heal(health.MaxHealth - health.Health);
        }
    }

    private void ButtonGiveCash()
    {
        int mul = 1;
        // Holding LeftShift multiplies the configured grant by 10; otherwise the configured amount
        // is given once.
        if (ZS_Input.GetKey(InputCode.LeftShift))
        {
            mul = 10;
        }

        SingletonBase<ZS_GameManagerClient>.Instance.CashAdd(this.connectedPlayer.connectedPlayer.player, this.cashToGive * mul);
    }

    private void ButtonGiveScore()
    {
        int mul = 1;
        if (ZS_Input.GetKey(InputCode.LeftShift))
        {
            mul = 10;
        }

        // Score uses the same shift multiplier as cash.
        SingletonBase<ZS_GameManagerClient>.Instance.ScoreAdd(this.connectedPlayer.connectedPlayer.player, this.scoreToGive * mul);
    }

}
