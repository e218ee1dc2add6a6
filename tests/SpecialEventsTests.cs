using System;
using NUnit.Framework;
using UnityEngine;
using UnityEngine.UI;

public class SpecialEventsTests
{
    [SetUp]
    public void SetUp() => TestGame.Boot();

    static void SetEvents(params DynamicContentSpecialEvents.SpecialEventData[] events) =>
        typeof(DynamicContentSpecialEvents).GetField("sAllEvents", System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic).SetValue(null, events);

    [TearDown]
    public void TearDown() => SetEvents(null);

    [Test]
    public void MainMenuNamesTheEventRunningTodayAndNoneWhenNoneRuns()
    {
        // The Halloween event of SpecialEvents.json, its dates moved to run today, and one that ran yesterday only.
        DateTime today = DateTime.UtcNow.Date, yesterday = today.AddDays(-1);
        var running = Event(today.Month, today.Day, today.Month, today.Day);
        running.bit = 0;
        running.message = "SPECIAL_EVENT.HALLOWEEN.MESSAGE";
        var over = Event(yesterday.Month, yesterday.Day, yesterday.Month, yesterday.Day);
        over.bit = 1;
        over.message = "SPECIAL_EVENT.HALLOWEEN.MESSAGE";
        SetEvents(running, over);
        MainMenuTests.BootToMenu();
        Text text = MainMenuTests.Menu("MainMenuGroup/SpecialEvents/Text").GetComponent<Text>();
        Assert.That(text.gameObject.activeSelf, Is.True);
        Assert.That(text.text, Is.EqualTo("The Halloween event runs until " + today.ToString("d MMMM") + "!"));
        Assert.That(DynamicContentSpecialEvents.SpecialEventMask, Is.EqualTo(1));

        // The main menu reads the events again each time it shows.
        SetEvents(over);
        MainMenuTests.Click("MainMenuGroup/Options");
        EngineLoop.RunFrames(90);
        MainMenuTests.Click("OptionsGroup/Back");
        Assert.That(text.gameObject.activeSelf, Is.False);
        Assert.That(DynamicContentSpecialEvents.SpecialEventMask, Is.Zero);
    }

    static DynamicContentSpecialEvents.SpecialEventData Event(int startMonth, int startDay, int endMonth, int endDay) =>
        new DynamicContentSpecialEvents.SpecialEventData { startMonth = startMonth, startDay = startDay, endMonth = endMonth, endDay = endDay };

    [Test]
    public void DateWindowIncludesItsFirstAndLastDays()
    {
        var halloween = Event(10, 24, 11, 7);
        Assert.That(halloween.IsRunning(new DateTime(2026, 10, 23)), Is.False);
        Assert.That(halloween.IsRunning(new DateTime(2026, 10, 24)), Is.True);
        Assert.That(halloween.IsRunning(new DateTime(2026, 11, 7)), Is.True);
        Assert.That(halloween.IsRunning(new DateTime(2026, 11, 8)), Is.False);
        Assert.That(halloween.End(new DateTime(2026, 10, 30)), Is.EqualTo(new DateTime(2026, 11, 7)));
    }

    [Test]
    public void DateWindowOverTheNewYearRunsOnBothSidesAndEndsNextYearInDecember()
    {
        var winter = Event(12, 20, 1, 5);
        Assert.That(winter.IsRunning(new DateTime(2026, 12, 31)), Is.True);
        Assert.That(winter.IsRunning(new DateTime(2027, 1, 5)), Is.True);
        Assert.That(winter.IsRunning(new DateTime(2027, 1, 6)), Is.False);
        Assert.That(winter.IsRunning(new DateTime(2026, 12, 19)), Is.False);
        Assert.That(winter.End(new DateTime(2026, 12, 25)), Is.EqualTo(new DateTime(2027, 1, 5)));
        Assert.That(winter.End(new DateTime(2027, 1, 2)), Is.EqualTo(new DateTime(2027, 1, 5)));
    }
}
