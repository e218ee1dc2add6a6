using System;
using NUnit.Framework;
using UnityEngine;
using UnityEngine.UI;

public class SpecialEventsTests
{
    [SetUp]
    public void SetUp() => TestGame.Boot();

    [Test]
    public void MainMenuShowsTheEventsRunningTodayAndTheServerMaskFollows()
    {
        var menu = new GameObject("SpecialEvents");
        menu.SetActive(false);
        var show = menu.AddComponent<ZS_MainMenuUIShowCurrentSpecialEvents>();
        var text = new GameObject("Text").AddComponent<Text>();
        text.transform.SetParent(menu.transform, false);
        HudTests.SetField(show, "text", text);
        menu.SetActive(true);

        DateTime today = DateTime.UtcNow.Date;
        bool halloween = today >= new DateTime(today.Year, 10, 24) && today <= new DateTime(today.Year, 11, 7);
        Assert.That(text.gameObject.activeSelf, Is.EqualTo(halloween));
        Assert.That(DynamicContentSpecialEvents.SpecialEventMask, Is.EqualTo(halloween ? 1 : 0));
        if (halloween)
            Assert.That(text.text, Is.EqualTo("The Halloween event runs until 7 November!"));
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
