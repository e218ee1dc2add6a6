/*
 * Control rows generated by ZS_UICustomizator, one class per part type. Create stores the owner,
 * the part id and the starting value, then sets up the control. After that, each control change is
 * turned into an int and sent to owner.ChangeValue with the id. Range and texture rows use a
 * whole-number slider bounded by the part's min and max, and toggle rows map on and off to 1 and
 * 0.
 */
using UnityEngine;
using UnityEngine.UI;

public abstract class ZS_UICustomizatorElement : ZS_MonoBehaviour
{
    protected string id;
    protected int value;

    protected ZS_UICustomizator owner;
    /// <summary>
    /// Reports which part type this row handles.
    /// </summary>
    public abstract ZS_CustomizatorParent.Type GetCustomType();
}

public class ZS_UICustomizatorElementRange : ZS_UICustomizatorElement
{
    [SerializeField] private Slider slider = null;
    [SerializeField] private Text text = null;

    protected void Awake()
    {
        slider.onValueChanged.AddListener(OnValueChanged);
    }

    private void OnValueChanged(float f)
    {
        // Rounds the slider's float to the int the owner expects; for example, 4.0 becomes 4.
        int num = Mathf.RoundToInt(f);
        value = num;
        owner.ChangeValue(id, value);
    }

    public override ZS_CustomizatorParent.Type GetCustomType()
    {
        return ZS_CustomizatorParent.Type.Range;
    }

    /// <summary>
    /// id and owner are set before the slider is moved, because moving it can raise OnValueChanged,
    /// and that callback uses both.
    /// </summary>
    internal void Create(ZS_UICustomizator owner, string id, string displayName, int value, int min, int max)
    {
        this.id = id;
        this.value = value;
        this.owner = owner;

        text.text = displayName;
        // The bounds are set before the value so the value is clamped into the new range and not
        // the old one.
        slider.minValue = min;
        slider.maxValue = max;
        slider.value = value;
        slider.wholeNumbers = true;
    }
}

public class ZS_UICustomizatorElementTexture : ZS_UICustomizatorElement
{
    [SerializeField] private Slider slider = null;
    [SerializeField] private Text text = null;

    protected void Awake()
    {
        slider.onValueChanged.AddListener(OnValueChanged);
    }

    private void OnValueChanged(float f)
    {
        int num = Mathf.RoundToInt(f);
        value = num;
        owner.ChangeValue(id, value);
    }

    public override ZS_CustomizatorParent.Type GetCustomType()
    {
        return ZS_CustomizatorParent.Type.Texture;
    }

    internal void Create(ZS_UICustomizator owner, string id, string displayName, int value, int min, int max)
    {
        this.id = id;
        this.value = value;
        this.owner = owner;

        text.text = displayName;
        slider.minValue = min;
        slider.maxValue = max;
        slider.value = value;
        slider.wholeNumbers = true;
    }
}

public class ZS_UICustomizatorElementToggle : ZS_UICustomizatorElement
{
    [SerializeField] private Toggle toggle = null;
    [SerializeField] private Text text = null;

    protected void Awake()
    {
        toggle.onValueChanged.AddListener(OnValueChanged);
    }

    private void OnValueChanged(bool value)
    {
        owner.ChangeValue(id, value ? 1 : 0);
    }

    public override ZS_CustomizatorParent.Type GetCustomType()
    {
        return ZS_CustomizatorParent.Type.Toggle;
    }

    public void Create(ZS_UICustomizator owner, string id, string displayName, int value)
    {
        this.id = id;
        this.value = value;
        this.owner = owner;

        text.text = displayName;

        // Only the value 1 shows the toggle as on; any other value shows it as off. Changing isOn
        // here can call the owner, which is why owner is set first.
        toggle.isOn = value == 1;
    }
}
