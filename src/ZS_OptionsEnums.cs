/// <summary>
/// ISubSetting requires a Valid check; the enums list quality levels, and GraphicsPreset adds
/// Custom after Ultra.
/// </summary>
public interface ISubSetting
{
	bool Valid();
}

public enum ShadowQualitySetting
{
	Low,
	Medium,
	High
}

public enum LightQualitySetting
{
	Low,
	Medium,
	High
}

public enum ModelQualitySetting
{
	VeryLow,
	Low,
	Medium,
	High,
	Ultra
}

public enum TextureQualitySetting
{
	VeryLow,
	Low,
	Medium,
	High,
	Ultra
}

public enum GraphicsPreset
{
	VeryLow,
	Low,
	Medium,
	High,
	Ultra,
	Custom
}
