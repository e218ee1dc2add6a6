/*
 * Shows the boss health panel. It listens for boss spawns, splits and deaths through the global
 * callback system, groups bars under one title per zombie name, and hides the panel once no group
 * remains. A spawn always creates a single bar. A split goes to whichever existing bar already
 * tracks the parent, and a new split bar is created only when none does. Bars report their own end
 * through ZS_IOnBossDied, upon which the manager removes and destroys them.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ZS_BossHealthManager : ZS_MonoBehaviour, ZS_IOnBossSpawned, ZS_IOnBossSplitSpawned, ZS_IOnBossDied
{
    [SerializeField] private CanvasGroupTransition transition;

    [SerializeField] private ZS_BossHealthElementSingle prefabSingle;
    [SerializeField] private ZS_BossHealthElementSplit prefabSplit;
    [SerializeField] private Text bossTitle;

    /// <summary>
    /// One title text per zombie name, with the bars listed under it.
    /// </summary>
    private class BossHealthElement
    {
        public Text text;
        public List<ZS_BossHealthElement> elements;
    }

    private Dictionary<string, BossHealthElement> elements = new Dictionary<string, BossHealthElement>();
    /// <summary>
    /// Shared scratch list for keys that are removed after iterating the dictionary, since entries
    /// cannot be removed while it is being enumerated.
    /// </summary>
    private static readonly List<string> sCacheList = new List<string>();

    /// <summary>
    /// Templates are deactivated so they stay hidden and their clones start inactive until set up.
    /// </summary>
    protected void Awake()
    {
        prefabSingle.gameObject.SetActive(false);
        prefabSplit.gameObject.SetActive(false);
        bossTitle.gameObject.SetActive(false);
    }

    protected override void OnValidate()
    {
        base.OnValidate();
    }

    /// <summary>
    /// The panel starts hidden on each enable, and the first spawn shows it.
    /// </summary>
    protected void OnEnable()
    {
        GlobalCallbackSystem.RegisterCallback<ZS_IOnBossSpawned>(this);
        GlobalCallbackSystem.RegisterCallback<ZS_IOnBossSplitSpawned>(this);
        GlobalCallbackSystem.RegisterCallback<ZS_IOnBossDied>(this);

        transition.EnableInstantly( false );
    }

    protected void OnDisable()
    {
        GlobalCallbackSystem.UnregisterCallback<ZS_IOnBossSpawned>(this);
        GlobalCallbackSystem.UnregisterCallback<ZS_IOnBossSplitSpawned>(this);
        GlobalCallbackSystem.UnregisterCallback<ZS_IOnBossDied>(this);
    }

    /// <summary>
    /// Returns the group for a zombie name, creating a visible title clone on first use, so one
    /// title is shared by all bars of that name.
    /// </summary>
    private BossHealthElement GetElements( string zombieName )
    {
        BossHealthElement elements;
        if ( !this.elements.TryGetValue( zombieName, out elements ) )
        {
            elements = new BossHealthElement();
            elements.elements = new List<ZS_BossHealthElement>();
            elements.text = Instantiate(bossTitle, bossTitle.transform.parent );
            elements.text.text = zombieName;
            elements.text.gameObject.SetActive(true);
            this.elements[zombieName] = elements;
        }

        return elements;
    }

    void ZS_IOnBossSpawned.OnBossSpawned( ZS_ZombieController boss )
    {
        BossHealthElement bossHealthElement = GetElements( boss.ZombieName );

        ZS_BossHealthElement element = Instantiate( prefabSingle, prefabSingle.transform.parent );
        // Placing each new bar right after its title puts newer bars above older ones of the same
        // name.
        element.transform.SetSiblingIndex( bossHealthElement.text.transform.GetSiblingIndex() + 1 );
        // AssignBoss runs while the clone is still inactive, so the bar's Update cannot see an
        // unset boss.
        element.AssignBoss(null, boss);
        element.gameObject.SetActive( true );
        bossHealthElement.elements.Add( element );

        Enable(true);
    }

    void ZS_IOnBossSplitSpawned.OnBossSplitSpawned( ZS_ZombieController parent, ZS_ZombieController boss )
    {
        BossHealthElement bossHealthElement = GetElements(boss.ZombieName);

        // Without a parent, or when no bar in this name's group tracks the parent, a new split bar
        // is created. The lookup only covers bars under the new zombie's name.
        if ( parent != null )
        {
            foreach ( ZS_BossHealthElement element in bossHealthElement.elements)
            {
                if ( element.IsZombiePart( parent ) )
                {
                    element.AssignBoss(parent, boss);
                    return;
                }
            }
        }

        {
            ZS_BossHealthElement element = Instantiate(prefabSplit, prefabSplit.transform.parent);
            element.transform.SetSiblingIndex( bossHealthElement.text.transform.GetSiblingIndex() + 1 );
            element.AssignBoss(parent, boss);
            element.gameObject.SetActive( true );
            bossHealthElement.elements.Add( element );
        }

        Enable(true);
    }

    private void Enable( bool shouldEnable )
    {
        transition.Enable( shouldEnable );
    }

    /// <summary>
    /// Removes the bar from the first group that lists it and drops that group and its title once
    /// empty. It also prunes null groups, then destroys the bar and hides the panel if no group is
    /// left.
    /// </summary>
    void ZS_IOnBossDied.OnBossDied( ZS_BossHealthElement element )
    {
        if ( element == null ) 
        {
            DebugWrapper.LogException("Given element is null", this, DebugWrapper.ErrorSeverity.MEDIUM );
            return;
        }

        if ( elements == null )
        {
            DebugWrapper.LogException("Given elements are null", this, DebugWrapper.ErrorSeverity.MEDIUM );
            return;
        }

        try
        {         

            sCacheList.Clear();
            foreach ( KeyValuePair<string, BossHealthElement> pair in elements )
            {
                if ( pair.Value == null )
                {
                    DebugWrapper.LogException("A given boss health object has been deleted " + pair.Key, this, DebugWrapper.ErrorSeverity.MEDIUM);
                    sCacheList.Add( pair.Key);
                }
                else if ( pair.Value.elements.Contains( element ) )
                {
                    pair.Value.elements.Remove(element);
                    if ( pair.Value.elements.Count == 0 )
                    {
                        Destroy(pair.Value.text.gameObject);
                        elements.Remove(pair.Key);
                    }
                    // Leaving the loop right after elements.Remove keeps the enumerator from
                    // advancing over a modified dictionary.
                    break;
                }
            }
            foreach ( string key in sCacheList )
            {
                elements.Remove( key );
            }
            sCacheList.Clear();
            
        }
        catch (System.Exception e)
        {
            DebugWrapper.LogException(e);
        }

        // Runs even if the bookkeeping above threw, since that exception is caught and logged.
        Destroy(element.gameObject);

        if ( elements.Count == 0 )
        {
            Enable(false);
        }
    }
}
