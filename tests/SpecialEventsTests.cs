/*
 * Checks the special events of the dynamic content: which event the main menu names, the date
 * windows of SpecialEventData, and the dog wave the wave system picks while an event runs. The
 * events live in the private static field sAllEvents, and the tests write it through reflection.
 * SetUp boots the game before each test, and TearDown sets the field back to null. EventsRunning
 * instead edits the loaded array in place, so the events keep their other data and only their
 * dates move.
 */
using System;
using System.Linq;
using NUnit.Framework;
using UnityEngine;
using UnityEngine.UI;

public class SpecialEventsTests
{
    [SetUp]
    public void SetUp() => TestGame.Boot();

    /// <summary>
    /// Replaces the whole event list through reflection because the field is private and static;
    /// passing null clears it, as TearDown does after each test.
    /// </summary>
    static void SetEvents(params DynamicContentSpecialEvents.SpecialEventData[] events) =>
        typeof(DynamicContentSpecialEvents).GetField("sAllEvents", System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic).SetValue(null, events);

    [TearDown]
    public void TearDown() => SetEvents(null);

    [Test]
    public void MainMenuNamesTheEventRunningTodayAndNoneWhenNoneRuns()
    {
        // The Halloween event of SpecialEvents.json, its dates moved to run today, and one that ran yesterday only.
        DateTime today = DateTime.UtcNow.Date, yesterday = today.AddDays(-1);
        // Start and end both fall on today, so the window is one day long and includes today; with
        // bit 0, the expected mask of 1 means this event's bit alone is set.
        var running = Event(today.Month, today.Day, today.Month, today.Day);
        running.bit = 0;
        running.message = "SPECIAL_EVENT.HALLOWEEN.MESSAGE";
        // A one-day window on yesterday, so this event is already over and its bit 1 must stay
        // clear in the mask.
        var over = Event(yesterday.Month, yesterday.Day, yesterday.Month, yesterday.Day);
        over.bit = 1;
        over.message = "SPECIAL_EVENT.HALLOWEEN.MESSAGE";
        SetEvents(running, over);
        // The menu boots only after the events are set, so it reads the replaced list.
        MainMenuTests.BootToMenu();
        Text text = TestGame.MenuObject("MainMenuGroup/SpecialEvents/Text").GetComponent<Text>();
        Assert.That(text.gameObject.activeSelf, Is.True);
        // The end shown is the running event's own last day, written as the day and the full month
        // name.
        Assert.That(text.text, Is.EqualTo("The Halloween event runs until " + today.ToString("d MMMM") + "!"));
        Assert.That(DynamicContentSpecialEvents.SpecialEventMask, Is.EqualTo(1));

        // The main menu reads the events again each time it shows.
        SetEvents(over);
        // Going to the options and back shows the menu again, now with only the finished event, so
        // the text hides and the mask drops to zero.
        TestGame.Click("MainMenuGroup/Options");
        EngineLoop.RunFrames(90);
        TestGame.Click("OptionsGroup/Back");
        Assert.That(text.gameObject.activeSelf, Is.False);
        Assert.That(DynamicContentSpecialEvents.SpecialEventMask, Is.Zero);
    }

    static DynamicContentSpecialEvents.SpecialEventData Event(int startMonth, int startDay, int endMonth, int endDay) =>
        new DynamicContentSpecialEvents.SpecialEventData { startMonth = startMonth, startDay = startDay, endMonth = endMonth, endDay = endDay };

    [Test]
    public void DateWindowIncludesItsFirstAndLastDays()
    {
        // A window that crosses a month end. IsRunning is checked on the day before the start, the
        // first day, the last day and the day after, so both ends count as inside. End, asked from
        // a day inside, returns the last day in the same year.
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
        // The window starts in December and ends in January. A December day and a January day are
        // both inside. End asked from either side returns the January end that follows, so from
        // late December it lands in the next year.
        var winter = Event(12, 20, 1, 5);
        Assert.That(winter.IsRunning(new DateTime(2026, 12, 31)), Is.True);
        Assert.That(winter.IsRunning(new DateTime(2027, 1, 5)), Is.True);
        Assert.That(winter.IsRunning(new DateTime(2027, 1, 6)), Is.False);
        Assert.That(winter.IsRunning(new DateTime(2026, 12, 19)), Is.False);
        Assert.That(winter.End(new DateTime(2026, 12, 25)), Is.EqualTo(new DateTime(2027, 1, 5)));
        Assert.That(winter.End(new DateTime(2027, 1, 2)), Is.EqualTo(new DateTime(2027, 1, 5)));
    }

    /// <summary>Moves every event's dates in the dynamic content's data so that it runs today or not.</summary>
    static void EventsRunning(bool running)
    {
        int mask = DynamicContentSpecialEvents.SpecialEventMask;
        var events = (DynamicContentSpecialEvents.SpecialEventData[])typeof(DynamicContentSpecialEvents)
            .GetField("sAllEvents", System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic).GetValue(null);
        // Ten days ahead lies outside a one-day window placed on that day, so false stops every
        // event from running today, while true puts each one on today.
        DateTime day = DateTime.UtcNow.Date.AddDays(running ? 0 : 10);
        foreach (var eventData in events)
        {
            // Each event becomes a one-day window. The elements are changed in place, which works
            // only because SpecialEventData is a class, so the field needs no second SetValue.
            eventData.startMonth = eventData.endMonth = day.Month;
            eventData.startDay = eventData.endDay = day.Day;
        }
    }

    /// <summary>
    /// Sets the wave through the server console's ChangeWave field, as if it were typed and
    /// committed. It then copies the wave system's private spawnb list of zombie types into an
    /// array.
    /// </summary>
    static EZombieType[] WaveZombies(int wave)
    {
        SessionConsole<InputField>("ChangeWave").onEndEdit.Invoke(wave.ToString());
        return ((System.Collections.Generic.List<EZombieType>)WorldTests.Get(ZS_WaveSystemServer.Instance, "spawnb")).ToArray();
    }

    /// <summary>
    /// GameObject.Find only finds active objects, so the pause menu must already be open.
    /// </summary>
    static Transform Pause(string path) => GameObject.Find("Pause(Clone)").transform.Find(path);

    static T SessionConsole<T>(string path) where T : Component => Pause("Menu/Window/ServerControls/" + path).GetComponent<T>();

    [Test]
    public void DogWaveBringsTheHalloweenBarkrexWhileAnEventRunsAndTheBarkrexOtherwise()
    {
        // The finally block puts the event field back even when an assertion fails.
        try
        {
            // Events are moved off today before the session starts.
            EventsRunning(false);
            TestGame.StartSession();
            var waves = ZS_WaveSystemServer.Instance;
            // Waits for the two zombies that the session starts with. Removing them brings the
            // build phase that the next assertion checks, where the console can change the wave.
            TestGame.RunUntil(() => UnityEngine.Object.FindObjectsOfType<ZS_ZombieController>().Length == 2, "the starting zombies");
            foreach (var z in UnityEngine.Object.FindObjectsOfType<ZS_ZombieController>()) z.Health.Remove();
            EngineLoop.Step();
            Assert.That(waves.CurrentWaveState(), Is.EqualTo(EWaveState.BuildPhase));
            // The server console, opened as the pause menu's server controls open it, changes the wave.
            TestGame.Press(ControlsSettings.ControlType.PauseGame);
            ShopSessionTests.Click(Pause("Menu/Window/Pause/Server"));
            // Wave 4 holds more than one entry, so it is not a dog wave. With no event running,
            // wave 15 holds a single plain barkrex.
            Assert.That(WaveZombies(4), Has.Length.GreaterThan(1), "no dog wave on the fourth");
            Assert.That(WaveZombies(15), Is.EqualTo(new[] { EZombieType.ZombieSpecialBarkrex }), "with no event running, the fifteenth wave is one barkrex");

            // The array is changed after the session has already loaded it, and the next
            // ChangeWave call still picks the Halloween barkrex, so the events are read when the
            // wave is chosen.
            EventsRunning(true);
            Assert.That(WaveZombies(5), Is.EqualTo(new[] { EZombieType.ZombieSpecialHalloweenBarkrex }), "with the event, a Halloween barkrex");
            // The pause key closes the menu; every player ready starts the wave: its one zombie comes.
            TestGame.Press(ControlsSettings.ControlType.PauseGame);
            TestGame.Press(ControlsSettings.ControlType.ReadyPlayer);
            // The 60 extra frames let any further spawns appear before the living zombies are
            // listed. The single entry then shows that the wave brought one zombie only.
            TestGame.RunUntil(() => UnityEngine.Object.FindObjectsOfType<ZS_ZombieController>().Any(z => !z.Health.IsDead), "the wave's zombie");
            EngineLoop.RunFrames(60);
            var alive = UnityEngine.Object.FindObjectsOfType<ZS_ZombieController>().Where(z => !z.Health.IsDead).ToArray();
            Assert.That(alive.Select(z => z.ZombieType), Is.EqualTo(new[] { EZombieType.ZombieSpecialHalloweenBarkrex }));
            Assert.That(TestGame.Errors, Is.Empty, string.Join("\n", TestGame.Errors));
        }
        finally
        {
            // The next use reads the shipped dates again.
            typeof(DynamicContentSpecialEvents).GetField("sAllEvents", System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic).SetValue(null, null);
        }
    }
}
