/*
 * Creates one persistent object after the first scene loads and drives a lighting device through
 * auraService. Gameplay code calls the static Effect_ methods, which store at most one effect per
 * EEffect slot in sCurrentEffects, and only while the device is in SDK mode. Each Update drops
 * expired effects, then shows the first occupied slot in sEffectPriority order, or defaultColor
 * when every slot is empty. Game option changes set the enabled flag, the default color and the
 * intensity, and enter or leave SDK mode. Leaving SDK mode clears every slot, so effects never
 * carry over into a later session.
 */
using UnityEngine;

public class AuraAPI : PersistentSingleton< AuraAPI >, ZS_IOnGameOptionsChanged
{
    private static bool sIsAllowed = true;
    /// <summary>
    /// Runs once after the first scene has loaded; adding the AuraAPI component triggers its
    /// OnEnable, which creates the service, and DontDestroyOnLoad keeps the object across later
    /// scene loads.
    /// </summary>
    [RuntimeInitializeOnLoadMethod( RuntimeInitializeLoadType.AfterSceneLoad )]
    internal static void Initialise()
    {
        Debug.Log( "Initialise static AuraAPI" );
        GameObject gameObject = new GameObject( "AUraAPI", typeof( AuraAPI ) );
        DontDestroyOnLoad( gameObject );
    }

    public static bool IsAllowed()
    {
        return sIsAllowed;
    }
    private enum EEffect
    {
        TakeDamage,
        RecoverHealth,
        WitchRadius,
        InSpitterAcid,
        BerserkActive,
        InvulnerableActive,
    }

    /// <summary>
    /// Lookup order for Update: the first entry with an active effect wins, so InvulnerableActive
    /// outranks everything and TakeDamage is shown only when no other slot is occupied.
    /// </summary>
    private static StackArray_6<EEffect> sEffectPriority = new StackArray_6<EEffect>(EEffect.InvulnerableActive, EEffect.BerserkActive, EEffect.InSpitterAcid, EEffect.WitchRadius, EEffect.RecoverHealth, EEffect.TakeDamage);
    /// <summary>
    /// Indexed by casting an EEffect to int, so there is one slot per enum value; a null slot means
    /// that effect is inactive.
    /// </summary>
    private static StackArray_6<IEffect> sCurrentEffects;
    private interface IEffect
    {
        bool IsExpired(float time);
        Color Evaluate(float time, Color defaultColor);
    }

    /// <summary>
    /// Fixed-length flash that expires by itself after kLifeTime seconds.
    /// </summary>
    private class EffectTakeDamageZombies : IEffect
    {
        private Color color;
        const float kLifeTime = 0.5f;
        private float startTime;
        private float endTime;
        public EffectTakeDamageZombies(float startTime, Color color)
        {
            this.color = color;
            this.startTime = startTime;
            this.endTime = startTime + kLifeTime;
        }

        bool IEffect.IsExpired(float time)
        {
            return time >= endTime;
        }

        Color IEffect.Evaluate(float time, Color defaultColor)
        {
            // The progress is doubled and folded back above 1, so t climbs from 0 to 1 and back to
            // 0 over the lifetime; a doubled value of 1.5 becomes 0.5.
            float t = UnityUtilities.CalculatePercentage(time, startTime, endTime, false) * 2.0f;
            if (t > 1.0f)
            {
                t = 1.0f - (t - 1.0f);
            }
            return Color.Lerp(defaultColor, color, t);
        }
    }

    /// <summary>
    /// Pulsing effect with no lifetime; it stays until Effect_StartStop sets finished, which Update
    /// sees through IsExpired.
    /// </summary>
    private class EffectStartEnd : IEffect
    {
        private Color color;
        private float startTime;
        private float pulseRate;
        public bool finished;
        public EffectStartEnd(Color color, float startTime, float pulseRate = 0.5f)
        {
            this.color = color;
            this.startTime = startTime;
            this.pulseRate = pulseRate;
        }

        bool IEffect.IsExpired(float time)
        {
            return finished;
        }

        Color IEffect.Evaluate(float time, Color defaultColor)
        {
            // The modulo gives the time within the current pulse, so every pulseRate seconds the
            // blend repeats the same rise and fall shape as the damage flash.
            float calc = ((time - startTime) % pulseRate);
            float t = UnityUtilities.CalculatePercentage(calc, 0.0f, pulseRate, false) * 2.0f;
            if (t > 1.0f)
            {
                t = 1.0f - (t - 1.0f);
            }
            return Color.Lerp(defaultColor, color, t);
        }
    }

    public static void Effect_TakeDamageZombie()
    {
        if (!isInSDKMode)
        {
            return;
        }
        // A flash still in its slot is not restarted; a new one can start only after Update has
        // cleared the expired one.
        if (sCurrentEffects[(int) EEffect.TakeDamage] != null)
        {
            return;
        }
        sCurrentEffects[(int)EEffect.TakeDamage] = new EffectTakeDamageZombies(Time.time, new Color(1.0f, 0.0f, 0.0f));
    }

    private static void Effect_StartStop(EEffect effect, Color color, bool start)
    {
        if (!isInSDKMode)
        {
            return;
        }

        if (start)
        {
            // Starting replaces any effect already in the slot, which restarts its pulse phase
            // from the current time.
            sCurrentEffects[(int)effect] = new EffectStartEnd(color, Time.time, 0.5f);
        }
        else
        {
            // Stopping only marks the effect finished; Update removes it on its next run.
            if (sCurrentEffects[(int) effect] != null)
            {
                (sCurrentEffects[(int) effect] as EffectStartEnd).finished = true;
            }
        }
    }
    
    public static void Effect_HealthRecover(bool start)
    {
        Effect_StartStop(EEffect.RecoverHealth, Color.green, start);
    }

    public static void Effect_Witch(bool start)
    {
        Effect_StartStop(EEffect.WitchRadius, new Color(1.0f, 0.0f, 1.0f), start);
    }

    public static void Effect_Acid(bool start)
    {
        Effect_StartStop(EEffect.InSpitterAcid, Color.yellow, start);
    }

    public static void Effect_Berserk(bool start)
    {
        Effect_StartStop(EEffect.BerserkActive, Color.red, start);
    }

    public static void Effect_Invulnerability(bool start)
    {
        Effect_StartStop(EEffect.InvulnerableActive, Color.yellow, start);
    }

    protected void OnEnable()
    {
        // The command-line switch turns the feature off before any service is created, so no
        // options callback is ever registered.
        if (GlobalCommandLine.IsArgumentPresent("--disableaura"))
        {
            sIsAllowed = false;
            return;
        }
        try
        {
            auraService = new AsusAuraWrapper.AsusAuraService();
        }
        catch (System.Runtime.InteropServices.COMException)
        {
            auraService = null;
            sIsAllowed = false;
        }
        catch (System.Exception e)
        {
            DebugWrapper.LogException(e);
            sIsAllowed = false;
        }
        if (sIsAllowed)
        {
            // Options callbacks are registered only when the service was created, and they are
            // what later puts the device into SDK mode.
            GlobalCallbackSystem.CallbackSystemHelperBase<ZS_IOnGameOptionsChanged>.Register(this);
        }
    }

    protected void OnDisable()
    {
        GlobalCallbackSystem.CallbackSystemHelperBase<ZS_IOnGameOptionsChanged>.Unregister(this);
        DestroyService();
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        DestroyService();
    }

    protected void OnApplicationQuit()
    {
        DestroyService();
    }

    protected void Update()
    {
        // Nothing is drawn until options have enabled the feature and SDK mode has been entered.
        if (!isInSDKMode || !sIsAllowed)
        {
            return;
        }
        float time = UnityEngine.Time.time;
        // Expired effects are removed first so the priority pass below only considers live ones.
        for (int i = 0; i < sCurrentEffects.Length; i++)
        {
            if (sCurrentEffects[i] != null && sCurrentEffects[i].IsExpired(time))
            {
                sCurrentEffects[i] = null;
            }
        }

        bool anyActive = false;
        for (int i = 0; i < sEffectPriority.Length; i++)
        {
            IEffect effect = sCurrentEffects[(int) sEffectPriority[i]];
            if (effect != null)
            {
                anyActive = true;
                // Only the highest-priority live effect is shown; the break stops lower ones from
                // overwriting it within the same frame.
                SetLights(effect.Evaluate(time, defaultColor));
                break;
            }
        }

        if (!anyActive)
        {
            SetLights(defaultColor);
        }
    }

    private AsusAuraWrapper.AsusAuraService auraService;
    private static bool isInSDKMode = false;
    private bool isEnabled = false;
    private bool currentColorAssigned = false;
    private float lightIntensity;
    private Color currentColor = new Color();
    /// <summary>
    /// Base color that effects blend away from and that the lights fall back to when no effect is
    /// active; it comes from the game options.
    /// </summary>
    private Color defaultColor;
    /// <summary>
    /// Last color actually sent to the device, used to skip repeat calls with an unchanged color.
    /// </summary>
    private Color lastAppliedColor;

    private void DestroyService()
    {
        if (auraService != null)
        {
            // SDK mode is left before the reference is dropped; the null check lets OnDisable,
            // OnDestroy and OnApplicationQuit each call this in turn.
            EndService();
            auraService = null;
        }
    }

    void ZS_IOnGameOptionsChanged.OnGameOptionsChanged(GameSettings before, GameSettings after)
    {
        // Captured before currentColorAssigned is set, so the first options call shows
        // defaultColor and later calls re-apply the last requested color under the new settings.
        bool refreshLights = currentColorAssigned;

        isEnabled = after.auraEnableSupport;
        defaultColor = new Color(after.auraDefaultR, after.auraDefaultG, after.auraDefaultB, 1.0f);
        lightIntensity = after.auraMaxAlpha;
        currentColorAssigned = true;

        if (isEnabled)
        {
            StartService();
        }
        else
        {
            EndService();
        }

        if (isEnabled)
        {
            if (refreshLights)
            {
                SetLights(currentColor);
            }
            else
            {
                SetLights(defaultColor);
            }
        }
    }

    void StartService()
    {
        if (isInSDKMode)
        {
            return;
        }
        auraService.EnterSDKMode();
        isInSDKMode = true;
    }


    void EndService()
    {
        if (!isInSDKMode)
        {
            return;
        }
        // Effects are cleared because the slots are static and would otherwise resume the next
        // time SDK mode is entered.
        for (int i = 0; i < sCurrentEffects.Length; i++)
        {
            sCurrentEffects[i] = null;
        }
        // Resetting the last applied color makes the next SetLights send its color even if it
        // matches what was sent before.
        lastAppliedColor = new Color();
        auraService.ExitSDKMode();
        isInSDKMode = false;
    }

    private void SetLights(Color c)
    {
        if (auraService == null)
        {
            return;
        }
        // The unblended request is remembered even when disabled, so that OnGameOptionsChanged can
        // re-apply it.
        currentColor = c;
        if (isEnabled)
        {
            // lightIntensity sets how far the color moves from defaultColor toward the request;
            // with a black default, a red request and intensity 0.5 the result is (0.5, 0, 0).
            c = Color.Lerp(defaultColor, c, lightIntensity);
            if (lastAppliedColor != c)
            {
                lastAppliedColor = c;
                // The Color32 cast turns each channel from the 0 to 1 range into a byte, alpha
                // included.
                var color32 = (Color32) c;
                auraService.SetAllLightsToColor(color32.r, color32.g, color32.b, color32.a);
            }
        }
    }
}
