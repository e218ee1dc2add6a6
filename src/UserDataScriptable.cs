/*
 * Pairs user data with last-played data so both can be serialised to JSON as one object.
 */
using System;
using UnityEngine;

[Serializable]
[CreateAssetMenu(fileName = "userdata.asset", menuName = "ZombieSurvival/Options/UserData")]
public class UserDataScriptable : ScriptableObject
{
    public UserData userData;
    public UserDataLast lastPlayed;
}
