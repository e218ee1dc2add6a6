using UnityEngine;




[CreateAssetMenu(fileName = "skill.asset", menuName = "SkillTree/Base" )]
public class ZS_SkillBase : SharedScriptableObject
{
    [SerializeField][ReadOnly] Vector2Int skillTreePosition;// The position in the skillTree
    public Vector2Int SkillTreePosition { get => skillTreePosition; set => skillTreePosition = value; }


    [SerializeField] Sprite spriteLocked;
    public Sprite SpriteLocked => spriteLocked;
        
    [SerializeField] Sprite spriteUnlocked;
    public Sprite SpriteUnlocked => spriteUnlocked;
    
    [SerializeField] Sprite spriteDown;
    public Sprite SpriteDown => spriteDown;
    

    [SerializeField] ZS_SkillBase[] dependencies; // Skills we depend on
    public ZS_SkillBase[] Dependencies => dependencies;


    [SerializeField] LocalisedString skillName;
    [SerializeField] LocalisedString skillDescription;


    [SerializeField] DatabaseValueInt _skillCost;
    [SerializeField] DatabaseValueInt _maxLevel;
    
    public string SkillNameKey => skillName.Key;

    public string SkillName => skillName;
    public string SkillDescription => skillDescription;
    public int SkillCost => _skillCost;
    public int MaxLevel => _maxLevel; // The maximum level a skill can be

    [SerializeField][ReadOnly] int classId;
    public int ClassId { get => classId; set => classId = value; }

    /// <summary>
    /// A base skill points at itself here; IsBaseSkill relies on that.
    /// </summary>
    [SerializeField][ReadOnly] ZS_SkillBase baseSkill; // Skill(s) that this one extends
    public ZS_SkillBase BaseSkill { get => baseSkill;
        set => baseSkill = value;
    }
    
    [SerializeField][ReadOnly] bool isDefault;
    public bool IsDefault { get => isDefault; set => isDefault = value; }


    // If we need to display a value that varies by level so the player can decide whether to put more points in
    [SerializeField] protected string formatString;
    /// <summary>
    /// An empty format string means no per-level value is shown; a null string would count as
    /// having one.
    /// </summary>
    public bool HasFormatableArgument1 => formatString != "";
    /// <summary>
    /// Subclasses override this; the base returns a placeholder string.
    /// </summary>
    public virtual string GetFormatableArgument1( int level )
    {
        return "OVERRIDE";
    } // Returns the info string for level given

    // If we need to display a value that varies by level so the player can decide whether to put more points in
    [SerializeField] protected string formatString2;
    public bool HasFormatableArgument2 => formatString2 != "";
    public virtual string GetFormatableArgument2( int level )
    {
        return "OVERRIDE";
    } // Returns the info string for level given

    public bool IsBaseSkill => baseSkill == this;




    bool idSet;
    int id;
    /// <summary>
    /// The id is looked up from the skill manager on first read and cached for the life of this
    /// asset instance.
    /// </summary>
    public int Id
    {
        get
        {
            if( idSet ) return id;

            idSet = true;
            id = ZS_SkillManager.GetID( this );
            return id;
        }
    }




    protected override void OnValidate()
    {
        base.OnValidate();
    }




    /// <summary>
    /// All listed dependencies must be unlocked; an empty list counts as met.
    /// </summary>
    public bool AreDependenciesMet( ZS_SkillContainer container )
    {
        bool met = true;

        foreach( var d in dependencies )
        {
            if( container.IsUnlocked( d ) == false )
            {
                met = false;
                break;
            }
        }

        return met;
    }

    public bool IsDependency( ZS_SkillBase skill )
    {
        foreach( var d in dependencies )
        {
            if( d == skill ) return true;
        }

        return false;
    }

    /// <summary>
    /// Counts dependencies recursively, so a skill shared by two branches is counted twice; a cycle
    /// would never end.
    /// </summary>
    public int DependencyCount()
    {
        int count = dependencies.Length;

        foreach( var d in dependencies )
        {
            count += d.DependencyCount();
        }

        return count;
    }

    public bool IsUnlocked( ZS_SkillContainer container )
    {
        return container.IsUnlocked( this );
    }

    /// <summary>
    /// Dependencies are checked first, so the container is asked only once the prerequisites are
    /// unlocked.
    /// </summary>
    public bool CanBeUpgraded( ZS_SkillContainer container )
    {
        if( AreDependenciesMet( container ) == false ) return false;

        return container.CanBeUpgraded( this );
    }


    public bool IsMaxLevel( ZS_SkillContainer container )
    {
        return container.IsMaxLevel( this );
    }


    /// <summary>
    /// Keeps at most one dependency: null clears the list, otherwise the parent becomes the only
    /// entry.
    /// </summary>
    public void SetDependencies( ZS_SkillBase skillParent ) // set max of 1 dependency
    {
        if( skillParent == null )
        {
            if( dependencies.Length == 0 )
            {
                return; // only this action requires no update
            }
            else if( dependencies.Length != 0  )
            {
                dependencies = new ZS_SkillBase[0];
            }
        }

        else
        {
            // only this action requires no update
            if( dependencies.Length == 1 &&
                dependencies[ 0 ] == skillParent )
            {
                return;
            }

            // The array is reused when it already has one slot and only its entry is replaced.
            if( dependencies.Length != 1 )
            {
                dependencies = new ZS_SkillBase[1];
            }

            dependencies[ 0 ] = skillParent;
        }
    }

}
