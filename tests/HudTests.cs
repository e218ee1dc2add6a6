using System.Linq;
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

    [Test]
    public void TaskListStacksByPriorityAndCloses()
    {
        var root = new GameObject("TaskList", typeof(RectTransform));
        root.SetActive(false);
        var tasks = root.AddComponent<ZS_UITaskListManager>();
        var row = new GameObject("Row", typeof(RectTransform)).AddComponent<Animation>();
        row.transform.SetParent(root.transform, false);
        NewText(row.transform, "").rectTransform.sizeDelta = new Vector2(100, 30);
        SetField(tasks, "prefab", row);
        SetField(tasks, "parent", root.transform as RectTransform);
        SetField(tasks, "spacing", 5f);
        SetField(tasks, "speedY", 100000f);
        root.SetActive(true);

        ZS_IUITaskListCallback kill = tasks.Add();
        kill.SetText("Kill the zombies");
        ZS_IUITaskListCallback heal = tasks.Add(priority: -100);
        heal.SetText("Heal up");
        EngineLoop.Step();
        RectTransform[] rows = root.GetComponentsInChildren<Text>().Where(t => t.text.Length > 0).Select(t => (RectTransform)t.transform.parent).ToArray();
        Assert.That(rows.Select(r => r.GetComponentInChildren<Text>().text), Is.EquivalentTo(new[] { "•Kill the zombies", "•Heal up" }));
        float Y(string text) => rows.First(r => r.GetComponentInChildren<Text>().text == text).anchoredPosition.y;
        Assert.That(Y("•Heal up"), Is.EqualTo(0f));
        Assert.That(Y("•Kill the zombies"), Is.EqualTo(-25f));

        heal.Dismiss();
        EngineLoop.RunFrames(2);
        Assert.That(rows.First(r => r != null).anchoredPosition.y, Is.EqualTo(0f), "the rows below a closed task move up");
        Assert.That(root.GetComponentsInChildren<Text>(true).Count(t => t.text == "•Heal up"), Is.EqualTo(0), "a closed task is destroyed");
    }
}
