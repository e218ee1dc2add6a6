/*
 * Builds and runs a four-category settings screen whose rows read and write one shared options
 * object held by GlobalOptionsManager. On initialisation, hidden template prefabs are cloned into
 * a category button per OptionsType and a scrollable group per category, and each group is filled
 * with header, toggle, slider, number-slider and key-binding rows. Each row gets getter, setter
 * and optional visibility delegates over optionsContainer.options; every setter ends in
 * OptionsUpdated, which pushes the edit to the manager without applying it and refreshes the
 * visible rows. Category buttons raise a select event that swaps the shown group. ApplyOptions
 * commits and saves, and it runs after a reset and whenever the game unpauses.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class ZS_OptionsMenu : ZS_MainMenuPanel, ZS_IOnPauseGame
{
	[Serializable]
	public enum OptionsType
	{
		Graphics,
		Game,
		Sound,
		Controls
	}

	/// <summary>
	/// Row delegates read optionsContainer.options at call time, so reassigning this field in
	/// OptionsUpdated or ResetToDefault is seen by every row without rebuilding it.
	/// </summary>
	private class OptionsContainerClass
	{
		public OptionsContainer options;
	}

	/// <summary>
	/// Resolutions whose width divided by height falls outside this range are left out of the
	/// resolution list; 1 is square and the upper bound is 32/9, so 1080x1920 (0.5625) is dropped
	/// and 1920x1080 (1.78) is kept.
	/// </summary>
	private const float kMinAspectRatio = 1f;

	private const float kMaxAspectRatio = 3.5555556f;

	[SerializeField]
	private ZS_OptionsSelectCategory categoryPrefab;

	[SerializeField]
	private ZS_OptionsEntryHeader headerPrefab;

	[SerializeField]
	private ZS_OptionsEntryToggle togglePrefab;

	[SerializeField]
	private ZS_OptionsEntrySlider sliderPrefab;

	[SerializeField]
	private ZS_OptionsEntryNumberSlider sliderNumberPrefab;

	[SerializeField]
	private ZS_OptionsEntryControl controlPrefab;

	[SerializeField]
	private CanvasGroupTransition parentGroup;

	/// <summary>
	/// Holds one entry per category, indexed by the OptionsType cast to int. Each entry pairs the
	/// cloned group with the rows built into it, which OptionsUpdated and UpdateElement walk.
	/// </summary>
	private StackArray_4<KeyValuePair<CanvasGroupTransition, List<ZS_OptionsEntry>>> canvasGroupList;

	/// <summary>
	/// Starts as Graphics, the enum default, so the first select event disables and then re-enables
	/// the Graphics group.
	/// </summary>
	private OptionsType currentOptionType;

	private OptionsContainerClass optionsContainer = new OptionsContainerClass();

	/// <summary>
	/// The options must be read before InitialiseMenus, because building the Controls rows reads
	/// controlsSettings directly rather than through a delegate.
	/// </summary>
	protected override void OnInitialse()
	{
		base.OnInitialse();
		GlobalOptionsManager.Initialise();
		optionsContainer.options = GlobalOptionsManager.CurrentOptions;
		// The templates are hidden so they stay invisible in place. Each clone is switched on
		// explicitly after it is set up.
		headerPrefab.gameObject.SetActive(value: false);
		togglePrefab.gameObject.SetActive(value: false);
		sliderPrefab.gameObject.SetActive(value: false);
		sliderNumberPrefab.gameObject.SetActive(value: false);
		controlPrefab.gameObject.SetActive(value: false);
		categoryPrefab.gameObject.SetActive(value: false);
		ListenForEvent<ZS_OptionsMenuEvent_SelectCategory>(OnEvent_SelectCategory);
		// One button is created per enum value, and each is tied to its category by the index cast
		// back to OptionsType.
		for (int i = 0; i < EnumHelper<OptionsType>.Count; i++)
		{
			ZS_OptionsSelectCategory category = UnityEngine.Object.Instantiate(categoryPrefab, categoryPrefab.transform.parent);
			category.AssignOptionsType((OptionsType)i);
			category.gameObject.SetActive(value: true);
		}
		InitialiseMenus();
		// Runs after the buttons are cloned so the parent element's child list includes them.
		categoryPrefab.transform.parent.GetComponent<ZS_UIElement>().UpdateChildElementList();
	}

	protected override void OnValidate()
	{
		base.OnValidate();
	}

	/// <summary>
	/// Registering here means unpause callbacks only arrive while the menu is active. The menu
	/// always reopens on Graphics.
	/// </summary>
	protected override void OnActivate()
	{
		base.OnActivate();
		GlobalCallbackSystem.RegisterCallback<ZS_IOnPauseGame>(this);
		CallEvent(new ZS_OptionsMenuEvent_SelectCategory(OptionsType.Graphics));
	}

	protected override void OnDeactivate()
	{
		base.OnDeactivate();
		GlobalCallbackSystem.UnregisterCallback<ZS_IOnPauseGame>(this);
	}

	/// <summary>
	/// Finds rows by their label key in the current category only. The resolution setter uses it so
	/// the refresh-rate row rebuilds its list for the new size.
	/// </summary>
	private void UpdateElement(string element)
	{
		KeyValuePair<CanvasGroupTransition, List<ZS_OptionsEntry>> keyValuePair = canvasGroupList[(int)currentOptionType];
		foreach (ZS_OptionsEntry item in keyValuePair.Value)
		{
			if (item.Id == element)
			{
				item.Refresh();
			}
		}
	}

	/// <summary>
	/// Pass one clones parentGroup once per category and stores the clones by index. Pass two fills
	/// each clone and then hides it.
	/// </summary>
	private void InitialiseMenus()
	{
		StackArray_4<OptionsType> stackArray = new StackArray_4<OptionsType>(OptionsType.Graphics, OptionsType.Game, OptionsType.Sound, OptionsType.Controls);
		for (int i = 0; i < stackArray.Length; i++)
		{
			KeyValuePair<CanvasGroupTransition, List<ZS_OptionsEntry>> value = new KeyValuePair<CanvasGroupTransition, List<ZS_OptionsEntry>>(UnityEngine.Object.Instantiate(parentGroup, parentGroup.transform.parent), new List<ZS_OptionsEntry>());
			canvasGroupList[i] = value;
		}
		OptionsType[] values = EnumHelper<OptionsType>.GetValues();
		for (int j = 0; j < stackArray.Length; j++)
		{
			// Rows go under the clone's first grandchild, so the group template must keep that
			// hierarchy. values[j] is relied on to match index j used elsewhere through casts of
			// OptionsType.
			InitialiseMenu(canvasGroupList[j].Key.transform.GetChild(0).GetChild(0), canvasGroupList[j].Value, values[j]);
			canvasGroupList[j].Key.Disable();
		}
	}

	/// <summary>
	/// Rows are listed in the order they will appear. An OptionsType without a case throws
	/// ArgumentOutOfRangeException.
	/// </summary>
	private void InitialiseMenu(Transform parent, List<ZS_OptionsEntry> list, OptionsType optionType)
	{
		switch (optionType)
		{
		case OptionsType.Graphics:
		{
			AddHeader(parent, list, "${{UI.OPTIONS.WINDOW.HEADER}}");
			// Slider positions are indices into GetResolutions. The getter maps the stored width
			// and height to an index, and the setter maps the picked index back to a size.
			AddSlider(parent, list, "${{UI.OPTIONS.WINDOW.RESOLUTION}}", "${{UI.OPTIONS.WINDOW.RESOLUTION_TOOLTIP_TOOLTIP}}", delegate
			{
				return GetResolutions();
			}, delegate
			{
				return GetResolutionIndex(optionsContainer.options.windowSettings.resolutionWidth, optionsContainer.options.windowSettings.resolutionHeight);
			}, delegate(int value)
			{
				GetResolution(value, out optionsContainer.options.windowSettings.resolutionWidth, out optionsContainer.options.windowSettings.resolutionHeight);
				UpdateElement("${{UI.OPTIONS.WINDOW.REFRESH_RATE}}");
				OptionsUpdated();
			});
			// Its choices depend on the stored resolution, so they change when the resolution
			// slider does.
			AddSlider(parent, list, "${{UI.OPTIONS.WINDOW.REFRESH_RATE}}", "${{UI.OPTIONS.WINDOW.REFRESH_RATE_TOOLTIP}}", delegate
			{
				return GetRefreshRates(optionsContainer.options.windowSettings.resolutionWidth, optionsContainer.options.windowSettings.resolutionHeight);
			}, delegate
			{
				return GetRefreshRateIndex(optionsContainer.options.windowSettings.resolutionWidth, optionsContainer.options.windowSettings.resolutionHeight, optionsContainer.options.windowSettings.refreshRate);
			}, delegate(int value)
			{
				GetRefreshRate(value, optionsContainer.options.windowSettings.resolutionWidth, optionsContainer.options.windowSettings.resolutionHeight, out optionsContainer.options.windowSettings.refreshRate);
				OptionsUpdated();
			});
			AddToggle(parent, list, "${{UI.OPTIONS.WINDOW.WINDOWED}}", "${{UI.OPTIONS.WINDOW.WINDOWED_TOOLTIP}}", () => optionsContainer.options.windowSettings.windowed, delegate(bool value)
			{
				optionsContainer.options.windowSettings.windowed = value;
				OptionsUpdated();
			});
			AddToggle(parent, list, "${{UI.OPTIONS.WINDOW.VSYNC}}", "${{UI.OPTIONS.WINDOW.VSYNC_TOOLTIP}}", () => optionsContainer.options.windowSettings.vsync, delegate(bool value)
			{
				optionsContainer.options.windowSettings.vsync = value;
				OptionsUpdated();
			});
			AddHeader(parent, list, "${{UI.OPTIONS.GRAPHICS.HEADER}}");
			// Two rows share one label. This one lists every preset name but the last and shows
			// only while the preset is not Custom. The next lists all names and shows only while
			// it is Custom.
			AddSlider(parent, list, "${{UI.OPTIONS.GRAPHICS.PRESET}}", "${{UI.OPTIONS.GRAPHICS.PRESET_TOOLTIP}}", () => GetEnums_Presets(), () => (int)optionsContainer.options.graphicsPreset, delegate(int value)
			{
				optionsContainer.options.graphicsPreset = (GraphicsPreset)value;
				OptionsUpdated();
			}, () => optionsContainer.options.graphicsPreset != GraphicsPreset.Custom);
			AddSlider(parent, list, "${{UI.OPTIONS.GRAPHICS.PRESET}}", "${{UI.OPTIONS.GRAPHICS.PRESET_TOOLTIP}}", () => GetEnums<GraphicsPreset>(), () => (int)optionsContainer.options.graphicsPreset, delegate(int value)
			{
				optionsContainer.options.graphicsPreset = (GraphicsPreset)value;
				OptionsUpdated();
			}, () => optionsContainer.options.graphicsPreset == GraphicsPreset.Custom);
			AddSlider(parent, list, "${{UI.OPTIONS.GRAPHICS.MODEL_QUALITY}}", "${{UI.OPTIONS.GRAPHICS.MODEL_QUALITY_TOOLTIP}}", () => GetEnums<ModelQualitySetting>(), () => (int)optionsContainer.options.graphicsSettings.modelQuality, delegate(int value)
			{
				optionsContainer.options.graphicsSettings.modelQuality = (ModelQualitySetting)value;
				OptionsUpdated();
			});
			AddSlider(parent, list, "${{UI.OPTIONS.GRAPHICS.TEXTURE_QUALITY}}", "${{UI.OPTIONS.GRAPHICS.TEXTURE_QUALITY_TOOLTIP}}", () => GetEnums<TextureQualitySetting>(), () => (int)optionsContainer.options.graphicsSettings.textureQuality, delegate(int value)
			{
				optionsContainer.options.graphicsSettings.textureQuality = (TextureQualitySetting)value;
				OptionsUpdated();
			});
			AddSlider(parent, list, "${{UI.OPTIONS.GRAPHICS.SHADOW_RESOLUTION}}", "${{UI.OPTIONS.GRAPHICS.SHADOW_RESOLUTION_TOOLTIP}}", () => GetEnums<ShadowResolution>(), () => (int)optionsContainer.options.graphicsSettings.shadowResolution, delegate(int value)
			{
				optionsContainer.options.graphicsSettings.shadowResolution = (ShadowResolution)value;
				OptionsUpdated();
			});
			AddSlider(parent, list, "${{UI.OPTIONS.GRAPHICS.SHADOW_QUALITY}}", "${{UI.OPTIONS.GRAPHICS.SHADOW_QUALITY_TOOLTIP}}", () => GetEnums<ShadowQualitySetting>(), () => (int)optionsContainer.options.graphicsSettings.shadowQuality, delegate(int value)
			{
				optionsContainer.options.graphicsSettings.shadowQuality = (ShadowQualitySetting)value;
				OptionsUpdated();
			});
			AddSlider(parent, list, "${{UI.OPTIONS.GRAPHICS.ANTIALISAING}}", "${{UI.OPTIONS.GRAPHICS.ANTIALISAING_TOOLTIP}}", () => GetEnums<AntialiasingSetting>(), () => (int)optionsContainer.options.graphicsSettings.antialiasing, delegate(int value)
			{
				optionsContainer.options.graphicsSettings.antialiasing = (AntialiasingSetting)value;
				OptionsUpdated();
			});
			AddSlider(parent, list, "${{UI.OPTIONS.GRAPHICS.LIGHT_QUALITY}}", "${{UI.OPTIONS.GRAPHICS.LIGHT_QUALITY_TOOLTIP}}", () => GetEnums<LightQualitySetting>(), () => (int)optionsContainer.options.graphicsSettings.lightQuality, delegate(int value)
			{
				optionsContainer.options.graphicsSettings.lightQuality = (LightQualitySetting)value;
				OptionsUpdated();
			});
			AddSlider(parent, list, "${{UI.OPTIONS.GRAPHICS.BLOOD_QUALITY}}", "${{UI.OPTIONS.GRAPHICS.BLOOD_QUALITY_TOOLTIP}}", () => GetEnums<BloodQualitySetting>(), () => (int)optionsContainer.options.graphicsSettings.bloodQuality, delegate(int value)
			{
				optionsContainer.options.graphicsSettings.bloodQuality = (BloodQualitySetting)value;
				OptionsUpdated();
			});
			AddSlider(parent, list, "${{UI.OPTIONS.GRAPHICS.DRAW_DISTANCE}}", "${{UI.OPTIONS.GRAPHICS.DRAW_DISTANCE_TOOLTIP}}", () => GetEnums<DrawDistanceSetting>(), () => (int)optionsContainer.options.graphicsSettings.drawDistance, delegate(int value)
			{
				optionsContainer.options.graphicsSettings.drawDistance = (DrawDistanceSetting)value;
				OptionsUpdated();
			});
			AddToggle(parent, list, "${{UI.OPTIONS.GRAPHICS.PLAY_ZOMBIE_ANIMATION_WHEN_DEAD}}", "${{UI.OPTIONS.GRAPHICS.PLAY_ZOMBIE_ANIMATION_WHEN_DEAD_TOOLTIP}}", () => optionsContainer.options.graphicsSettings.playZombieAnimationOnDeath, delegate(bool value)
			{
				optionsContainer.options.graphicsSettings.playZombieAnimationOnDeath = value;
				OptionsUpdated();
			});
			break;
		}
		case OptionsType.Game:
			AddHeader(parent, list, "${{UI.OPTIONS.GAME.HEADER}}");
			// The FPS counter toggle is only built when the platform settings allow it. If it is
			// not built, it never appears.
			if (PlatformIntegration.Instance.CurrentPlatformSettings.allowFPSCounter)
			{
				AddToggle(parent, list, "${{UI.OPTIONS.GAME.SHOW_FPS}}", "${{UI.OPTIONS.GAME.SHOW_FPS_TOOLTIP}}", () => optionsContainer.options.gameSettings.showFPS, delegate(bool value)
				{
					optionsContainer.options.gameSettings.showFPS = value;
					OptionsUpdated();
				});
			}
			AddSlider(parent, list, "${{UI.OPTIONS.GAME.TARGET_FPS}}", "${{UI.OPTIONS.GAME.TARGET_FPS_TOOLTIP}}", () => GetEnums<GameSettings.FPSTarget>(), () => (int)optionsContainer.options.gameSettings.targetFPS, delegate(int value)
			{
				optionsContainer.options.gameSettings.targetFPS = (GameSettings.FPSTarget)value;
				OptionsUpdated();
			});
			// Visible only while the target FPS choice is Custom, and limited to 30 through 240.
			AddIntSlider(parent, list, "${{UI.OPTIONS.GAME.CUSTOM_FPS_TARGET}}", "${{UI.OPTIONS.GAME.CUSTOM_FPS_TARGET_TOOLTIP}}", "{0}", 30, 240, () => optionsContainer.options.gameSettings.customTargetFPS, delegate(int value)
			{
				optionsContainer.options.gameSettings.customTargetFPS = value;
				OptionsUpdated();
			}, () => optionsContainer.options.gameSettings.targetFPS == GameSettings.FPSTarget.Custom);
			AddSlider(parent, list, "${{UI.OPTIONS.GAME.CURSOR_COLOUR}}", "${{UI.OPTIONS.GAME.CURSOR_COLOUR_TOOLTIP}}", () => GetEnums<GameSettings.ECursorColour>(), () => (int)optionsContainer.options.gameSettings.cursorColour, delegate(int value)
			{
				optionsContainer.options.gameSettings.cursorColour = (GameSettings.ECursorColour)value;
				OptionsUpdated();
			});
			// Ranges from 0.1 to 3, and the "{0:P0}" format shows a fraction as a whole
			// percentage, so 1.5 reads as 150 percent.
			AddFloatSlider(parent, list, "${{UI.OPTIONS.GAME.CURSOR_SIZE}}", "${{UI.OPTIONS.GAME.CURSOR_SIZE_TOOLTIP}}", "{0:P0}", 0.1f, 3f, () => optionsContainer.options.gameSettings.cursorSize, delegate(float value)
			{
				optionsContainer.options.gameSettings.cursorSize = value;
				OptionsUpdated();
			});
			AddToggle(parent, list, "${{UI.OPTIONS.GAME.ALLOW_SLOWMO}}", "${{UI.OPTIONS.GAME.ALLOW_SLOWMO_TOOLTIP}}", () => optionsContainer.options.gameSettings.allowIngameSlowmo, delegate(bool value)
			{
				optionsContainer.options.gameSettings.allowIngameSlowmo = value;
				OptionsUpdated();
			});
			// The whole Aura block is skipped unless AuraAPI allows it. Its colour and intensity
			// sliders only show while the Aura toggle is on.
			if (AuraAPI.IsAllowed())
			{
				AddHeader(parent, list, "${{UI.OPTIONS.GAME.AURA_HEADER}}");
				AddToggle(parent, list, "${{UI.OPTIONS.GAME.AURA_ENABLE}}", "${{UI.OPTIONS.GAME.AURA_ENABLE_TOOLTIP}}", () => optionsContainer.options.gameSettings.auraEnableSupport, delegate(bool value)
				{
					optionsContainer.options.gameSettings.auraEnableSupport = value;
					OptionsUpdated();
				});
				AddFloatSlider(parent, list, "${{UI.OPTIONS.GAME.AURA_ENABLE_RED}}", "${{UI.OPTIONS.GAME.AURA_ENABLE_RED_TOOLTIP}}", "{0:P0}", 0f, 1f, () => optionsContainer.options.gameSettings.auraDefaultR, delegate(float value)
				{
					optionsContainer.options.gameSettings.auraDefaultR = value;
					OptionsUpdated();
				}, () => optionsContainer.options.gameSettings.auraEnableSupport);
				AddFloatSlider(parent, list, "${{UI.OPTIONS.GAME.AURA_ENABLE_GREEN}}", "${{UI.OPTIONS.GAME.AURA_ENABLE_GREEN_TOOLTIP}}", "{0:P0}", 0f, 1f, () => optionsContainer.options.gameSettings.auraDefaultG, delegate(float value)
				{
					optionsContainer.options.gameSettings.auraDefaultG = value;
					OptionsUpdated();
				}, () => optionsContainer.options.gameSettings.auraEnableSupport);
				AddFloatSlider(parent, list, "${{UI.OPTIONS.GAME.AURA_ENABLE_BLUE}}", "${{UI.OPTIONS.GAME.AURA_ENABLE_BLUE_TOOLTIP}}", "{0:P0}", 0f, 1f, () => optionsContainer.options.gameSettings.auraDefaultB, delegate(float value)
				{
					optionsContainer.options.gameSettings.auraDefaultB = value;
					OptionsUpdated();
				}, () => optionsContainer.options.gameSettings.auraEnableSupport);
				AddFloatSlider(parent, list, "${{UI.OPTIONS.GAME.AURA_ENABLE_INTENSITY}}", "${{UI.OPTIONS.GAME.AURA_ENABLE_INTENSITY_TOOLTIP}}", "{0:P0}", 0f, 1f, () => optionsContainer.options.gameSettings.auraMaxAlpha, delegate(float value)
				{
					optionsContainer.options.gameSettings.auraMaxAlpha = value;
					OptionsUpdated();
				}, () => optionsContainer.options.gameSettings.auraEnableSupport);
			}
			AddHeader(parent, list, "${{LEVEL.CARNIVAL.NAME}}");
			AddToggle(parent, list, "${{UI.OPTIONS.GAME.ENABLE_DISCO_LIGHTS}}", "${{UI.OPTIONS.GAME.ENABLE_DISCO_LIGHTS_TOOLTIP}}", () => optionsContainer.options.gameSettings.enableDiscoLights, delegate(bool value)
			{
				optionsContainer.options.gameSettings.enableDiscoLights = value;
				OptionsUpdated();
			});
			break;
		case OptionsType.Sound:
			AddHeader(parent, list, "${{UI.OPTIONS.SOUND.HEADER}}");
			AddFloatSlider(parent, list, "${{UI.OPTIONS.SOUND.MAX_VOLUME}}", "${{UI.OPTIONS.SOUND.MAX_VOLUME_TOOLTIP}}", "{0:P0}", 0f, 1f, () => optionsContainer.options.soundSettings.masterVolume, delegate(float value)
			{
				optionsContainer.options.soundSettings.masterVolume = value;
				OptionsUpdated();
			});
			AddFloatSlider(parent, list, "${{UI.OPTIONS.SOUND.MUSIC_VOLUME}}", "${{UI.OPTIONS.SOUND.MUSIC_VOLUME_TOOLTIP}}", "{0:P0}", 0f, 1f, () => optionsContainer.options.soundSettings.musicVolume, delegate(float value)
			{
				optionsContainer.options.soundSettings.musicVolume = value;
				OptionsUpdated();
			});
			AddFloatSlider(parent, list, "${{UI.OPTIONS.SOUND.EFFECTS_VOLUME}}", "${{UI.OPTIONS.SOUND.EFFECTS_VOLUME_TOOLTIP}}", "{0:P0}", 0f, 1f, () => optionsContainer.options.soundSettings.effectVolume, delegate(float value)
			{
				optionsContainer.options.soundSettings.effectVolume = value;
				OptionsUpdated();
			});
			AddFloatSlider(parent, list, "${{UI.OPTIONS.SOUND.UI_VOLUME}}", "${{UI.OPTIONS.SOUND.UI_VOLUME_TOOLTIP}}", "{0:P0}", 0f, 1f, () => optionsContainer.options.soundSettings.uiVolume, delegate(float value)
			{
				optionsContainer.options.soundSettings.uiVolume = value;
				OptionsUpdated();
			});
			break;
		case OptionsType.Controls:
		{
			AddHeader(parent, list, "${{UI.OPTIONS.CONTROL.KEYBINDINGS_HEADER}}");
			// A row is only made for control types whose primary or secondary binding is
			// changeable. Its label key comes from the upper-cased enum name, so a value named
			// Jump gives "${{UI.OPTIONS.CONTROL.KEY_JUMP}}".
			ControlsSettings.ControlType[] values = EnumHelper<ControlsSettings.ControlType>.GetValues();
			for (int i = 0; i < values.Length; i++)
			{
				ControlsSettings.ControlType controlsType = values[i];
				if (optionsContainer.options.controlsSettings[controlsType].primary.changeable || optionsContainer.options.controlsSettings[controlsType].secondary.changeable)
				{
					AddControl(parent, list, "${{UI.OPTIONS.CONTROL.KEY_" + controlsType.ToString().ToUpper() + "}}", "${{UI.OPTIONS.CONTROL.KEY_" + controlsType.ToString().ToUpper() + "_TOOLTIP}}", controlsType, (ControlsSettings.ControlType controlType) => optionsContainer.options.controlsSettings[controlType], delegate(ControlsSettings.ControlType controlType, ControlsSettings.KeyCombo key)
					{
						optionsContainer.options.controlsSettings[controlType] = key;
						OptionsUpdated();
					});
				}
			}
			break;
		}
		default:
			throw new ArgumentOutOfRangeException();
		}
	}

	/// <summary>
	/// Lists every name of E as an option label key, in enum order.
	/// </summary>
	private string[] GetEnums<E>() where E : struct
	{
		string[] names = EnumHelper<E>.GetNames();
		return GetEnums(names, 0, names.Length);
	}

	/// <summary>
	/// Leaves out the last GraphicsPreset name by passing names.Length - 1 as the end.
	/// </summary>
	private string[] GetEnums_Presets()
	{
		string[] names = EnumHelper<GraphicsPreset>.GetNames();
		return GetEnums(names, 0, names.Length - 1);
	}

	/// <summary>
	/// end is exclusive, so the result holds end - start keys. With names {"Low", "High"}, start 0
	/// and end 2, it gives "${{OPTION.LOW}}" and "${{OPTION.HIGH}}". An end below start gives a
	/// negative array size and throws.
	/// </summary>
	public static string[] GetEnums(string[] names, int start, int end)
	{
		int num = end - start;
		string[] array = new string[num];
		for (int i = 0; i < num; i++)
		{
			string text = names[i + start];
			array[i] = "${{OPTION." + text.ToUpper() + "}}";
		}
		return array;
	}

	private void OnEvent_SelectCategory(ZS_OptionsMenuEvent_SelectCategory selectCategory)
	{
		// The old group is hidden before the new one is shown. When both are the same category,
		// the group ends up shown.
		canvasGroupList[(int)currentOptionType].Key.Disable();
		canvasGroupList[(int)selectCategory.optionsType].Key.Enable();
		ScrollRect componentInChildren = canvasGroupList[(int)selectCategory.optionsType].Key.GetComponentInChildren<ScrollRect>();
		// Resets the scroll to the top-left, since vertical 1 is the top and horizontal 0 is the
		// left edge.
		componentInChildren.verticalNormalizedPosition = 1f;
		componentInChildren.horizontalNormalizedPosition = 0f;
		currentOptionType = selectCategory.optionsType;
		// Refreshes the rows of the newly shown group, because OptionsUpdated only touches the
		// current category.
		OptionsUpdated();
	}

	/// <summary>
	/// Returns distinct "WxH" strings in the order TTScreen lists them, keeping the first of each
	/// size within the aspect range. Sizes that differ only in refresh rate therefore appear once.
	/// </summary>
	private string[] GetResolutions()
	{
		Dictionary<string, Resolution> dictionary = new Dictionary<string, Resolution>();
		Resolution[] resolutions = TTScreen.resolutions;
		List<string> list = new List<string>(resolutions.Length);
		for (int i = 0; i < resolutions.Length; i++)
		{
			Resolution resolution = resolutions[i];
			float aspectRatio = (float)resolution.width / resolution.height;
			if (!(aspectRatio < kMinAspectRatio) && !(aspectRatio > kMaxAspectRatio))
			{
				string text = $"{resolution.width}x{resolution.height}";
				if (!dictionary.ContainsKey(text))
				{
					dictionary[text] = resolution;
					list.Add(text);
				}
			}
		}
		return list.ToArray();
	}

	/// <summary>
	/// Collects the distinct refresh rates offered at exactly this size and sorts them in ascending
	/// order. For example, 144, 60 and 60 become "60hz" and "144hz".
	/// </summary>
	private string[] GetRefreshRates(int resolutionWidth, int resolutionHeight)
	{
		Dictionary<int, Resolution> dictionary = new Dictionary<int, Resolution>();
		Resolution[] resolutions = TTScreen.resolutions;
		List<int> list = new List<int>(resolutions.Length);
		int num = 0;
		for (int i = 0; i < resolutions.Length; i++)
		{
			if (resolutions[i].width == resolutionWidth && resolutions[i].height == resolutionHeight && !dictionary.ContainsKey(resolutions[i].refreshRate))
			{
				dictionary[resolutions[i].refreshRate] = resolutions[i];
				list.Add(resolutions[i].refreshRate);
				num++;
			}
		}
		list.Sort();
		string[] array = new string[num];
		for (int j = 0; j < num; j++)
		{
			array[j] = $"{list[j]}hz";
		}
		return array;
	}

	/// <summary>
	/// Matches the stored size by comparing the parts on either side of 'x' in each listed string.
	/// If nothing matches, it falls back to index 0, the first listed resolution.
	/// </summary>
	private int GetResolutionIndex(int resolutionWidth, int resolutionHeight)
	{
		string text = resolutionWidth.ToString();
		string text2 = resolutionHeight.ToString();
		string[] resolutions = GetResolutions();
		for (int i = 0; i < resolutions.Length; i++)
		{
			string[] array = resolutions[i].Split('x');
			if (array[0] == text && array[1] == text2)
			{
				return i;
			}
		}
		return 0;
	}

	/// <summary>
	/// Rebuilds the list and reads back the chosen entry, so the list must come out in the same
	/// order as when the slider showed it. For example, "1920x1080" gives 1920 and 1080.
	/// </summary>
	private void GetResolution(int index, out int outResolutionWidth, out int outResolutionHeight)
	{
		string[] array = GetResolutions()[index].Split('x');
		outResolutionWidth = int.Parse(array[0]);
		outResolutionHeight = int.Parse(array[1]);
	}

	/// <summary>
	/// First resolves the stored values through TTScreen.GetResolutionFor. It then builds the same
	/// sorted rate list as GetRefreshRates and returns the rate's position, or 0 if the rate is
	/// missing.
	/// </summary>
	private int GetRefreshRateIndex(int resolutionWidth, int resolutionHeight, int refreshRate)
	{
		Resolution resolutionFor = TTScreen.GetResolutionFor(resolutionWidth, resolutionHeight, refreshRate);
		resolutionWidth = resolutionFor.width;
		resolutionHeight = resolutionFor.height;
		refreshRate = resolutionFor.refreshRate;
		Dictionary<int, Resolution> dictionary = new Dictionary<int, Resolution>();
		Resolution[] resolutions = TTScreen.resolutions;
		List<int> list = new List<int>(resolutions.Length);
		int num = 0;
		for (int i = 0; i < resolutions.Length; i++)
		{
			if (resolutions[i].width == resolutionWidth && resolutions[i].height == resolutionHeight && !dictionary.ContainsKey(resolutions[i].refreshRate))
			{
				dictionary[resolutions[i].refreshRate] = resolutions[i];
				list.Add(resolutions[i].refreshRate);
				num++;
			}
		}
		list.Sort();
		for (int j = 0; j < list.Count; j++)
		{
			if (list[j] == refreshRate)
			{
				return j;
			}
		}
		return 0;
	}

	/// <summary>
	/// Removes the two-character "hz" suffix before parsing, so "144hz" gives 144.
	/// </summary>
	private void GetRefreshRate(int value, int resolutionWidth, int resolutionHeight, out int outRefreshRate)
	{
		string text = GetRefreshRates(resolutionWidth, resolutionHeight)[value];
		text = text.Substring(0, text.Length - 2);
		outRefreshRate = int.Parse(text);
	}

	/// <summary>
	/// Like the other Add methods, this clones a template under the group's content, sets it up,
	/// shows it and records it. Recording it is what lets OptionsUpdated and UpdateElement reach
	/// the row later.
	/// </summary>
	private void AddHeader(Transform parent, List<ZS_OptionsEntry> list, string text, Func<bool> isActive = null)
	{
		ZS_OptionsEntryHeader header = UnityEngine.Object.Instantiate(headerPrefab, parent);
		header.Initialise(text, null, isActive);
		header.gameObject.SetActive(value: true);
		list.Add(header);
	}

	private void AddControl(Transform parent, List<ZS_OptionsEntry> list, string text, string tooltip, ControlsSettings.ControlType controlType, Func<ControlsSettings.ControlType, ControlsSettings.KeyCombo> getCurrentState, Action<ControlsSettings.ControlType, ControlsSettings.KeyCombo> setCurrentState, Func<bool> isActive = null)
	{
		ZS_OptionsEntryControl control = UnityEngine.Object.Instantiate(controlPrefab, parent);
		control.Initialise(text, tooltip, controlType, getCurrentState, setCurrentState, isActive);
		control.gameObject.SetActive(value: true);
		list.Add(control);
	}

	private void AddToggle(Transform parent, List<ZS_OptionsEntry> list, string text, string tooltip, Func<bool> getCurrentState, Action<bool> setCurrentState, Func<bool> isActive = null)
	{
		ZS_OptionsEntryToggle toggle = UnityEngine.Object.Instantiate(togglePrefab, parent);
		toggle.Initialise(text, tooltip, getCurrentState, setCurrentState, isActive);
		toggle.gameObject.SetActive(value: true);
		list.Add(toggle);
	}

	private void AddSlider(Transform parent, List<ZS_OptionsEntry> list, string text, string tooltip, Func<string[]> getValues, Func<int> getCurrentState, Action<int> setCurrentState, Func<bool> isActive = null)
	{
		ZS_OptionsEntrySlider slider = UnityEngine.Object.Instantiate(sliderPrefab, parent);
		slider.Initialise(text, tooltip, getValues, getCurrentState, setCurrentState, isActive);
		slider.gameObject.SetActive(value: true);
		list.Add(slider);
	}

	private void AddFloatSlider(Transform parent, List<ZS_OptionsEntry> list, string text, string tooltip, string format, float min, float max, Func<float> getCurrentState, Action<float> setCurrentState, Func<bool> isActive = null)
	{
		ZS_OptionsEntryNumberSlider numberSlider = UnityEngine.Object.Instantiate(sliderNumberPrefab, parent);
		numberSlider.Initialise(text, tooltip, format, new Vector2(min, max), getCurrentState, setCurrentState, ZS_OptionsEntryNumberSlider.NumberType.Float, isActive);
		numberSlider.gameObject.SetActive(value: true);
		list.Add(numberSlider);
	}

	/// <summary>
	/// The number slider works in floats, so the int getter and setter are wrapped. The cast
	/// truncates rather than rounds, so 59.7 would be stored as 59.
	/// </summary>
	private void AddIntSlider(Transform parent, List<ZS_OptionsEntry> list, string text, string tooltip, string format, int min, int max, Func<int> getCurrentState, Action<int> setCurrentState, Func<bool> isActive = null)
	{
		ZS_OptionsEntryNumberSlider numberSlider = UnityEngine.Object.Instantiate(sliderNumberPrefab, parent);
		numberSlider.Initialise(text, tooltip, format, new Vector2(min, max), () => getCurrentState(), delegate(float i)
		{
			setCurrentState((int)i);
		}, ZS_OptionsEntryNumberSlider.NumberType.Integer, isActive);
		numberSlider.gameObject.SetActive(value: true);
		list.Add(numberSlider);
	}

	/// <summary>
	/// Hands the edited options to the manager with both flags false, unlike ApplyOptions, which
	/// passes true. It then re-reads CurrentOptions so the row delegates see whatever object the
	/// manager now holds.
	/// </summary>
	private void OptionsUpdated()
	{
		GlobalOptionsManager.OnOptionsChanged(optionsContainer.options, false, false);
		optionsContainer.options = GlobalOptionsManager.CurrentOptions;
		foreach (ZS_OptionsEntry item in canvasGroupList[(int)currentOptionType].Value)
		{
			// Visibility is re-checked on every change, because a row's isActive delegate may
			// depend on another setting, such as the Custom preset or Aura support.
			bool flag = item.IsActive;
			item.UpdateActivity(flag);
			if (flag)
			{
				item.UpdateSettings();
			}
		}
	}

	/// <summary>
	/// Pushes the options with the first flag true and then writes the settings to storage.
	/// </summary>
	public void ApplyOptions()
	{
		GlobalOptionsManager.OnOptionsChanged(optionsContainer.options, true, false);
		GlobalOptionsManager.SaveSettings();
	}

	/// <summary>
	/// Only the category being viewed is reset to defaults. The fresh options are re-read,
	/// refreshed into the rows, and then applied and saved immediately.
	/// </summary>
	public void ResetToDefault()
	{
		switch (currentOptionType)
		{
		case OptionsType.Graphics:
			GlobalOptionsManager.ApplyGraphicsDefaults();
			break;
		case OptionsType.Game:
			GlobalOptionsManager.ApplyGameDefaults();
			break;
		case OptionsType.Sound:
			GlobalOptionsManager.ApplySoundDefaults();
			break;
		case OptionsType.Controls:
			GlobalOptionsManager.ApplyControlsDefaults();
			break;
		default:
			throw new NotImplementedException(currentOptionType.ToString());
		}
		optionsContainer.options = GlobalOptionsManager.CurrentOptions;
		OptionsUpdated();
		ApplyOptions();
	}

	/// <summary>
	/// Only unpausing applies and saves the options. A pause notification is ignored.
	/// </summary>
	void ZS_IOnPauseGame.OnPauseGame(bool pausing)
	{
		if (!pausing)
		{
			ApplyOptions();
		}
	}
}
