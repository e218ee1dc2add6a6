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

    /// <summary>The level's HUD.</summary>
    internal static Transform Hud(string path) => GameObject.Find("HUD(Clone)").transform.Find(path);

    /// <summary>The texts under a part of the HUD that show, the digits' fading copies left out.</summary>
    static string Shown(string path) => string.Concat(Hud(path).GetComponentsInChildren<Text>().Where(t => t.gameObject.activeInHierarchy && t.color.a == 1f).Select(t => t.text));

    static string[] Tasks() => Hud("TaskList").GetComponentsInChildren<Text>().Select(t => t.text).ToArray();

    static KeyCode Key(ControlsSettings.ControlType control) => (KeyCode)GlobalOptionsManager.CurrentOptions.controlsSettings[control].primary.key;

    [Test]
    public void HudShowsTheLocalPlayersHealthAmmoCashAndTasksAsItIsHitFiresAndEarns()
    {
        ZS_PlayerControl player = TestGame.StartSession();
        TestGame.RunUntil(() => player.ItemSelection.GetCurrentWeapon() != null && player.ItemSelection.GetCurrentWeapon().gameObject.activeInHierarchy, "the rifle drawn");
        EngineLoop.RunFrames(2);
        ZS_GameManagerClient.ConnectedPlayer local = ZS_GameManagerClient.Instance.CurrentPlayer;
        Assert.That(Shown("PlayerUI/Health/HealthDigits"), Is.EqualTo("100"));
        Assert.That(Shown("PlayerUI/Ammo/MinMax"), Is.EqualTo("30090"), "a full magazine and the stored ammo");
        Assert.That(Tasks(), Is.EqualTo(new[] { "•Get ready for the first wave" }));

        // Hit by a zombie: the health digits and the red flash.
        player.Health.TakeDamage(null, 25, ZS_Vector3.zero, EDamageType.Unknown);
        EngineLoop.Step();
        Assert.That(Shown("PlayerUI/Health/HealthDigits"), Is.EqualTo("075"));
        Assert.That(Hud("PlayerUI/GettingHit/Indicator").gameObject.activeSelf, "the hit flashes");
        Assert.That(player.transform.Find("HealthBar").GetComponent<Scrollbar>().size, Is.EqualTo(0.75f), "the bar over the player");
        Assert.That(player.transform.Find("NameTag/Name").gameObject.activeSelf, Is.False, "the local player wears no name tag");
        EngineLoop.RunFrames(3);
        Assert.That(Hud("HealthPulse").GetComponent<Image>().color.a, Is.GreaterThan(0f), "the missing health pulses");

        // Firing at the starting zombies until they die: ammo goes, the kills earn cash and score.
        ZS_ZombieController[] zombies = Object.FindObjectsOfType<ZS_ZombieController>().Where(z => !z.Health.IsDead).ToArray();
        Assert.That(zombies.Length, Is.EqualTo(2));
        float cash = local.cash.Value;
        try
        {
            Input.SetKey(Key(ControlsSettings.ControlType.UsePrimary), true);
            foreach (ZS_ZombieController zombie in zombies)
            {
                for (int i = 0; i < 300 && !zombie.Health.IsDead; i++)
                {
                    Input.SetMousePosition(ZS_PlayerCamera.TargetCamera.WorldToScreenPoint(zombie.transform.position + Vector3.up));
                    EngineLoop.Step();
                }
            }
        }
        finally
        {
            Input.ResetInputState();
        }
        EngineLoop.Step();
        Assert.That(zombies.All(z => z.Health.IsDead), "both shot dead");
        var rifle = player.ItemSelection.GetCurrentWeapon().Magazine;
        Assert.That(Shown("PlayerUI/Ammo/MinMax"), Is.EqualTo(rifle.CurrentAmmo.ToString("00") + rifle.StoredAmmo.ToString("000")));
        Assert.That(rifle.CurrentAmmo + rifle.StoredAmmo, Is.LessThan(120), "shots were fired");
        Assert.That(local.cash.Value, Is.GreaterThan(cash));
        Assert.That(Shown("Resources/Cash"), Is.EqualTo(Mathf.FloorToInt(local.cash.Value).ToString()));
        Assert.That(Shown("Resources/Score"), Is.EqualTo(Mathf.FloorToInt((float)local.score).ToString()));
        Assert.That((float)local.score, Is.GreaterThan(0f));

        // The starting zombies dead, the build phase's tasks: the countdown, the ready key the options bind, build and buy.
        Assert.That(ZS_WaveSystemClient.Instance.CurrentWaveState, Is.EqualTo(EWaveState.BuildPhase));
        string[] tasks = Tasks();
        Assert.That(tasks.Skip(1), Is.EqualTo(new[] { "•Press [Y] when ready", "•Build up your base", "•Buy upgrades in the shop" }));
        Assert.That(tasks[0], Does.StartWith("•Next wave in 0:"));
        EngineLoop.RunFrames(61);
        Assert.That(Tasks()[0], Is.Not.EqualTo(tasks[0]), "the countdown runs");
        Assert.That(TestGame.Errors, Is.Empty, string.Join("\n", TestGame.Errors));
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

    [Test]
    public void MinimapFollowsThePlayerWithBlipsForItAndTheZombiesPinningFarOnesToItsEdge()
    {
        ZS_PlayerControl player = TestGame.StartSession();
        ZS_ZombieController[] Living() => Object.FindObjectsOfType<ZS_ZombieController>().Where(z => !z.Health.IsDead).ToArray();
        TestGame.RunUntil(() => Living().Length == 2, "the starting zombies");
        EngineLoop.Step();
        var minimap = Object.FindObjectOfType<ZS_Minimap>();
        Assert.That(minimap.GetComponent<Camera>().orthographicSize, Is.EqualTo(30f), "the camera sees the scan distance");
        Assert.That(minimap.GetComponentsInChildren<ZS_MinimapPulse>().Length, Is.EqualTo(2), "enough rings to cover the scan distance");
        ZS_ZombieController[] zombies = Living();
        ZS_MinimapBlip Blip(Component character) => character.GetComponentInChildren<ZS_MinimapBlip>();
        Assert.That(ZS_MinimapBlip.MinimapBlips, Is.EquivalentTo(zombies.Select(Blip).Append(Blip(player))), "the player's and the starting zombies' blips");
        Assert.That(Blip(player).GetComponentInChildren<SpriteRenderer>().color, Is.EqualTo(Color.green));
        Assert.That(Blip(zombies[0]).GetComponentInChildren<SpriteRenderer>().color, Is.EqualTo(Color.red));

        // The minimap goes with the player: a zombie in reach shows where it is, one beyond is held on the edge.
        player.transform.position = zombies[0].transform.position + new Vector3(-10f, 0f, 0f);
        EngineLoop.RunFrames(2);
        Vector3 centre = minimap.transform.position;
        Assert.That(new Vector2(centre.x, centre.z), Is.EqualTo(new Vector2(player.transform.position.x, player.transform.position.z)));
        Transform near = Blip(zombies[0]).GetComponentInChildren<SpriteRenderer>().transform;
        Assert.That(new Vector2(near.position.x, near.position.z), Is.EqualTo(new Vector2(zombies[0].transform.position.x, zombies[0].transform.position.z)));
        zombies[1].transform.position = player.transform.position + new Vector3(0f, 0f, 56f);
        EngineLoop.RunFrames(2);
        Transform far = Blip(zombies[1]).GetComponentInChildren<SpriteRenderer>().transform;
        // The zombie walks on meanwhile: its blip is on the edge in the direction it is in now.
        Vector3 away = zombies[1].transform.position - player.transform.position;
        Vector2 edge = new Vector2(away.x, away.z).normalized * 28f;
        Assert.That(far.position.z - player.transform.position.z, Is.EqualTo(edge.y).Within(1e-3f), "on the edge in its direction");
        Assert.That(far.position.x - player.transform.position.x, Is.EqualTo(edge.x).Within(1e-3f));

        zombies[0].Health.Remove();
        EngineLoop.Step();
        Assert.That(ZS_MinimapBlip.MinimapBlips, Has.No.Member(Blip(zombies[0])), "a dead zombie's blip leaves the minimap");
        Assert.That(TestGame.Errors, Is.Empty, string.Join("\n", TestGame.Errors));
    }

    [Test]
    public void ChatKeyOpensTheInGameChatAndItsSendKeySendsWhatWasTyped()
    {
        TestGame.StartSession();
        Transform panel = Hud("Chat/Panel");
        var input = Hud("Chat/Panel/Input").GetComponent<InputField>();
        Assert.That(panel.gameObject.activeSelf, Is.False);
        try
        {
            Input.SetKey(Key(ControlsSettings.ControlType.StartChatting), true);
            EngineLoop.Step();
            Input.SetKey(Key(ControlsSettings.ControlType.StartChatting), false);
            EngineLoop.RunFrames(30);
            Assert.That(panel.GetComponent<CanvasGroup>().alpha, Is.EqualTo(1f), "the chat shows");
            Assert.That(input.isFocused, "with the cursor in its field");

            input.text = "hello";
            Input.SetKey(Key(ControlsSettings.ControlType.SendChatMessage), true);
            EngineLoop.Step();
            Input.SetKey(Key(ControlsSettings.ControlType.SendChatMessage), false);
            EngineLoop.RunFrames(5);
        }
        finally
        {
            Input.ResetInputState();
        }
        var messages = Hud("Chat/Panel/Messages").GetComponentsInChildren<ZS_HostRoom_ChatMessage>().Where(m => m.gameObject.activeSelf).ToArray();
        Assert.That(messages.Length, Is.EqualTo(1), "sent once, received back from the lobby");
        Assert.That(messages[0].GetComponentsInChildren<Text>().Select(t => t.text), Is.EqualTo(new[] { PlatformIntegration.Instance.GetPlayerName(), "hello" }));
        Assert.That(input.isFocused, Is.False, "sending lets go of the field");
        Assert.That(input.text, Is.Empty);
        Assert.That(TestGame.Errors, Is.Empty, string.Join("\n", TestGame.Errors));
    }

    [Test]
    public void GameOverShowsTheXPBarOfTheClassesCurrentLevel()
    {
        ZS_PlayerControl player = TestGame.StartSession();
        // 150 XP from earlier games: level 2 shown (100 for the first), 50 of the 200 the second level needs.
        ZS_SkillContainerInterface skills = ZS_ServerManagment.Instance.GetSkillContainer(PlatformIntegrationBase.Matchmaking.CurrentPlayerIdentity, true);
        skills.Container.XPGained(skills.ClassID, 150f);
        player.Health.Remove();
        EngineLoop.RunFrames(2);
        Transform xp = Hud("GameOver/Panel/XP");
        Assert.That(xp.gameObject.activeInHierarchy, "the game over screen holds the XP panel");
        Assert.That(xp.Find("XP").GetComponent<Text>().text, Is.EqualTo("50/200"));
        Assert.That(xp.Find("Bar").GetComponent<Scrollbar>().size, Is.EqualTo(0.25f).Within(1e-5f));
        Assert.That(xp.GetComponentsInChildren<Text>().Where(t => t.name.StartsWith("Level")).Select(t => t.text), Is.EqualTo(new[] { "2" }));
        Assert.That(TestGame.Errors, Is.Empty, string.Join("\n", TestGame.Errors));
    }

    [Test]
    public void CrosshairTakesTheCursorOptionsClampedAndFallsBackToRed()
    {
        ZS_PlayerControl player = TestGame.StartSession();
        // The aiming crosshair of the player's requester, shown while the mouse is on something to aim at.
        TestGame.RunUntil(() => Object.FindObjectOfType<ZS_ZombieController>() != null, "a starting zombie");
        for (int i = 0; i < 10; i++)
        {
            Input.SetMousePosition(ZS_PlayerCamera.TargetCamera.WorldToScreenPoint(Object.FindObjectOfType<ZS_ZombieController>().transform.position + Vector3.up));
            EngineLoop.Step();
        }
        var crosshair = Object.FindObjectOfType<ZS_UICrosshair2>();
        var image = crosshair.GetComponent<Image>();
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

    static string Row(ZS_StatsTabUI tab, int index, string element) =>
        ((ZS_TextObjectUI)typeof(ZS_StatsTabElementUI).GetField(element, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(tab.GetComponentsInChildren<ZS_StatsTabElementUI>()[index])).text.text;

    [Test]
    public void ScoreKeyHoldsTheScoreboardOpenWithThePlayersInJoinOrderAndTheirPing()
    {
        TestGame.StartSession();
        ZS_GameManagerClient.ConnectedPlayer local = ZS_GameManagerClient.Instance.CurrentPlayer;
        Transform panel = Hud("ScoreTab/Panel");
        EngineLoop.RunFrames(30);
        Assert.That(panel.gameObject.activeSelf, Is.False, "hidden until asked for");
        try
        {
            Input.SetKey(Key(ControlsSettings.ControlType.ShowScore), true);
            EngineLoop.RunFrames(30);
            Assert.That(panel.GetComponent<CanvasGroup>().alpha, Is.EqualTo(1f), "shown while the key is held");
            var tab = panel.GetComponentInChildren<ZS_StatsTabUI>();
            ZS_StatsTabElementUI[] rows = tab.GetComponentsInChildren<ZS_StatsTabElementUI>();
            Assert.That(rows.Length, Is.EqualTo(4));
            Assert.That(rows[0].TargetPlayer, Is.SameAs(local), "a player already in the game gets the first row");
            Assert.That(Row(tab, 0, "nameElement"), Is.EqualTo(local.connectedPlayer.player.PlayerName));
            Assert.That(Row(tab, 0, "cashElement"), Is.EqualTo(local.cash.Value.ToString()));
            Assert.That(rows[0].GetComponentInChildren<Button>(true).gameObject.activeSelf, Is.False, "no kick button on our own row");
            Assert.That(Row(tab, 1, "killsElement"), Is.EqualTo("-"));

            // A second player joining and the first leaving, as the game manager reports them.
            var second = new ZS_GameManagerClient.ConnectedPlayer { connectedPlayer = local.connectedPlayer, killCount = 7 };
            tab.OnPlayerConnectionChanged(second, EPlayerStatus.Connected);
            tab.OnPlayerConnectionChanged(local, EPlayerStatus.Disconnected);
            Assert.That(rows.Select(r => r.TargetPlayer), Is.EqualTo(new[] { second, null, null, null }), "the rows below a leaver move up");
            Assert.That(Row(tab, 0, "killsElement"), Is.EqualTo("7"));
            Assert.That(Row(tab, 1, "nameElement"), Is.EqualTo("-"));

            var ping = PlatformIntegrationBase.Matchmaking.GetPlayer(local.connectedPlayer.identity);
            Text pingText = ((ZS_TextObjectUI)typeof(ZS_StatsTabElementUI).GetField("pingElement", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(rows[0])).text;
            foreach (var (seconds, shown, colour) in new[] { (0.085f, "85.0ms", Color.green), (0.15f, "150ms", Color.yellow), (0.2f, "200ms", Color.red) })
            {
                ping.pingInfo.lastPing = seconds;
                EngineLoop.RunFrames(3);
                Assert.That((pingText.text, pingText.color), Is.EqualTo((shown, colour)));
            }

            Input.SetKey(Key(ControlsSettings.ControlType.ShowScore), false);
            EngineLoop.RunFrames(30);
            Assert.That(panel.gameObject.activeSelf, Is.False, "released, it fades out");
        }
        finally
        {
            Input.ResetInputState();
        }
        Assert.That(TestGame.Errors, Is.Empty, string.Join("\n", TestGame.Errors));
    }
}
