using System.Reflection;
using NUnit.Framework;
using UnityEngine;
using UnityEngine.UI;

public class HudTests
{
    [SetUp]
    public void SetUp() => TestGame.Boot();

    /// <summary>Sets a serialized field as the scene would have.</summary>
    public static void SetField(object target, string name, object value) =>
        target.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).SetValue(target, value);

    static Text NewText(Transform parent, string text)
    {
        var t = new GameObject("Text", typeof(RectTransform)).AddComponent<Text>();
        t.transform.SetParent(parent, false);
        t.text = text;
        return t;
    }

    [Test]
    public void ScoreAndCashShowWhatTheCallbacksReport()
    {
        var hud = new GameObject("Resources");
        hud.SetActive(false);
        var ui = hud.AddComponent<ZS_ResourceUI>();
        Text score = NewText(hud.transform, "pts"), cash = NewText(hud.transform, "$");
        SetField(ui, "targetTextScore", score);
        SetField(ui, "targetTextResources", cash);
        hud.SetActive(true);
        Assert.That(score.text, Is.EqualTo("0pts"));

        ZS_IOnScoreChangedHelper.Call(null, 0f, 120.9f);
        ZS_IOnCashChangedHelper.Call(null, new ZS_ResourceCash(0), new ZS_ResourceCash(75));
        Assert.That(score.text, Is.EqualTo("120pts"));
        Assert.That(cash.text, Is.EqualTo("75$"));

        hud.SetActive(false);
        ZS_IOnScoreChangedHelper.Call(null, 120.9f, 300f);
        Assert.That(score.text, Is.EqualTo("120pts"), "a disabled HUD takes no callbacks");
    }

    [Test]
    public void HealthBarFollowsItsOwnHealthOnly()
    {
        var player = new GameObject("Player");
        player.SetActive(false);
        var health = player.AddComponent<ZS_Health>();
        var bar = new GameObject("HealthBar");
        bar.transform.SetParent(player.transform, false);
        var ui = bar.AddComponent<ZS_HealthUI>();
        var scrollbar = new GameObject("Bar").AddComponent<Scrollbar>();
        scrollbar.transform.SetParent(bar.transform, false);
        player.SetActive(true);
        health.SetMaxHealth(100, 100);

        health.SetCurrentHealth(25);
        Assert.That(scrollbar.size, Is.EqualTo(0.25f).Within(1e-5f));

        var other = new GameObject("Other").AddComponent<ZS_Health>();
        other.SetMaxHealth(100, 100);
        other.OnHealthChanged.Register(ui);
        other.SetCurrentHealth(90);
        Assert.That(scrollbar.size, Is.EqualTo(0.25f).Within(1e-5f), "another character's health must not move the bar");
    }
}
