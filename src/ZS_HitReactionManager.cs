using System;
using JetBrains.Annotations;

#if UNITY_EDITOR
using System.Linq;
#endif

using UnityEngine;
using UnityEngine.Serialization;

/// <summary>
/// This manages the hit reactions. This is a singleton instance, so in order to use it you should use SingletonBase<ZS_HitReactionManager>.
/// This class is internal in the sense that all assets must be named the correct way, if they are not this class would fall apart (if you can break this, please let us know, and we will fix it)
/// The structure is <UniqueName_SurfaceName_Caliber>
/// </summary>
public class ZS_HitReactionManager : Singleton<ZS_HitReactionManager>
{
    [SerializeField, UsedImplicitly, ReadOnly] private ReactionContainer[] reactions = null;

    protected override void OnAwake()
    {
        base.OnAwake();

        string[] surfaceTypes = EnumHelper<ESurfaceType>.GetNames();
        string[] calibers = EnumHelper<ZS_RaycastBullet.EBulletCaliber>.GetNames();
        int surfaceCount = surfaceTypes.Length;
        int calibersCount = calibers.Length;

        reactions = new ReactionContainer[surfaceCount];
        for (int i = 0; i < reactions.Length; i++)
        {
            reactions[i].calibers = new ReactionContainer.CaliberContainer[calibersCount];
        }
        
        GatherAssetsByTag<ZS_PoolObject>(out var particles, "Weapons/HitsParticles");
        GatherAssetsByTag<ZS_PooledAudioSource>(out var sounds , "Weapons/HitsSounds");
        
        for (int surfaceIndex = 1; surfaceIndex < surfaceCount; surfaceIndex++)
        {
            for (int caliberIndex = 0; caliberIndex < calibersCount; caliberIndex++)
            {
                var p = particles[surfaceIndex, caliberIndex];
                reactions[surfaceIndex].calibers[caliberIndex].particlePrefabs = p.ToArray();
                var s = sounds[surfaceIndex, caliberIndex];
                reactions[surfaceIndex].calibers[caliberIndex].soundPrefabs = s.ToArray();
            }

            for (int caliberIndex = 0; caliberIndex < calibersCount; caliberIndex++)
            {
                // If no particles were found, try to find an inferior caliber replacement
                if (reactions[surfaceIndex].calibers[caliberIndex].particlePrefabs.Length == 0)
                {
                    for (int fallBackCaliberIndex = calibersCount-1; fallBackCaliberIndex >= 0; --fallBackCaliberIndex)
                    {
                        if (fallBackCaliberIndex != caliberIndex && reactions[surfaceIndex].calibers[fallBackCaliberIndex].particlePrefabs.Length > 0)
                        {
                            reactions[surfaceIndex].calibers[caliberIndex].particlePrefabs = reactions[surfaceIndex].calibers[fallBackCaliberIndex].particlePrefabs;
                            break;
                        }
                    }
                }
                
                // If no sounds were found, try to find an inferior caliber replacement
                if (reactions[surfaceIndex].calibers[caliberIndex].soundPrefabs.Length == 0)
                {
                    for (int fallBackCaliberIndex = calibersCount-1; fallBackCaliberIndex >= 0; --fallBackCaliberIndex)
                    {
                        if (fallBackCaliberIndex != caliberIndex && reactions[surfaceIndex].calibers[fallBackCaliberIndex].soundPrefabs.Length > 0)
                        {
                            reactions[surfaceIndex].calibers[caliberIndex].soundPrefabs = reactions[surfaceIndex].calibers[fallBackCaliberIndex].soundPrefabs;
                            break;
                        }
                    }
                }
            }
        }
        
        // Create the initial instantiations so the game don't hick up when we fire the first time
        foreach (ReactionContainer i in reactions)
        {
            foreach (ReactionContainer.CaliberContainer container in i.calibers)
            {
                if (container.particlePrefabs != null)
                {
                    foreach (ZS_PoolObject particle in container.particlePrefabs)
                    {
                        ZS_GlobalPoolingSystem.EnsurePrefabs(particle, 20);
                    }
                }

                if (container.soundPrefabs != null)
                {
                    foreach (ZS_PooledAudioSource sound in container.soundPrefabs)
                    {
                        ZS_GlobalPoolingSystem.EnsurePrefabs(sound, 20);
                    }
                }
            }
        }
    }

    private static void GatherAssetsByTag<T>(out System.Collections.Generic.List<T>[,] list, string resourcePath) where T : UnityEngine.Object
    {
        // We should to some kind of filter on the search, since there will be assets here that can be of a completely different fashion
        T[] assets = Resources.LoadAll<T>(resourcePath);

        string[] surfaceTypes = EnumHelper<ESurfaceType>.GetNames();
        string[] calibers = EnumHelper<ZS_RaycastBullet.EBulletCaliber>.GetNames();
        list = new System.Collections.Generic.List<T>[surfaceTypes.Length, calibers.Length];
        for (int surfaceIndex = 0; surfaceIndex < surfaceTypes.Length; surfaceIndex++)
        {
            for (int caliberIndex = 0; caliberIndex < calibers.Length; caliberIndex++)
            {
                list[surfaceIndex, caliberIndex] = new System.Collections.Generic.List<T>();
            }
        }

        foreach (T asset in assets)
        {
            string[] strings = asset.name.Split('_');
            if (strings.Length != 3)
            {
                Debug.LogWarning($"The given resource is not in the right format, it should be '<unique_name>_<col_type>_<caliber>' for {asset.name}", SingletonBase<ZS_HitReactionManager>.Instance);
                continue;
            }
            
            bool surface = EnumHelper<ESurfaceType>.Parse(out ESurfaceType surfaceType, strings[1], true);
            bool caliber = EnumHelper<ZS_RaycastBullet.EBulletCaliber>.Parse(out ZS_RaycastBullet.EBulletCaliber caliberBul, strings[2], true);

            if (!surface)
            {
                Debug.LogWarning($"Failed to find the right surface type for {asset.name}:{strings[1]}", SingletonBase<ZS_HitReactionManager>.Instance);
            }
            if (!caliber)
            {
                Debug.LogWarning($"Failed to find the right caliber size for {asset.name}:{strings[2]}", SingletonBase<ZS_HitReactionManager>.Instance);
            }

            if (surface && caliber)
            {
                list[(int)surfaceType, (int)caliberBul].Add(asset);
            }
        }
    }

    /// <param name="targetPhysicsProperties">The physics properties of the collider</param>
    /// <param name="caliber">The caliber of the weapon</param>
    /// <param name="hitPosition">Where did the hit happen (world position)</param>
    /// <param name="hitNormal">What is the hitting the normal of the surface</param>
    public static void CreateHitReaction([NotNull] ZS_PhysicsProperties targetPhysicsProperties, ZS_RaycastBullet.EBulletCaliber caliber, ZS_Vector3 hitPosition, ZS_Vector3 hitNormal)
    {
        if (targetPhysicsProperties.SurfaceType == ESurfaceType.Invalid)
        {
            Debug.LogWarning("The targets surface type is invalid, set it to something valid "+targetPhysicsProperties, SingletonBase<ZS_HitReactionManager>.Instance);
            return;
        }
        
        ZS_HitReactionManager instance = SingletonBase<ZS_HitReactionManager>.Instance;
        if (instance == null)
        {
            return;
        }
        
        // Send the hit to the manager, which create the hit particle and sound
        instance.InternalCreateHitReaction(targetPhysicsProperties, caliber, hitPosition, hitNormal);
    }
    
    /// <param name="targetPhysicsProperties">The physics properties of the collider</param>
    /// <param name="caliber">The caliber of the weapon</param>
    /// <param name="hitPosition">Where did the hit happen (world position)</param>
    /// <param name="hitNormal">What is the hitting the normal of the surface</param>
    private void InternalCreateHitReaction([NotNull] ZS_PhysicsProperties targetPhysicsProperties, ZS_RaycastBullet.EBulletCaliber caliber, ZS_Vector3 hitPosition, ZS_Vector3 hitNormal)
    {
        ReactionContainer.CaliberContainer container = reactions[(int)targetPhysicsProperties.SurfaceType].calibers[(int)caliber];
        var randIndex = UnityEngine.Random.Range(0, container.particlePrefabs.Length);
        var randAudioIndex = UnityEngine.Random.Range(0, container.soundPrefabs.Length);
        if (container.particlePrefabs.Length > 0)
        {
            ZS_PoolObject particles = ZS_GlobalPoolingSystem.SpawnPrefab(container.particlePrefabs[randIndex]);
            particles.SetLife(10);
            particles.transform.position = hitPosition;
            particles.transform.rotation = Quaternion.LookRotation(hitNormal, Vector3.up);
        }
        if (container.soundPrefabs.Length > 0)
        {
            ZS_PooledAudioSource sound = ZS_GlobalPoolingSystem.SpawnPrefab(container.soundPrefabs[randAudioIndex]);
            sound.transform.position = hitPosition;
        }
    }
        
    /// <summary>
    /// This enum (for custom editor) will gather all the surface types and names.
    /// </summary>
    [Serializable]
    public enum ESurfaceType
    {
        Invalid,
        Brick,
        Concrete,
        Dirt,
        Foilage,
        Glass,
        Metal,
        Plaster,
        Rock,
        Water,
        Wood,
        Flesh
    }

    [Serializable]
    private struct ReactionContainer
    {
        public CaliberContainer[] calibers;

        [Serializable]
        public struct CaliberContainer
        {
            public ZS_PoolObject[] particlePrefabs;
            public ZS_PooledAudioSource[] soundPrefabs;
        }
    }
};
