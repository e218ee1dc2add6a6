/*
 * One selectable row in a leaderboard dropdown. Set binds the row to its owner dropdown, label and
 * index. A press on the attached menu button forwards that index to the dropdown's Selected, and
 * pointer enter and exit swap the text between the idle and active colours.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class ZS_LeaderboardDropdownEntry : ZS_UIElement
{
  [SerializeField]
  private Color textIdleColour = Color.white;
  [SerializeField]
  private Color textActiveColour = Color.red;
  [SerializeField]
  private Text text;
  [SerializeField]
  private MainMenuButton mainMenuButton;
  private ZS_LeaderboardDropdown dropdown;
  private int index;

  protected override void OnInitialse()
  {
    base.OnInitialse();
    // Listeners are added once here; Set must run before any press, because Pressed uses the
    // stored dropdown reference.
    this.mainMenuButton.ClickEvent.AddListener(new UnityAction(this.Pressed));
    this.mainMenuButton.PointerEnterEvent.AddListener(new UnityAction(this.PointerEnter));
    this.mainMenuButton.PointerExitEvent.AddListener(new UnityAction(this.PointerExit));
  }

  protected override void OnActivate()
  {
    base.OnActivate();
    // Activation and deactivation both return the row to the idle colour and clear the button
    // highlight, so any hover state left from before is dropped.
    this.text.color = this.textIdleColour;
    this.mainMenuButton.SetTargetAlpha(0.0f);
  }

  protected override void OnDeactivate()
  {
    base.OnDeactivate();
    this.text.color = this.textIdleColour;
    this.mainMenuButton.SetTargetAlpha(0.0f);
  }

  public void Pressed()
  {
    this.dropdown.Selected(this.index);
  }

  public void PointerEnter()
  {
    this.text.color = this.textActiveColour;
  }

  public void PointerExit()
  {
    this.text.color = this.textIdleColour;
  }

  public void Set(ZS_LeaderboardDropdown dropdown, string name, int index)
  {
    this.dropdown = dropdown;
    this.text.text = name;
    this.index = index;
    this.text.color = this.textIdleColour;
  }
}
