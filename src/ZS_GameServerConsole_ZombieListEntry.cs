/*
 * Shows one zombie's name, position and health as a console row and offers a button to kill it.
 * The row counts as valid only while its zombie is set and not dead; the parent list uses that
 * test to drop rows, and Update and the kill button skip work when it fails.
 */
using UnityEngine;
using UnityEngine.UI;

public class ZS_GameServerConsole_ZombieListEntry : ZS_MonoBehaviour
{

    [SerializeField]
    private ZS_TextObjectUI elementName;

    [SerializeField]
    private ZS_TextObjectUI elementPostion;

    [SerializeField]
    private ZS_TextObjectUI elementHealth;

    [SerializeField]
    private Button killButton;


    public ZS_ZombieController Zombie { get; set; }

    protected void Awake()
    {
        // Each text element is started with this component before any UpdateText call in Update.
        elementName.Start(this);
        elementPostion.Start(this);
        elementHealth.Start(this);

        this.killButton.onClick.AddListener(this.KillButtonPressed);
    }

    protected override void OnValidate()
    {
        base.OnValidate();
    }

    protected void Update()
    {
        // Without a live zombie the row keeps the last text it showed.
        if (!this.IsValid())
        {
            return;
        }

        elementName.UpdateText(this.Zombie.ToString());
        Vector3 pos = this.Zombie.transform.position;
        // Position is passed as three floats; the formatting is left to the text element.
        elementPostion.UpdateText(pos.x, pos.y, pos.z);
        elementHealth.UpdateText(this.Zombie.Health.Health, this.Zombie.Health.MaxHealth);
    }

    private void KillButtonPressed()
    {
        if (!this.IsValid())
        {
            return;
        }

        this.Zombie.Health.TakeDamage(null, float.MaxValue, ZS_Vector3.zero, EDamageType.Unknown, null);
    }


    public bool IsValid()
    {
        // A dead zombie counts as invalid even when its reference is still set.
        return null != this.Zombie && !this.Zombie.Health.IsDead;
    }
}
