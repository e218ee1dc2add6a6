using System.Linq;
using System.Reflection;
using NUnit.Framework;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class HudTests
{
    [SetUp]
    public void SetUp() => TestGame.Reset();

    [TearDown]
    public void TearDown() => Input.ResetInputState();

    /// <summary>Sets a serialized field as the scene would have.</summary>
    public static void SetField(object target, string name, object value) => WorldTests.Set(target, name, value);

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

    static CanvasGroupTransition NewPanel(Transform parent)
    {
        var panel = new GameObject("Panel", typeof(RectTransform), typeof(CanvasGroup));
        panel.transform.SetParent(parent, false);
        return panel.AddComponent<CanvasGroupTransition>();
    }

    static T NewBuildModeButton<T>(string tooltip, bool affectAll) where T : ZS_BuildModeExtra
    {
        var go = new GameObject(typeof(T).Name, typeof(RectTransform));
        go.SetActive(false);
        var button = go.AddComponent<T>();
        SetField(button, "tooltip", new LocalisedString(tooltip));
        SetField(button, "affectAll", affectAll);
        go.SetActive(true);
        return button;
    }

    static void Pointer(Component target, bool enter)
    {
        var data = new PointerEventData(EventSystem.current);
        if (enter)
            ExecuteEvents.Execute(target.gameObject, data, ExecuteEvents.pointerEnterHandler);
        else
            ExecuteEvents.Execute(target.gameObject, data, ExecuteEvents.pointerExitHandler);
    }

    [Test]
    public void TooltipTakesTheLastHoveredTextAndStaysWhileAnyOwnerHoldsIt()
    {
        var scaler = new GameObject("Canvas", typeof(RectTransform), typeof(Canvas), typeof(CanvasScaler)).GetComponent<CanvasScaler>();
        scaler.uiScaleMode = CanvasScaler.ScaleMode.ScaleWithScreenSize;
        scaler.referenceResolution = new Vector2(Screen.width * 2, Screen.height * 2);
        var root = new GameObject("Tooltip", typeof(RectTransform));
        root.SetActive(false);
        root.transform.SetParent(scaler.transform, false);
        var manager = root.AddComponent<ZS_TooltipManager>();
        CanvasGroupTransition panel = NewPanel(root.transform);
        Text text = NewText(panel.transform, "");
        SetField(manager, "group", panel);
        SetField(manager, "text", text);
        SetField(manager, "parent", (RectTransform)panel.transform);
        root.SetActive(true);
        Assert.That(panel.gameObject.activeSelf, Is.False, "the tooltip starts hidden");

        var repair = NewBuildModeButton<ZS_BuildModeExtraRepair>("Repair", false);
        var sell = NewBuildModeButton<ZS_BuildModeExtraDestroy>("Sell {0}", false);
        Input.SetMousePosition(new Vector3(100, 200, 0));
        Pointer(repair, true);
        Assert.That(text.text, Is.EqualTo("Repair"));
        Assert.That(((RectTransform)panel.transform).anchoredPosition, Is.EqualTo(new Vector2(200, 430)), "the mouse point, 15 up, in the canvas's scaled units");

        Input.SetMousePosition(new Vector3(300, 300, 0));
        Pointer(sell, true);
        Assert.That(text.text, Is.EqualTo("Sell {0}"), "a button without a cost leaves its text unformatted");
        ZS_TooltipManager.MoveTooltipScreen(repair, new ZS_Vector2(0, 0));
        Assert.That(((RectTransform)panel.transform).anchoredPosition, Is.EqualTo(new Vector2(600, 630)), "only the last owner moves the tooltip");

        Pointer(sell, false);
        EngineLoop.RunFrames(30);
        Assert.That(panel.gameObject.activeSelf, Is.True, "the other owner still holds the tooltip");
        repair.gameObject.SetActive(false);
        EngineLoop.RunFrames(30);
        Assert.That(panel.gameObject.activeSelf, Is.False, "a button hidden while hovered lets go of the tooltip, which fades out");
        Assert.That(TestGame.Errors, Is.Empty, string.Join("\n", TestGame.Errors));
    }

    [Test]
    public void PromptReusesItsBottomRowsAndHidesTheIconWithoutOne()
    {
        var root = new GameObject("Prompt", typeof(RectTransform));
        root.SetActive(false);
        var prompt = root.AddComponent<ZS_PromptDisplay>();
        CanvasGroupTransition panel = NewPanel(root.transform);
        panel.DisableObjectOnDisable = false;
        var icon = new GameObject("Icon", typeof(RectTransform)).AddComponent<Image>();
        icon.transform.SetParent(panel.transform, false);
        var row = new GameObject("Row", typeof(RectTransform));
        row.transform.SetParent(panel.transform, false);
        NewText(row.transform, "");
        SetField(prompt, "parent", panel);
        SetField(prompt, "iconImage", icon);
        SetField(prompt, "primaryText", NewText(panel.transform, ""));
        SetField(prompt, "secondaryText", NewText(panel.transform, ""));
        SetField(prompt, "bottomPrefab", (RectTransform)row.transform);
        root.SetActive(true);
        string[] Rows() => panel.GetComponentsInChildren<Text>().Select(t => t.text).Where(t => t.StartsWith("[")).ToArray();

        prompt.SetInformation(null, "Gate", "Open", "[E] open", "[R] repair", "[F] sell");
        prompt.SetActive(true);
        Assert.That(Rows(), Is.EqualTo(new[] { "[E] open", "[R] repair", "[F] sell" }));
        Assert.That(icon.enabled, Is.False, "no icon, no image");

        prompt.SetInformation(Sprite.Create(null, new Rect(0, 0, 1, 1), Vector2.zero), "Box", "Ammo", "[E] take");
        Assert.That(Rows(), Is.EqualTo(new[] { "[E] take" }), "rows past the new count are hidden");
        Assert.That(icon.enabled, Is.True);
        Assert.That(panel.GetComponentsInChildren<Text>(true).Count(t => t.transform.parent.name.StartsWith("Row")), Is.EqualTo(4), "rows are reused, not made again");

        prompt.SetActive(true);
        EngineLoop.RunFrames(30);
        Assert.That(panel.Alpha, Is.EqualTo(1f), "the prompt fades in");
        prompt.SetActive(false);
        EngineLoop.RunFrames(30);
        Assert.That(panel.Alpha, Is.EqualTo(0f), "and out");
    }

    internal static ZS_DisplayNumbers NewDigits(int digits, out RectTransform parent)
    {
        var root = new GameObject("Digits", typeof(RectTransform));
        root.SetActive(false);
        var numbers = root.AddComponent<ZS_DisplayNumbers>();
        var digit = new GameObject("Digit", typeof(RectTransform));
        digit.transform.SetParent(root.transform, false);
        SetField(numbers, "textPrefab", NewText(digit.transform, ""));
        SetField(numbers, "parent", parent = (RectTransform)root.transform);
        SetField(numbers, "digits", digits);
        SetField(numbers, "lhs", new ZS_DisplayNumbers.DigitObject { colour = Color.grey });
        SetField(numbers, "rhs", new ZS_DisplayNumbers.DigitObject { colour = Color.white });
        root.SetActive(true);
        return numbers;
    }

    internal static Text[] Digits(RectTransform parent) => Enumerable.Range(0, parent.childCount).Select(i => parent.GetChild(i))
        .Where(t => t.gameObject.activeSelf).Select(t => t.GetComponentInChildren<Text>()).ToArray();

    [Test]
    public void NumbersShowLeadingZerosClampAndFadeOnlyTheDigitsThatChange()
    {
        var numbers = NewDigits(3, out RectTransform parent);
        numbers.SetNumbers(7);
        Text[] digits = Digits(parent);
        Assert.That(string.Concat(digits.Select(t => t.text)), Is.EqualTo("007"), "the ones digit is rightmost");
        Assert.That(digits.Select(t => t.color), Is.EqualTo(new[] { Color.grey, Color.grey, Color.white }), "leading zeros in the left style");

        numbers.SetNumbers(1234);
        Assert.That(string.Concat(digits.Select(t => t.text)), Is.EqualTo("999"), "capped at the digits' maximum");
        numbers.SetNumbers(-5);
        Assert.That(string.Concat(digits.Select(t => t.text)), Is.EqualTo("000"));
        numbers.SetNumbers(2.5f, false);
        Assert.That(string.Concat(digits.Select(t => t.text)), Is.EqualTo("000"), "a number that is not whole changes nothing");

        EngineLoop.RunFrames(10);
        numbers.SetNumbers(5);
        Text[] fading = parent.GetComponentsInChildren<Text>().Except(digits).ToArray();
        Assert.That(fading.Select(t => t.text), Is.EqualTo(new[] { "0" }), "only the changed digit leaves a fading copy of its old value");
        Assert.That(fading[0].transform.parent.parent, Is.SameAs(digits[2].transform.parent), "the copy lies over the digit it replaced");
        EngineLoop.RunFrames(3);
        Assert.That(fading[0].color.a, Is.GreaterThan(0f).And.LessThan(1f), "the copy fades");
        EngineLoop.RunFrames(6);
        Assert.That(fading[0].gameObject.activeInHierarchy, Is.False, "the faded copy goes back to the pool");
        int made = parent.GetComponentsInChildren<Text>(true).Length;
        numbers.SetNumbers(6);
        EngineLoop.RunFrames(10);
        Assert.That(parent.GetComponentsInChildren<Text>(true).Length, Is.EqualTo(made), "the next fade reuses a pooled copy");

        numbers.SetInfinity();
        Assert.That(digits.Select(t => t.text), Is.EqualTo(new[] { "", "", "∞" }));
    }

    static (ZS_Health health, ZS_CreateMinimapBlipCharacter creator) NewCharacterWithBlip(ZS_MinimapBlip prefab, Vector3 position)
    {
        var character = new GameObject("Character");
        character.SetActive(false);
        character.transform.position = position;
        var health = character.AddComponent<ZS_Health>();
        var creator = character.AddComponent<ZS_CreateMinimapBlipCharacter>();
        SetField(creator, "prefab", prefab);
        SetField(creator, "colour", Color.red);
        health.SetMaxHealth(100, 100);
        character.SetActive(true);
        return (health, creator);
    }

    static ZS_MinimapBlip NewBlipPrefab()
    {
        var go = new GameObject("Blip");
        go.SetActive(false);
        var sprite = new GameObject("Sprite").AddComponent<SpriteRenderer>();
        sprite.transform.SetParent(go.transform, false);
        sprite.color = new Color(1, 1, 1, 0.2f);
        var blip = go.AddComponent<ZS_MinimapBlip_Test>();
        SetField(blip, "blipRenderer", sprite);
        return blip;
    }

    [Test]
    public void MinimapPinsFarBlipsToItsEdgeAndBlipsLeaveWithTheirCharacter()
    {
        var minimapObject = new GameObject("Minimap", typeof(Camera));
        minimapObject.SetActive(false);
        var minimap = minimapObject.AddComponent<ZS_Minimap>();
        var pulseObject = new GameObject("Pulse", typeof(LineRenderer));
        pulseObject.transform.SetParent(minimapObject.transform, false);
        var pulse = pulseObject.AddComponent<ZS_MinimapPulse>();
        SetField(pulse, "lineRenderer", pulse.GetComponent<LineRenderer>());
        SetField(minimap, "prefabPulse", pulse);
        SetField(minimap, "root", minimapObject.transform);
        SetField(minimap, "scanDistance", 5f);
        SetField(minimap, "pulseDistance", 4f);
        minimapObject.SetActive(true);
        Assert.That(minimapObject.GetComponent<Camera>().orthographicSize, Is.EqualTo(5f), "the camera sees the scan distance");

        ZS_MinimapBlip prefab = NewBlipPrefab();
        var near = NewCharacterWithBlip(prefab, new Vector3(3, 0, 0));
        var far = NewCharacterWithBlip(prefab, new Vector3(30, 0, 40));
        EngineLoop.RunFrames(30);
        ZS_MinimapBlip nearBlip = near.health.GetComponentInChildren<ZS_MinimapBlip>(), farBlip = far.health.GetComponentInChildren<ZS_MinimapBlip>();
        Assert.That(ZS_MinimapBlip.MinimapBlips, Is.EquivalentTo(new[] { nearBlip, farBlip }));
        SpriteRenderer farSprite = farBlip.GetComponentInChildren<SpriteRenderer>();
        Assert.That(farSprite.color, Is.EqualTo(Color.red), "the blip takes the creator's colour, fully opaque");
        Assert.That(farSprite.transform.position.x, Is.EqualTo(3f).Within(1e-4f), "a far blip sits on the edge in its direction");
        Assert.That(farSprite.transform.position.z, Is.EqualTo(4f).Within(1e-4f));
        Assert.That(nearBlip.GetComponentInChildren<SpriteRenderer>().transform.position.x, Is.EqualTo(3f).Within(1e-4f), "a near blip stays on its character");

        ZS_MinimapPulse[] pulses = minimapObject.GetComponentsInChildren<ZS_MinimapPulse>();
        Assert.That(pulses.Length, Is.EqualTo(3), "enough rings to cover the scan distance");
        Assert.That(pulses.Select(p => p.currentScanDistance), Is.EqualTo(new[] { 0.5f, 2.5f, 4f }).Within(0.02f), "rings two seconds apart, held at the pulse distance");

        ZS_IOnLevelIndexChangedHelper.Call(0, 1);
        Assert.That(farSprite.enabled, Is.True, "a character's blip shows on every floor");

        far.health.TakeDamage(null, 200, ZS_Vector3.zero, EDamageType.Unknown);
        Assert.That(ZS_MinimapBlip.MinimapBlips, Is.EqualTo(new[] { nearBlip }), "a dead character's blip leaves the minimap");

        ((ZS_IDisableInterface)near.creator).OnDisable(true);
        Assert.That(nearBlip.gameObject.activeSelf, Is.False);
        Assert.That(ZS_MinimapBlip.MinimapBlips, Is.Empty);
        ((ZS_IDisableInterface)near.creator).OnDisable(false);
        Assert.That(near.health.GetComponentInChildren<ZS_MinimapBlip>(), Is.SameAs(nearBlip), "the blip comes back from the pool");
        Assert.That(ZS_MinimapBlip.MinimapBlips, Is.EqualTo(new[] { nearBlip }));
        Assert.That(TestGame.Errors, Is.Empty, string.Join("\n", TestGame.Errors));
    }

    [Test]
    public void CrosshairTakesTheCursorOptionsClampedAndFallsBackToRed()
    {
        TestGame.Boot();
        var crosshair = new GameObject("Crosshair", typeof(RectTransform)).AddComponent<ZS_UICrosshair2>();
        var image = new GameObject("Image", typeof(RectTransform)).AddComponent<Image>();
        image.transform.SetParent(crosshair.transform, false);
        SetField(crosshair, "targetImage", image);
        OptionsContainer options = GlobalOptionsManager.CurrentOptions;

        options.gameSettings.cursorColour = GameSettings.ECursorColour.Blue;
        options.gameSettings.cursorSize = 5f;
        GlobalOptionsManager.OnOptionsChanged(options, false, false);
        Assert.That(image.color, Is.EqualTo(Color.blue));
        Assert.That(crosshair.transform.localScale, Is.EqualTo(Vector3.one * 3f), "the size is held to its largest");

        options.gameSettings.cursorColour = (GameSettings.ECursorColour)42;
        options.gameSettings.cursorSize = 0f;
        GlobalOptionsManager.OnOptionsChanged(options, false, false);
        Assert.That(image.color, Is.EqualTo(Color.red), "an unknown colour falls back to red");
        Assert.That(crosshair.transform.localScale.x, Is.EqualTo(0.1f).Within(1e-6f), "and never below its smallest");
    }

    [Test]
    public void ScoreTabShowsWhileTheScoreKeyIsHeld()
    {
        // The boot's input, without its intro's change to the main menu.
        ZS_Input.Initialise();
        new GameObject("InputSystem", typeof(ZS_NewInputSystem));
        var hud = new GameObject("ScoreTab", typeof(RectTransform));
        hud.SetActive(false);
        var tab = hud.AddComponent<ZS_ShowStatsTabUI>();
        CanvasGroupTransition panel = NewPanel(hud.transform);
        SetField(tab, "transition", panel);
        hud.SetActive(true);
        new GameObject("ScoreBoardInput").AddComponent<ZS_NewInputSystemRequesterScoreBoard>();
        EngineLoop.RunFrames(30);
        Assert.That(panel.gameObject.activeSelf, Is.False, "hidden until asked for");

        var key = (KeyCode)GlobalOptionsManager.CurrentOptions.controlsSettings[ControlsSettings.ControlType.ShowScore].primary.key;
        Input.SetKey(key, true);
        EngineLoop.RunFrames(30);
        Assert.That(panel.Alpha, Is.EqualTo(1f));
        Input.SetKey(key, false);
        EngineLoop.RunFrames(30);
        Assert.That(panel.gameObject.activeSelf, Is.False, "released, it fades out");
        Assert.That(TestGame.Errors, Is.Empty, string.Join("\n", TestGame.Errors));
    }

    static ZS_TextObjectUI Field(Transform row, string format) => new ZS_TextObjectUI { text = NewText(row, format) };

    /// <summary>The scoreboard with its row, as the level's HUD holds it.</summary>
    static ZS_StatsTabUI NewScoreboard()
    {
        var board = new GameObject("Scoreboard", typeof(RectTransform));
        board.SetActive(false);
        var tab = board.AddComponent<ZS_StatsTabUI>();
        var rowObject = new GameObject("Row", typeof(RectTransform));
        rowObject.transform.SetParent(board.transform, false);
        var row = rowObject.AddComponent<ZS_StatsTabElementUI>();
        SetField(row, "valueTexts", new Text[0]);
        SetField(row, "backgroundImages", new Image[0]);
        SetField(row, "characterImage", row.gameObject.AddComponent<Image>());
        foreach (string name in new[] { "nameElement", "levelElement", "killsElement", "xpElement", "deathsElement", "pingElement" })
            SetField(row, name, Field(row.transform, "{0}"));
        SetField(row, "cashElement", Field(row.transform, "${0}"));
        var kick = new GameObject("Kick", typeof(RectTransform)).AddComponent<Button>();
        kick.transform.SetParent(row.transform, false);
        SetField(row, "kickButton", kick);
        SetField(tab, "playerRowPrefab", row);
        board.SetActive(true);
        return tab;
    }

    static string[] Row(ZS_StatsTabUI tab, int index, string element) => new[] { element }
        .Select(e => ((ZS_TextObjectUI)typeof(ZS_StatsTabElementUI).GetField(e, BindingFlags.Instance | BindingFlags.NonPublic)
            .GetValue(tab.GetComponentsInChildren<ZS_StatsTabElementUI>()[index])).text.text).ToArray();

    [Test]
    public void ScoreboardRowsFillInJoinOrderCloseUpOnLeavingAndColourThePing()
    {
        TestGame.StartSession();
        ZS_GameManagerClient.ConnectedPlayer local = ZS_GameManagerClient.Instance.CurrentPlayer;
        ZS_StatsTabUI tab = NewScoreboard();
        ZS_StatsTabElementUI[] rows = tab.GetComponentsInChildren<ZS_StatsTabElementUI>();
        Assert.That(TestGame.Errors, Is.Empty, string.Join("\n", TestGame.Errors));
        Assert.That(rows.Length, Is.EqualTo(4));
        Assert.That(rows[0].TargetPlayer, Is.SameAs(local), "a player already in the game gets the first row");
        Assert.That(Row(tab, 0, "nameElement")[0], Is.EqualTo(local.connectedPlayer.player.PlayerName));
        Assert.That(Row(tab, 0, "cashElement")[0], Is.EqualTo("$" + local.cash.Value));
        Assert.That(rows[0].GetComponentInChildren<Button>(true).gameObject.activeSelf, Is.False, "no kick button on our own row");
        Assert.That(Row(tab, 1, "killsElement")[0], Is.EqualTo("-"));

        var second = new ZS_GameManagerClient.ConnectedPlayer { connectedPlayer = local.connectedPlayer, killCount = 7 };
        tab.OnPlayerConnectionChanged(second, EPlayerStatus.Connected);
        tab.OnPlayerConnectionChanged(local, EPlayerStatus.Disconnected);
        Assert.That(rows.Select(r => r.TargetPlayer), Is.EqualTo(new[] { second, null, null, null }), "the rows below a leaver move up");
        Assert.That(Row(tab, 0, "killsElement")[0], Is.EqualTo("7"));
        Assert.That(Row(tab, 1, "nameElement")[0], Is.EqualTo("-"));

        var ping = PlatformIntegrationBase.Matchmaking.GetPlayer(local.connectedPlayer.identity);
        Text pingText = ((ZS_TextObjectUI)typeof(ZS_StatsTabElementUI).GetField("pingElement", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(rows[0])).text;
        foreach (var (seconds, shown, colour) in new[] { (0.085f, "85.0ms", Color.green), (0.15f, "150ms", Color.yellow), (0.2f, "200ms", Color.red) })
        {
            ping.pingInfo.lastPing = seconds;
            EngineLoop.RunFrames(3);
            Assert.That((pingText.text, pingText.color), Is.EqualTo((shown, colour)));
        }
    }
}
