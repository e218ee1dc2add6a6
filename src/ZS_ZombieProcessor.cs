/*
 * Abstract shared asset whose subclasses each supply a sequence of zombie controllers.
 */
using System.Collections.Generic;
using UnityEngine;

public abstract class ZS_ZombieProcessor : SharedScriptableObject
{
    public abstract IEnumerable< ZS_ZombieController > GetZombies();
}
