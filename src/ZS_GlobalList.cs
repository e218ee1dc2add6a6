using System;
using System.Collections.Generic;
using UnityEngine;

#if UNITY_INCLUDE_TESTS
using NUnit.Framework;
using UnityEngine.TestTools;
#endif

public class ZS_GlobalList : SimpleSingleton<ZS_GlobalList>
{
    private ZS_WeaponBase[] weapons;
    private ZS_Placement[] placeables;
    private ZS_ZombieController[] zombies;
    private ZS_BuyableEquipment[] equipmentUpgrades;
    private ZS_LevelInformation[] levels;
    private ZS_PlayerBodyInfo[] playerCharacters;
    private ZS_UsableItem[] usableItem;
    private ZS_SupportAbility[] supportAbility;

    protected override void OnInitialise()
    {
        base.OnInitialise();
        weapons = GatherAllWeapons(true);
        placeables = GatherAllPlaceables(true);
        zombies = GatherAllZombies(true);
        equipmentUpgrades = GatherAllUniques(true);
        levels = GatherAllLevels(true);
        playerCharacters = GatherAllPlayerChars(true);
        usableItem = GatherAllUsableItems(true);
        supportAbility = GatherAllSupportAbilities(true);
    }

    public static ZS_WeaponBase[] GetAllWeapons()
    {
        Initialise();
        return Instance.weapons;
    }

    public static ZS_Placement[] GetAllPlaceables()
    {
        Initialise();
        return Instance.placeables;
    }

    public static ZS_ZombieController[] GetAllZombies()
    {
        Initialise();
        return Instance.zombies;
    }

    public static ZS_BuyableEquipment[] GetAllEquimentUpgrades()
    {
        Initialise();
        return Instance.equipmentUpgrades;
    }

    public static ZS_LevelInformation[] GetAllLevels()
    {
        Initialise();
        return Instance.levels;
    }

    public static ZS_PlayerBodyInfo[] GetAllPlayerChars()
    {
        Initialise();
        return Instance.playerCharacters;
    }

    public static ZS_UsableItem[] GetAllUsableItems()
    {
        Initialise();
        return Instance.usableItem;
    }
    public static ZS_SupportAbility[] GetAllSupportAbilities()
    {
        Initialise();
        return Instance.supportAbility;
    }

    public static ZS_WeaponBase[] GatherAllWeapons(bool logInfo)
    {
        ObjectList list = Resources.Load<ObjectList>("Weapons/Weapons");
        List<ZS_WeaponBase> weapons = new List<ZS_WeaponBase>();

        foreach (ZS_WeaponBase weapon in list.Iterate<ZS_WeaponBase>())
        {
            if (weapon != null && !weapons.Contains(weapon))
            {
                weapons.Add(weapon);
            }
        }

        if (logInfo)
        {
            var debugStr = "Loading weapon: ";
            var length = weapons.Count;
            for (var i = 0; i < length; i++)
            {
                var item = weapons[i];
                debugStr += item.name;
                if (i != length - 1)
                {
                    debugStr += ", ";
                }
            }

            Debug.Log(debugStr);
        }

        return weapons.ToArray();
    }

    public static ZS_Placement[] GatherAllPlaceables(bool logInfo, bool includeDisabled = false)
    {
        return GatherAllCommon<ZS_Placement>(
            logInfo, 
            "Buildings/", 
            "Loading placeables: ", 
            placeable => placeable.BuildingEnabled || includeDisabled);
    }

    public static ZS_ZombieController[] GatherAllZombies(bool logInfo)
    {
        ZS_ZombieProcessor[] processors = Resources.LoadAll<ZS_ZombieProcessor>("Zombies/");
        List<ZS_ZombieController> zombies = new List<ZS_ZombieController>();

        foreach (var list in processors)
        {
            foreach (ZS_ZombieController zombie in list.GetZombies())
            {
                if (zombie != null && !zombies.Contains(zombie))
                {
                    zombies.Add(zombie);
                }
            }
        }

        if (logInfo)
        {
            var debugStr = "Loading zombies: ";
            var length = zombies.Count;
            for (var i = 0; i < length; i++)
            {
                var item = zombies[i];
                debugStr += item.name;
                if (i != length - 1)
                {
                    debugStr += ", ";
                }
            }

            Debug.Log(debugStr);
        }

        return zombies.ToArray();
    }

    public static ZS_BuyableEquipment[] GatherAllUniques(bool logInfo)
    {
        return GatherAllCommon<ZS_BuyableEquipment>(logInfo, "UniqueUpgrades/", "Loading uniques: ");
    }

    public static ZS_LevelInformation[] GatherAllLevels(bool logInfo)
    {
        List<ZS_LevelInformation> levels = new List<ZS_LevelInformation>();
        foreach (ZS_LevelInformation information in GatherAllCommon<ZS_LevelInformation>(logInfo, "Levels/", "Loading levels: "))
        {
            if (information.IsValid && information.allowOnGoldBuild)
            {
                levels.Add(information);
            }
        }

        return levels.ToArray();
    }

    public static ZS_PlayerBodyInfo[] GatherAllPlayerChars(bool logInfo)
    {
        return GatherAllCommon<ZS_PlayerBodyInfo>(logInfo, "PlayerCharacters/", "Loading player characters: ");
    }

    public static ZS_UsableItem[] GatherAllUsableItems(bool logInfo)
    {
        return GatherAllCommon<ZS_UsableItem>(logInfo, "UsableItems/", "Loading usable item: ");
    }
    public static ZS_SupportAbility[] GatherAllSupportAbilities(bool logInfo)
    {
        return GatherAllCommon<ZS_SupportAbility>(logInfo, "SupportAbilities/", "Loading support abilities: ");
    }
    
    private static T[] GatherAllCommon<T>(bool logInfo, string basePath, string debugStr, Func<T, bool> shouldInclude = null) where T : UnityEngine.Object
    {
        T[] list = Resources.LoadAll<T>(basePath);
        if (shouldInclude != null)
        {
            List<T> validList = new List<T>();
            foreach (T item in list)
            {
                if (shouldInclude(item))
                {
                    validList.Add(item);
                }
            }

            list = validList.ToArray();
        }

        if (logInfo)
        {
            var length = list.Length;
            for (var i = 0; i < length; i++)
            {
                var item = list[i];
                debugStr += item.name;
                if (i != length - 1)
                {
                    debugStr += ", ";
                }
            }

            Debug.Log(debugStr);
        }

        return list;
    }
}

#if UNITY_INCLUDE_TESTS
public class UnitTest_GlobalList
{
    [Test]
    public void UnitTest_BuildingsLoad()
    {
        ZS_GlobalList.GatherAllPlaceables(true, true);
    }
    
    [Test]
    public void UnitTest_UniquesLoad()
    {
        ZS_GlobalList.GatherAllUniques(true);
    }
    
    [Test]
    public void UnitTest_WeaponsLoad()
    {
        ZS_GlobalList.GatherAllWeapons(true);
    }
    
    [Test]
    public void UnitTest_ZombiesLoad()
    {
        ZS_GlobalList.GatherAllZombies(true);
    }
    
    [Test]
    public void UnitTest_LevelLoad()
    {
        ZS_GlobalList.GatherAllLevels(true);
    }
    
    [Test]
    public void UnitTest_PlayerCharsLoad()
    {
        ZS_GlobalList.GatherAllPlayerChars(true);
    }
    
    [Test]
    public void UnitTest_UsableItemsLoad()
    {
        ZS_GlobalList.GatherAllUsableItems(true);
    }
    
    [Test]
    public void UnitTest_ZombiesSpawnCorrectly()
    {
        UnityEngine.Object loadedCharacterManager= UnityEngine.Object.Instantiate(Resources.Load("GameControllers/CharacterManager"));
        UnityEngine.Object loadedNavManager = UnityEngine.Object.Instantiate(Resources.Load("GameControllers/NavMesh"));
        UnityEngine.Object loadedZombieManager = UnityEngine.Object.Instantiate(Resources.Load("GameControllers/ZombieManager"));
        
        foreach (ZS_ZombieController item in ZS_GlobalList.GatherAllZombies(true))
        {
            Debug.Log("Testing " + item.ToString());
            
            ZS_ZombieController zombie = UnityEngine.Object.Instantiate(item);
            UnityEngine.Object.Destroy(zombie.gameObject);
        }

        UnityEngine.Object.Destroy(loadedZombieManager);
        UnityEngine.Object.Destroy(loadedNavManager);
        UnityEngine.Object.Destroy(loadedCharacterManager);
    }
    
    [Test]
    public void UnitTest_PlaceablesSpawnCorrectly()
    {
        foreach (ZS_Placement item in ZS_GlobalList.GatherAllPlaceables(true, true))
        {
            Debug.Log("Testing " + item.ToString());

            ZS_Placement placeable = UnityEngine.Object.Instantiate(item);
            UnityEngine.Object.Destroy(
                placeable.Instantiate(
                    ZS_EFaction.Human,
                    ZS_Vector3.zero,
                    ZS_Vector3.zero,
                    SingletonBase<ZS_GameManagerClient>.Instance.LevelFloorIndex).gameObject);
            UnityEngine.Object.Destroy(placeable.gameObject);
        }
    }
}
#endif
