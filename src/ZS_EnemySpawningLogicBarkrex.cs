/*
 * A ZS_EnemySpawningLogic subtype that adds no members of its own.
 */
using UnityEngine;

public class ZS_EnemySpawningLogicBarkrex : ZS_EnemySpawningLogic
{
}
