/*
 * Boss health bars for the UI. An abstract base animates a bar widening on enable, and two
 * concrete bars either follow one zombie with a single slider or follow a zombie that splits,
 * giving each part its own slider. The manager clones a bar, calls AssignBoss and only then
 * activates it, so Update never runs before a zombie is set. Both bars listen to the zombies'
 * health-changed and died callbacks. Both report the end of the fight by broadcasting
 * ZS_IOnBossDied with themselves, which the manager answers by destroying the bar.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public abstract class ZS_BossHealthElement : ZS_MonoBehaviour
{
	/// <summary>
	/// Length in seconds of the widening animation, played each time the bar is enabled.
	/// </summary>
	[SerializeField] private float timeToExpand = 1f;
    /// <summary>
    /// Gives the x scale over normalized time 0 to 1 during the widening animation.
    /// </summary>
    [SerializeField] private AnimationCurve sizeCurve;

    private float startTime;
    private bool finished;

    public abstract void AssignBoss( ZS_ZombieController parent, ZS_ZombieController boss );
    public abstract bool IsZombiePart( ZS_ZombieController zombie );

    /// <summary>
    /// Restarts the widening animation on every enable, not only the first one.
    /// </summary>
    protected void OnEnable()
    {
        startTime = Time.time;
        finished = false;
    }

    protected virtual void Update()
    {
        // Once finished is set, the scale is no longer touched until the next OnEnable.
        if (!finished)
        {
	        float time = Time.time - startTime;
	        Vector3 localScale = transform.localScale;
            // Example: with timeToExpand 1 and 0.4 seconds since enabling, x becomes
            // sizeCurve.Evaluate(0.4). After 1 second the whole scale snaps to one, so y and z are
            // only reset at the end while x follows the curve.
            if ( time > timeToExpand )
            {
                finished = true;
                localScale = Vector3.one;
            }
            else
            {
                localScale.x = sizeCurve.Evaluate(time / timeToExpand);
            }

            transform.localScale = localScale;
        }
    }
}

/// <summary>
/// Follows one zombie with one slider, filled from that zombie's health fraction.
/// </summary>
public class ZS_BossHealthElementSingle : ZS_BossHealthElement, ZS_IOnChangeHealth, ZS_IOnCharacterDied
{
    [SerializeField] private ZS_BossHealthManager manager;
    [SerializeField] private Slider healthSlider;

    private ZS_ZombieController boss = null;

    protected override void OnValidate()
    {
        base.OnValidate();
    }

    /// <summary>
    /// Also polls every frame, so the bar still reports itself dead when its zombie is destroyed,
    /// loses its health or dies without the death callback.
    /// </summary>
    protected override void Update()
    {
        base.Update();

        if ( boss == null
            || boss.Health == null
            || boss.Health.IsDead )
        {
            Dead();
        }
    }

    /// <summary>
    /// parent is ignored here, and a later call re-points the bar, which then tracks only the last
    /// zombie given.
    /// </summary>
    public override void AssignBoss( ZS_ZombieController parent, ZS_ZombieController boss )
    {
        this.boss = boss;
        boss.Health.OnHealthChanged.Register(this);
        boss.CharacterController.callback_OnCharacterDied.Register(this);
    }

    public override bool IsZombiePart( ZS_ZombieController zombie )
    {
        return boss == zombie;
    }

    /// <summary>
    /// Called for every health change of the tracked zombie; only the resulting fraction is used.
    /// </summary>
    void ZS_IOnChangeHealth.OnChangeHealth( ZS_ConnectedPlayerObject player
        , ZS_Health targetHealth
        , bool isDead
        , ZS_Vector3 direction
        , float damage
        , float healthFrom
        , float healthTo
        , EDamageType damageType
        , GameObject ownerObject
        , OnHealthChangeInfo info )
    {
        UpdateHealth(targetHealth.HealthPerc);
    }

    void ZS_IOnCharacterDied.OnCharacterDied( ZS_CharacterControl character, ZS_Vector3 direction, EDamageType damageType, DeathCircumstance death )
    {
        Dead();
    }

    /// <summary>
    /// Unregisters both listeners before announcing the death, so the zombie no longer calls into a
    /// bar the manager is about to destroy. Both Update and the died callback can reach it.
    /// </summary>
    private void Dead()
    {
        if ( boss != null )
        {
            if ( boss.Health != null )
            {
                boss.Health.OnHealthChanged.Unregister( this );
            }
            boss.CharacterController.callback_OnCharacterDied.Unregister(this);
        }

        // Broadcasts only when the callback system reports that there is something to call.
        if ( GlobalCallbackSystem.CallbackSystemHelperBase<ZS_IOnBossDied>.ShouldCall() )
        {
            ZS_IOnBossDiedHelper.Call( this );
        }
    }

    private void UpdateHealth(float perc)
    {
        healthSlider.value = perc;
    }
}

/// <summary>
/// Follows a boss that splits. Every part gets its own slider, and a part spawned from a known part
/// takes a share of that parent's bar width.
/// </summary>
public class ZS_BossHealthElementSplit : ZS_BossHealthElement
{
    [SerializeField] private ZS_BossHealthManager manager;
    [SerializeField] private Slider healthBarPrefab;

    /// <summary>
    /// Per-part record that owns a slider, listens to that part's health and death, and keeps the
    /// parts split from it.
    /// </summary>
    private class HealthBarContainer : ZS_IOnChangeHealth, ZS_IOnCharacterDied
    {
        private ZS_BossHealthElementSplit owner;

        /// <summary>
        /// Fraction of the full bar width this part's slider covers; its children divide it
        /// equally.
        /// </summary>
        public float widthPercentage = 1f;
        public Slider slider;
        public ZS_ZombieController parent;
        public ZS_ZombieController zombie;
        public List<HealthBarContainer> children = new List<HealthBarContainer>();

        public HealthBarContainer(ZS_BossHealthElementSplit owner, ZS_ZombieController parent, ZS_ZombieController zombie)
        {
            this.owner = owner;
            this.parent = parent;
            this.zombie = zombie;

            zombie.Health.OnHealthChanged.Register(this);
            zombie.CharacterController.callback_OnCharacterDied.Register(this);
        }

        /// <summary>
        /// Lays the children out side by side across this part's width, starting at this slider's
        /// left anchor. Example: widthPercentage 1, anchorMin.x 0 and two children give anchors 0
        /// to 0.5 and 0.5 to 1, and each child gets widthPercentage 0.5, so splitting one of them
        /// again divides only its 0.5. Only the x anchors change; y anchors are kept.
        /// </summary>
        public void FixChildren()
        {
            if ( children == null )
            {
                DebugWrapper.LogException("children == null", DebugWrapper.ErrorSeverity.HIGH);
                return;
            }

            if ( slider == null )
            {
                DebugWrapper.LogException("slider == null", DebugWrapper.ErrorSeverity.HIGH);
                return;
            }

            int childrenCount = children.Count;
            RectTransform sliderRectTransform = slider.transform as RectTransform;

            if ( sliderRectTransform == null )
            {
                DebugWrapper.LogException("sliderRectTransform == null", DebugWrapper.ErrorSeverity.HIGH);
                return;
            }

            // childrenCount is at least one here because the only caller adds a child just before
            // calling.
            float widthPerChild = widthPercentage / childrenCount;
            float sliderRectTransformStart = sliderRectTransform.anchorMin.x;
            
            for ( int i=0; i < childrenCount; ++i )
            {
                HealthBarContainer child = children[i];
                Slider childSlider = child.slider;

                if (childSlider == null)
                {
                    DebugWrapper.LogException("childSlider == null", DebugWrapper.ErrorSeverity.HIGH);
                    continue;
                }

                RectTransform childRectTransform = childSlider.transform as RectTransform;

                if (childRectTransform == null)
                {
                    DebugWrapper.LogException("childRectTransform == null", DebugWrapper.ErrorSeverity.HIGH);
                    continue;
                }

                childRectTransform.anchorMin = new Vector2(sliderRectTransformStart + widthPerChild * i, childRectTransform.anchorMin.y);
                childRectTransform.anchorMax = new Vector2(sliderRectTransformStart + widthPerChild * (i + 1), childRectTransform.anchorMax.y);
                child.widthPercentage = widthPerChild;
            }
        }

        /// <summary>
        /// A dead or destroyed part only counts as dead when its parent is also dead or missing.
        /// </summary>
        public void Update()
        {
            if ( zombie == null
                || zombie.Health.IsDead )
            {
                // Check if we have a parent that isn't dead, then we can ignore the health bar
                if ( parent == null
                    || parent.Health.IsDead )
                {
                    Dead();
                }
            }
        }

        void ZS_IOnChangeHealth.OnChangeHealth( 
            ZS_ConnectedPlayerObject player
            , ZS_Health targetHealth
            , bool isDead
            , ZS_Vector3 direction
            , float damage
            , float healthFrom
            , float healthTo
            , EDamageType damageType
            , GameObject ownerObject
            , OnHealthChangeInfo info )
        {
            slider.value = targetHealth.HealthPerc;
        }

        void ZS_IOnCharacterDied.OnCharacterDied( ZS_CharacterControl character, ZS_Vector3 direction, EDamageType damageType, DeathCircumstance death )
        {
            Dead();
        }

        private void Dead()
        {
            owner.Died( this );
        }
    }

    /// <summary>
    /// Flat list of every part, nested or not, so IsZombiePart and the per-frame checks see all of
    /// them.
    /// </summary>
    private List<HealthBarContainer> elements = new List<HealthBarContainer>();

    /// <summary>
    /// Hides the template slider so it is never shown itself and its clones start inactive.
    /// </summary>
    protected void Awake()
    {
        healthBarPrefab.gameObject.SetActive(false);
    }

    protected override void OnValidate()
    {
        base.OnValidate();
    }

    protected override void Update()
    {
        base.Update();

        foreach ( HealthBarContainer container in elements )
        {
            container.Update();
        }

        int count = elements.Count;
        if ( count > 0 )
        {
            // Walks backwards so removing an entry does not shift entries still to be visited.
            for ( int i=count - 1; i >= 0; --i )
            {
                HealthBarContainer container = elements[i];
                // A part whose object is destroyed or inactive loses its slider, and a part that
                // still exists also loses its health and death callbacks.
                if ( container.zombie == null || !container.zombie.gameObject.activeSelf )
                {
                    if ( container.zombie != null )
                    {
                        container.zombie.Health.OnHealthChanged.Unregister(container);
                        container.zombie.CharacterController.callback_OnCharacterDied.Unregister(container);
                    }
                    elements.Remove(container);
                    Destroy( container.slider.gameObject );
                }
            }
        }

        // Once no parts remain, the bar announces that the boss has died.
        if (elements.Count == 0)
        {
            if ( GlobalCallbackSystem.CallbackSystemHelperBase<ZS_IOnBossDied>.ShouldCall() )
            {
                ZS_IOnBossDiedHelper.Call(this);
            }
        }
    }

    /// <summary>
    /// Registers the new part and gives it its own slider, cloned next to the template. If its
    /// parent is a known part, the new part is nested under the first matching one, whose children
    /// are then laid out again. The new part is always added to the flat list too.
    /// </summary>
    public override void AssignBoss(ZS_ZombieController parent, ZS_ZombieController boss)
    {
        HealthBarContainer container = new HealthBarContainer(this, parent, boss);
        container.slider = Instantiate(healthBarPrefab, healthBarPrefab.transform.parent);

        if ( parent != null )
        {
            foreach (var element in elements)
            {
                if ( element.zombie == parent )
                {
                    // Found the old zombie
                    element.children.Add(container);
                    element.FixChildren();
                    break;
                }
            }
        }

        // Clones of the deactivated template start inactive, so the slider is shown here.
        container.slider.gameObject.SetActive(true);
        elements.Add(container);
    }

    /// <summary>
    /// Matches any part in the flat list, including split-off parts, which lets the manager route
    /// further splits of any part to this bar.
    /// </summary>
    public override bool IsZombiePart(ZS_ZombieController zombie)
    {
        foreach ( var element in elements )
        {
            if ( element.zombie == zombie )
                return true;
        }
        return false;
    }

    private void Died( HealthBarContainer container )
    {
    }
}
