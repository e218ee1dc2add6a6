/*
 * A shared asset holding the skill tree's classes and the static lookups used at runtime; each
 * class places its skills on a grid 3 wide and 6 tall. The "Update" context menu runs UpdateList
 * on each class. That loads the class's skill assets from Resources under "Skills/<className>",
 * rewrites each asset's grid position, default flag and dependencies from the serialized grid,
 * checks the result and sums max levels. The static methods lazily load one manager from
 * "Skills/SkillManager". A skill's ClassId is its class's index in classes, and its id is its
 * index in that class's skills array. One static player container is created on demand with each
 * class's default base skill unlocked.
 */
using System;
using UnityEngine;
using UnityEngine.Serialization;
using GameplayIngredients;

[CreateAssetMenu(fileName = "SkillManager.asset", menuName = "SkillTree/Manager")]
public class ZS_SkillManager : SharedScriptableObject
{
    public const int BitCount = 8;

    [Serializable]
    public class SkillClass
    {
        public string className;
        public LocalisedString classLocalisedName;
        /// <summary>
        /// Written only by UpdateList, as one more than ZS_SkillContainer.CalculateMaxLevels for
        /// this class's skills; shown read-only in the inspector.
        /// </summary>
        [SerializeField, ReadOnly] private int maxLevel;
        public BackgroundInfo backgroundInfo;
        public ZS_SkillBase baseSkill;
        public ZS_SkillBase[] skills;
        /// <summary>
        /// The grid bounds used by every loop: x in 0..2 picks a slot within a SkillRow, and y in
        /// 0..5 picks the SkillRow.
        /// </summary>
        const int kWidth = 3, kHeight = 6;
        public string ClassLocalisedNameString => classLocalisedName;

        public int MaxLevels => maxLevel;

        /// <summary>
        /// One grid row of three named slots that Unity can serialize; Assign and Get map x values
        /// 0, 1 and 2 to r0, r1 and r2 and throw ArgumentException for any other value.
        /// </summary>
        [Serializable]
        struct SkillRow
        {
            public ZS_SkillBase r0, r1, r2;

            public void Assign(int index, ZS_SkillBase skill)
            {
                switch (index)
                {
                    case 0:
                        r0 = skill;
                        break;
                    case 1:
                        r1 = skill;
                        break;
                    case 2:
                        r2 = skill;
                        break;
                    default:
                        throw new ArgumentException(index.ToString());
                }
            }

            public ZS_SkillBase Get(int index)
            {
                switch (index)
                {
                    case 0:
                        return r0;
                    case 1:
                        return r1;
                    case 2:
                        return r2;
                    default:
                        throw new ArgumentException(index.ToString());
                }
            }

        }

        /// <summary>
        /// Six rows, c0 to c5, chosen by index.y, with index.x passed on to that row. Assign is
        /// called directly on the field, so the struct row stored in the field is changed; calling
        /// it on a local copy would lose the write.
        /// </summary>
        [Serializable]
        struct SkillColumn
        {
            public SkillRow c0, c1, c2, c3, c4, c5;

            public void Set(Vector2Int index, ZS_SkillBase skill)
            {
                switch (index.y)
                {
                    case 0:
                        c0.Assign(index.x, skill);
                        break;
                    case 1:
                        c1.Assign(index.x, skill);
                        break;
                    case 2:
                        c2.Assign(index.x, skill);
                        break;
                    case 3:
                        c3.Assign(index.x, skill);
                        break;
                    case 4:
                        c4.Assign(index.x, skill);
                        break;
                    case 5:
                        c5.Assign(index.x, skill);
                        break;
                    default:
                        throw new ArgumentException(index.y.ToString());
                }
            }

            public ZS_SkillBase Get(Vector2Int index)
            {
                switch (index.y)
                {
                    case 0:
                        return c0.Get(index.x);
                    case 1:
                        return c1.Get(index.x);
                    case 2:
                        return c2.Get(index.x);
                    case 3:
                        return c3.Get(index.x);
                    case 4:
                        return c4.Get(index.x);
                    case 5:
                        return c5.Get(index.x);
                    default:
                        throw new ArgumentException(index.y.ToString());
                }
            }
        }

        [Serializable]
        public struct BackgroundInfo
        {
            public Sprite backgroundImage;
            public Sprite icon;
            public float scale;
        }

        /// <summary>
        /// The authored layout and the source that UpdateTreePositions copies from: positions, the
        /// default flag and dependencies on the assets all follow it.
        /// </summary>
        [SerializeField] private SkillColumn skillColumn;

        /// <summary>
        /// Order matters here: UpdateTreePositions must run before baseSkill is chosen by
        /// IsDefault, because it decides which skill is default and sets the dependencies that the
        /// later loops check. classId is this class's index in the manager's classes array.
        /// </summary>
        public void UpdateList(int classId)
        {
            baseSkill = null;
            skills = null;
            // The load order of this array defines the skill ids that GetID returns and GetSkill
            // resolves.
            skills = Resources.LoadAll<ZS_SkillBase>("Skills/" + className);
            UpdateTreePositions();

            foreach (var skill in skills)
            {
                if (skill.ClassId != classId)
                    skill.ClassId = classId;

                // baseSkill ends as the last loaded skill with IsDefault set, or null if there is
                // none; UpdateTreePositions has just made the skill in cell (1,0) the default.
                if (skill.IsDefault)
                    baseSkill = skill;
            }

            foreach (var skill in skills)
            {
                if (skill.BaseSkill != baseSkill)
                    skill.BaseSkill = baseSkill;
            }

            foreach (var skill in skills)
            {
                if (skill.IsBaseSkill == false)
                {
                    foreach (var dependency in skill.Dependencies)
                    {
                        // A dependency must be an orthogonal neighbour. For example, (0,2)
                        // depending on (1,2) differs by (1,0), which has magnitude 1, so it
                        // passes; a diagonal differs by about 1.41 and is logged.
                        if ((dependency.SkillTreePosition - skill.SkillTreePosition).magnitude != 1)
                        {
                            DebugWrapper.LogException($"Invalid position between {skill} and {dependency}, should be next to each other");
                        }
                    }

                    foreach (var dependency in skill.Dependencies)
                    {
                        if (dependency != skill && dependency.SkillTreePosition == skill.SkillTreePosition)
                        {
                            DebugWrapper.LogException($"The positions are the same for {skill} and {dependency}");
                        }
                    }
                }
            }

            // Each loaded skill must sit in the grid at its own SkillTreePosition; a skill in the
            // folder but not placed in the grid fails this check and is logged.
            foreach (var skill in skills)
            {
                if (skillColumn.Get(skill.SkillTreePosition) != skill)
                {
                    DebugWrapper.LogException("This skill is not assigned correctly " + skill.SkillNameKey, skill);
                }
            }

            // The manager sums MaxLevels - 1 over the classes, so this + 1 cancels out there.
            maxLevel = ZS_SkillContainer.CalculateMaxLevels(skills) + 1;
        }

        /// <summary>
        /// Makes three passes over the grid: mark the root and clear duplicate placements, write
        /// each cell's coordinates into its skill, then wire dependencies.
        /// </summary>
        void UpdateTreePositions()
        {
            for (int x = 0; x < kWidth; x++)
            {
                for (int y = 0; y < kHeight; y++)
                {
                    var skill = skillColumn.Get(new Vector2Int(x, y));
                    if (skill == null)
                        continue;

                    // Cell (1,0), the middle of the first row, is the root; each other placed
                    // skill has its default flag cleared.
                    if (x == 1 && y == 0)
                    {
                        if (skill.IsDefault == false)
                            skill.IsDefault = true;
                    }
                    else
                    {
                        if (skill.IsDefault)
                            skill.IsDefault = false;
                    }

                    // A skill asset placed in several cells keeps the first one in scan order (x
                    // first, then y) and every other cell is cleared and logged. For example, with
                    // the same asset at (0,3) and (2,1), the scan reaches (0,3) first and clears
                    // (2,1).
                    for (int ox = 0; ox < kWidth; ox++)
                    {
                        for (int oy = 0; oy < kHeight; oy++)
                        {
                            if (x != ox || y != oy)
                            {
                                var other = skillColumn.Get(new Vector2Int(ox, oy));
                                if (other != null && skill == other)
                                {
                                    DebugWrapper.LogException($"{x}:{y} == {ox}:{oy}");
                                    skillColumn.Set(new Vector2Int(ox, oy), null);
                                }
                            }
                        }
                    }
                }
            }

            // Runs after duplicates are removed, so each placed skill gets a single position.
            for (int x = 0; x < kWidth; x++)
            {
                for (int y = 0; y < kHeight; y++)
                {
                    var index = new Vector2Int(x, y);
                    var skill = skillColumn.Get(index);
                    if (skill != null)
                    {
                        if (skill.SkillTreePosition != index)
                            skill.SkillTreePosition = index;
                    }
                }
            }

            // Side cells (0,y) and (2,y) depend on the middle cell (1,y), even when that cell is
            // empty. Each middle cell depends on (1,y-1), and (1,0) has none. For example, (2,3)
            // needs (1,3), which needs (1,2), and so on down to the root.
            for (int y = 0; y < kHeight; y++)
            {
                var i0_ = new Vector2Int(1, y);
                var s0 = skillColumn.Get(i0_);

                var i1_ = new Vector2Int(0, y);
                var s1 = skillColumn.Get(i1_);
                if (s1 != null)
                    s1.SetDependencies(s0);

                var i2_ = new Vector2Int(2, y);
                var s2 = skillColumn.Get(i2_);
                if (s2 != null)
                    s2.SetDependencies(s0);

                if (s0 != null)
                {
                    if (y == 0)
                    {
                        s0.SetDependencies(null);
                    }
                    else
                    {
                        var i1 = new Vector2Int(1, y - 1);
                        var s1_ = skillColumn.Get(i1);
                        s0.SetDependencies(s1_);
                    }
                }
            }
        }
    }

    [SerializeField, ReadOnly] private int maxLevel;
    [SerializeField] private DatabaseValuesInt xpPerLevel;
    [SerializeField] private SkillClass[] classes;

    /// <summary>
    /// Starts at 1 and adds MaxLevels - 1 for each class; classes with MaxLevels 5 and 3 give 1 + 4
    /// + 2 = 7. Each class's array index becomes the ClassId of its skills.
    /// </summary>
    [ContextMenu("Update")]
    void UpdateList()
    {
        maxLevel = 1;
        int length = classes.Length;
        for (int i = 0; i < length; i++)
        {
            classes[i].UpdateList(i);
            maxLevel += classes[i].MaxLevels - 1;
        }
    }

    protected override void OnValidate()
    {
        base.OnValidate();
    }

    /// <summary>
    /// Loaded once and then kept for the whole process; sSkillContainer is the local player's skill
    /// container.
    /// </summary>
    static ZS_SkillManager sManager = null;
    static ZS_SkillContainer sSkillContainer = null;

    /// <summary>
    /// Each static accessor calls this before touching sManager, either directly or through
    /// GetClass or UnlockDefaultSkills.
    /// </summary>
    static void InitialiseManager()
    {
        if (sManager != null)
            return;

        sManager = Resources.Load<ZS_SkillManager>("Skills/SkillManager");
    }

    public static string GetLocalisedClassName(int classID)
    {
        InitialiseManager();
        var clazz = GetClass(classID);
        if (clazz == null)
        {
            DebugWrapper.LogException($"Unknown class id {classID}");
            return "UNKOWN";
        }

        // The LocalisedString converts implicitly to a string, as in ClassLocalisedNameString.
        return clazz.classLocalisedName;
    }

    public static bool IsSkillListed(ZS_SkillBase newSkill)
    {
        // The skill's own ClassId selects the class, so only that class's array is searched; the
        // match uses Unity object equality.
        InitialiseManager();

        foreach (var skill in sManager.classes[newSkill.ClassId].skills)
        {
            if (skill == newSkill)
                return true;
        }
        return false;
    }

    /// <summary>
    /// Will iterate through the list of skills with the class id and identify its index
    /// </summary>
    public static int GetID(ZS_SkillBase newSkill)
    {
        // The returned index is the position in the array loaded by UpdateList, so
        // GetSkill(ClassId, index) gives the same skill back; a skill that is not found throws
        // instead of returning a sentinel.
        InitialiseManager();

        var @class = sManager.classes[newSkill.ClassId];
        int skillsLength = @class.skills.Length;
        for (int i = 0; i < skillsLength; i++)
        {
            if (@class.skills[i] == newSkill)
                return i;
        }
        throw new ArgumentException("The given skill is not in the list " + newSkill);
    }

    public static ZS_SkillBase GetSkill(int classId, int id)
    {
        InitialiseManager();

        // Out-of-range ids log and return null rather than throw.
        if (classId < 0 || classId >= sManager.classes.Length)
        {
            DebugWrapper.LogException($"Incorrect id for a class {classId}");
            return null;
        }

        if (id < 0 || id >= sManager.classes[classId].skills.Length)
        {
            DebugWrapper.LogException($"Incorrect id for a skill {id}");
            return null;
        }

        return sManager.classes[classId].skills[id];
    }

    public static int GetClassCount()
    {
        InitialiseManager();

        return sManager.classes.Length;
    }

    public static SkillClass GetClass(int classId)
    {
        InitialiseManager();

        if (classId < 0 || classId >= sManager.classes.Length)
        {
            DebugWrapper.LogException($"Incorrect id for a class {classId}");
            return null;
        }

        return sManager.classes[classId];
    }

    public static ZS_SkillBase[] GetClassSkills(int classId)
    {
        // An invalid id is logged twice: once in GetClass and once more here at minor severity.
        var clazz = GetClass(classId);
        if (clazz == null)
        {
            DebugWrapper.LogException($"No valid class with id of {classId}", DebugWrapper.ErrorSeverity.Minor);
            return null;
        }

        return clazz.skills;
    }

    public static void UnlockDefaultSkills(ZS_SkillContainer container)
    {
        InitialiseManager();

        foreach (var clazz in sManager.classes)
        {
            // The level check stops a repeat call on the same container from upgrading the base
            // skill a second time.
            if (clazz.baseSkill.IsDefault && container.GetLevel(clazz.baseSkill) <= 0)
            {
                container.Upgrade(clazz.baseSkill);
            }
        }
    }

    public static ZS_SkillContainer InitDefault()
    {
        ZS_SkillContainer result = new ZS_SkillContainer();

        UnlockDefaultSkills(result);

        return result;
    }

    public static ZS_SkillContainer GetPlayerSkillContainer()
    {
        // Created on first use; Reset swaps in a fresh default container.
        if (sSkillContainer == null)
        {
            sSkillContainer = InitDefault();
        }

        return sSkillContainer;
    }

    public static void Reset()
    {
        sSkillContainer = InitDefault();
    }

    static bool sPlayerInitialised = false;

    /// <summary>
    /// Will obtain the local skill container.
    /// </summary>
    public static void InitialisePlayer()
    {
        // The flag is set before loading, so the body runs at most once per process. If Load
        // fails, the container is replaced by a default one and saved right away.
        if (sPlayerInitialised)
            return;
        sPlayerInitialised = true;

        if (GetPlayerSkillContainer().Load() == false)
        {
            Reset();
            GetPlayerSkillContainer().Save();
        }
    }

    public static int GetXPForLevel(int level)
    {
        InitialiseManager();

        // Negative levels give 0 XP; any other level indexes xpPerLevel directly, so level 0 reads
        // the first entry.
        if (level < 0)
            return 0;
        return sManager.xpPerLevel[level];
    }
}
