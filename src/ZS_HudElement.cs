using UnityEngine;

/// <summary>
/// Used as an identity token: controllers compare these assets by reference to decide what to show.
/// </summary>
[CreateAssetMenu(
    fileName = "HudElement.asset",
    menuName = "ZombieSurvival/HUD element"
    )]
public class ZS_HudElement : SharedScriptableObject
{
    /// <summary>
    /// Nothing in here, just a simple name tool.
    /// </summary>
}
