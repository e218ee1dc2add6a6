/*
 * Checks what the level's HUD shows while a solo session plays: health digits and their fading
 * copies, ammo, cash, tasks, the inventory bar, the team and score panels, the countdown,
 * tooltips, prompts, the minimap, chat, the crosshair, the game-over XP panel and untranslated
 * keys. Tests read the HUD through path lookups under the HUD clone, and Shown, Tasks and Digits
 * turn what is visible into strings or text arrays to compare. Input comes from simulated keys and
 * mouse positions, with keys resolved through Key from the current options. SetUp resets the test
 * game before each test, and TearDown clears simulated input so a held key cannot leak into the
 * next test.
 */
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

    /// <summary>The level's HUD.</summary>
    internal static Transform Hud(string path) => GameObject.Find("HUD(Clone)").transform.Find(path);

    /// <summary>The texts under a part of the HUD that show, the digits' fading copies left out.</summary>
    static string Shown(string path) => string.Concat(Hud(path).GetComponentsInChildren<Text>().Where(t => t.gameObject.activeInHierarchy && t.color.a == 1f).Select(t => t.text));

    /// <summary>
    /// All texts under the task list are taken, active or not, in hierarchy order.
    /// </summary>
    static string[] Tasks() => Hud("TaskList").GetComponentsInChildren<Text>().Select(t => t.text).ToArray();

    /// <summary>
    /// Only the primary binding is read, and its key code is cast to KeyCode; a control with no
    /// primary binding would not be handled.
    /// </summary>
    static KeyCode Key(ControlsSettings.ControlType control) => (KeyCode)GlobalOptionsManager.CurrentOptions.controlsSettings[control].primary.key;

    [Test]
    public void HudShowsTheLocalPlayersHealthAmmoCashAndTasksAsItIsHitFiresAndEarns()
    {
        ZS_PlayerControl player = TestGame.StartSession();
        // The HUD is checked only once the current weapon exists and is active, so the ammo
        // display has a weapon to read.
        TestGame.RunUntil(() => player.ItemSelection.GetCurrentWeapon() != null && player.ItemSelection.GetCurrentWeapon().gameObject.activeInHierarchy, "the rifle drawn");
        EngineLoop.RunFrames(2);
        ZS_GameManagerClient.ConnectedPlayer local = ZS_GameManagerClient.Instance.CurrentPlayer;
        Assert.That(Shown("PlayerUI/Health/HealthDigits"), Is.EqualTo("100"));
        // The text joins the magazine, formatted "00", with the stored ammo, formatted "000": 30
        // and 90 give "30" + "090".
        Assert.That(Shown("PlayerUI/Ammo/MinMax"), Is.EqualTo("30090"), "a full magazine and the stored ammo");
        Assert.That(Tasks(), Is.EqualTo(new[] { "•Get ready for the first wave" }));
        Assert.That(Shown("Resources/Cash"), Is.EqualTo("500"), "the starting cash, alone as with others");

        // Hit by a zombie: the health digits and the red flash.
        player.Health.TakeDamage(null, 25, ZS_Vector3.zero, EDamageType.Unknown);
        EngineLoop.Step();
        Assert.That(Shown("PlayerUI/Health/HealthDigits"), Is.EqualTo("075"));
        // The digits that changed leave fading copies of their old values, pooled again once faded.
        RectTransform health = (RectTransform)Hud("PlayerUI/Health/HealthDigits");
        // The active digit texts are taken before any fading copy exists, so Fading can find the
        // copies as every text that is not one of them.
        Text[] digits = Digits(health);
        Text[] Fading() => health.GetComponentsInChildren<Text>().Except(digits).ToArray();
        // Going from "100" to "075" changes all three digits, so the old 1, 0 and 0 each leave a
        // copy.
        Assert.That(Fading().Select(t => t.text), Is.EquivalentTo(new[] { "1", "0", "0" }));
        EngineLoop.RunFrames(10);
        Assert.That(Fading(), Is.Empty, "faded and pooled");
        // A further 5 takes 75 to 70: "075" becomes "070", so only the last digit changes and only
        // its old "5" fades.
        player.Health.TakeDamage(null, 5, ZS_Vector3.zero, EDamageType.Unknown);
        EngineLoop.Step();
        Assert.That(Fading().Select(t => t.text), Is.EqualTo(new[] { "5" }), "only the changed digit fades");
        // The copy sits two levels below the slot that holds the third digit, so it fades over
        // that same spot.
        Assert.That(Fading()[0].transform.parent.parent, Is.SameAs(digits[2].transform.parent), "over the digit it replaced");
        Assert.That(Hud("PlayerUI/GettingHit/Indicator").gameObject.activeSelf, "the hit flashes");
        // At 70 health out of 100, the bar over the player is sized 0.70.
        Assert.That(player.transform.Find("HealthBar").GetComponent<Scrollbar>().size, Is.EqualTo(0.70f), "the bar over the player");
        Assert.That(player.transform.Find("NameTag/Name").gameObject.activeSelf, Is.False, "the local player wears no name tag");
        EngineLoop.RunFrames(3);
        Assert.That(Hud("HealthPulse").GetComponent<Image>().color.a, Is.GreaterThan(0f), "the missing health pulses");

        // Firing at the starting zombies until they die: ammo goes, the kills earn cash and score.
        ZS_ZombieController[] zombies = Object.FindObjectsOfType<ZS_ZombieController>().Where(z => !z.Health.IsDead).ToArray();
        Assert.That(zombies.Length, Is.EqualTo(2));
        float cash = local.cash.Value;
        // The finally block releases the fire key even if the loop throws.
        try
        {
            Input.SetKey(Key(ControlsSettings.ControlType.UsePrimary), true);
            foreach (ZS_ZombieController zombie in zombies)
            {
                // Each zombie gets at most 300 frames; the mouse is re-aimed one unit above it on
                // every frame because it keeps moving.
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
        // One more frame lets the HUD catch up with the last kill.
        EngineLoop.Step();
        Assert.That(zombies.All(z => z.Health.IsDead), "both shot dead");
        var rifle = player.ItemSelection.GetCurrentWeapon().Magazine;
        Assert.That(Shown("PlayerUI/Ammo/MinMax"), Is.EqualTo(rifle.CurrentAmmo.ToString("00") + rifle.StoredAmmo.ToString("000")));
        // The starting total was 30 + 90 = 120, so any shot fired leaves less.
        Assert.That(rifle.CurrentAmmo + rifle.StoredAmmo, Is.LessThan(120), "shots were fired");
        Assert.That(local.cash.Value, Is.GreaterThan(cash));
        // Cash and score are shown floored to whole numbers.
        Assert.That(Shown("Resources/Cash"), Is.EqualTo(Mathf.FloorToInt(local.cash.Value).ToString()));
        Assert.That(Shown("Resources/Score"), Is.EqualTo(Mathf.FloorToInt((float)local.score).ToString()));
        Assert.That((float)local.score, Is.GreaterThan(0f));

        // The starting zombies dead, the build phase's tasks: the countdown, the ready key the options bind, build and buy.
        Assert.That(ZS_WaveSystemClient.Instance.CurrentWaveState, Is.EqualTo(EWaveState.BuildPhase));
        string[] tasks = Tasks();
        Assert.That(tasks.Skip(1), Is.EqualTo(new[] { "•Press [Y] when ready", "•Build up your base", "•Buy upgrades in the shop" }));
        // The countdown starts with "0:", so it is under a minute when the build phase begins.
        Assert.That(tasks[0], Does.StartWith("•Next wave in 0:"));
        // Sixty-one frames are enough for the countdown text to change.
        EngineLoop.RunFrames(61);
        Assert.That(Tasks()[0], Is.Not.EqualTo(tasks[0]), "the countdown runs");
        Assert.That(TestGame.Errors, Is.Empty, string.Join("\n", TestGame.Errors));
    }

    static Color SlotColour(string slot) => Hud("PlayerUI/Inventory/" + slot).GetComponent<Image>().color;

    /// <summary>The frames, of those run until the wave starts, in which the countdown's beep started.</summary>
    static int BeepsUntilTheWave()
    {
        // The countdown sound is the first clip of the WaveCountdownSound collection.
        AudioClip beep = Resources.Load<AudioCollection>("GameControllers/WaveCountdownSound")[0];
        int beeps = 0;
        // At most 600 frames are stepped, and the loop stops as soon as the wave phase starts, so
        // the count covers only the countdown.
        for (int i = 0; i < 600 && ZS_WaveSystemClient.Instance.CurrentWaveState != EWaveState.WavePhase; i++)
        {
            EngineLoop.Step();
            // The UI sound manager is looked up again on every frame, and each of its sources that
            // is playing the beep clip adds one to the count.
            beeps += Object.FindObjectOfType<ZS_UISoundManager>().GetComponentsInChildren<AudioSource>().Count(a => a.clip == beep && a.isPlaying);
        }
        return beeps;
    }

    [Test]
    public void HudPanelsShowTheInventoryTheTeamTheWaveRewardTheCountdownAndTheClearedWave()
    {
        ZS_PlayerControl player = TestGame.StartSession();
        // Ten frames let the inventory bar fill in after the session starts.
        EngineLoop.RunFrames(10);
        // The bar's three weapon slots, numbered, the drawn second one bright; no grenade is held.
        Assert.That(Enumerable.Range(0, 3).Select(i => Hud("PlayerUI/Inventory/Slot" + i + "/Index").GetComponent<Text>().text), Is.EqualTo(new[] { ".1", ".2", ".3" }));
        // Only the first two slot images are enabled, one for each weapon held.
        Assert.That(Enumerable.Range(0, 3).Select(i => Hud("PlayerUI/Inventory/Slot" + i).GetComponent<Image>().enabled), Is.EqualTo(new[] { true, true, false }), "two weapons held");
        Assert.That(Hud("PlayerUI/Inventory/Grenade").GetComponent<Image>().enabled, Is.False);
        Assert.That(SlotColour("Slot1"), Is.EqualTo(Color.white));
        // EquipPistol draws the weapon in the first slot, which then turns white while the second
        // dims.
        TestGame.Press(ControlsSettings.ControlType.EquipPistol);
        TestGame.RunUntil(() => SlotColour("Slot0") == Color.white, "the first slot marked");
        Assert.That(SlotColour("Slot1"), Is.EqualTo(Color.grey));

        // Over the player, the local player's marker.
        Assert.That(player.transform.Find("Icon/Local").gameObject.activeSelf && !player.transform.Find("Icon/Other").gameObject.activeSelf);

        // The team panel: the player's row with his cash, not ready, and his health bar falling as he is hit.
        Transform row = Hud("CashTab/Panel/Main");
        // The row reads the player's platform name followed by ": $500", the starting cash.
        Assert.That(row.Find("Cash").GetComponent<Text>().text, Is.EqualTo(PlatformIntegration.Instance.GetPlayerName() + ": $500"));
        Assert.That(row.Find("State").gameObject.activeSelf, Is.False);
        player.Health.TakeDamage(null, 25, ZS_Vector3.zero, EDamageType.Unknown);
        // This is checked with no frame stepped, so the bar is resized at the moment of the hit:
        // 75 of 100 gives 0.75.
        Assert.That(row.Find("Health").GetComponent<Scrollbar>().size, Is.EqualTo(0.75f), "at the hit");

        // The wave cleared: its banner, the cash reward; ready, the countdown beeps down to the wave.
        BuildModeTests.ToBuildPhase();
        Assert.That(Hud("WaveCluster/WaveCleared").gameObject.activeSelf, "the wave-cleared banner");
        Assert.That(Hud("WaveInformation/Panel").GetComponentsInChildren<Text>().Select(t => t.text), Is.EqualTo(new[] { "+$100 for surviving the wave" }));
        // Readying switches the wave state straight to StartingWavePhase.
        TestGame.Press(ControlsSettings.ControlType.ReadyPlayer);
        Assert.That(row.Find("State").gameObject.activeSelf, "marked ready");
        Assert.That(ZS_WaveSystemClient.Instance.CurrentWaveState, Is.EqualTo(EWaveState.StartingWavePhase));
        EngineLoop.RunFrames(15);
        Assert.That(Hud("WaveStuff/Timer").GetComponent<CanvasGroup>().alpha, Is.EqualTo(1f), "the big countdown");
        // Fifteen frames after ready, the big countdown already shows 4 seconds.
        Assert.That(Hud("WaveStuff/Timer/Seconds").GetComponent<Text>().text, Is.EqualTo("4"));
        // The count runs until the wave phase and must come to exactly four, one for each second
        // shown.
        Assert.That(BeepsUntilTheWave(), Is.EqualTo(4), "at 4, 3, 2 and 1 seconds");
        Assert.That(TestGame.Errors, Is.Empty, string.Join("\n", TestGame.Errors));
    }

    [Test]
    public void BerserkLearnedInTheSkillTreeShowsItsIconAndTintWhenUsedAndItsCooldownGreysTheIcon()
    {
        MainMenuTests.BootToMenu();
        TestGame.Click("MainMenuGroup/SkillTree");
        EngineLoop.Step();
        // GiveXP provides enough XP to buy the skill at grid element_0_4, which is then bought and
        // the tree closed.
        TestGame.Click("SkillTreeGroup/Section/GiveXP");
        TestGame.Click(TestGame.MenuObject("SkillTreeGroup/Section/Grid/element_0_4"));
        TestGame.Click("SkillTreeGroup/Description/BuyActive/Buy");
        TestGame.Click("SkillTreeGroup/Back");
        // The main menu shows again before Solo is pressed.
        EngineLoop.RunFrames(120);
        // TestGame.Play starts the solo game from the menu, this time with the learned skill.
        ZS_PlayerControl player = TestGame.Play();
        Image icon = Hud("PlayerUI/UltiIcon/Active").GetComponent<Image>(), tint = Hud("PlayerUI/UltiTint").GetComponent<Image>();
        // The finally block resets the skill manager so the learned skill does not carry over into
        // later tests.
        try
        {
            EngineLoop.Step();
            // Before use, the icon is active and full.
            Assert.That(icon.gameObject.activeSelf && icon.fillAmount == 1f, "ready");
            Assert.That(icon.sprite, Is.SameAs(player.BerserkSkill.SpriteUnlocked));
            // Berserk starts as a hit takes the armoured player's health to its limit (the armour takes 50 of the 130).
            PlayerSessionTests.BuyArmour();
            player.Health.TakeDamage(null, 130, ZS_Vector3.zero, EDamageType.Unknown);
            Assert.That(player.BerserkCooldown.CurrentState, Is.EqualTo(ZS_PlayerControl.SkillCooldown.EState.Enabled));
            EngineLoop.RunFrames(60);
            Assert.That(tint.color.a, Is.GreaterThan(0f), "the red tint blinks");
            Assert.That(tint.color.r, Is.EqualTo(1f));
            // While berserk lasts, the icon's fill is strictly between empty and full.
            Assert.That(icon.fillAmount, Is.LessThan(1f).And.GreaterThan(0f), "draining while it lasts");
            TestGame.RunUntil(() => player.BerserkCooldown.CurrentState == ZS_PlayerControl.SkillCooldown.EState.Cooldown, "berserk's time over");
            EngineLoop.RunFrames(60);
            // Sixty frames into the cooldown the icon has refilled less than a tenth of the way.
            Assert.That(icon.fillAmount, Is.LessThan(0.1f), "refilling from empty in its cooldown");
            Assert.That(tint.color.a, Is.EqualTo(0f), "the tint gone");
        }
        finally
        {
            ZS_SkillManager.Reset();
        }
        Assert.That(TestGame.Errors, Is.Empty, string.Join("\n", TestGame.Errors));
    }

    /// <summary>
    /// Returns, in child order, the first Text under each active child, so the order is the order
    /// of the digit slots.
    /// </summary>
    internal static Text[] Digits(RectTransform parent) => Enumerable.Range(0, parent.childCount).Select(i => parent.GetChild(i))
        .Where(t => t.gameObject.activeSelf).Select(t => t.GetComponentInChildren<Text>()).ToArray();

    static void Hover(Transform target, Vector3 mouse, bool enter)
    {
        // The mouse is moved before the event is sent, because the tooltip is placed at the mouse
        // position.
        Input.SetMousePosition(mouse);
        if (enter)
            ExecuteEvents.Execute(target.gameObject, new PointerEventData(EventSystem.current), ExecuteEvents.pointerEnterHandler);
        else
            ExecuteEvents.Execute(target.gameObject, new PointerEventData(EventSystem.current), ExecuteEvents.pointerExitHandler);
    }

    [Test]
    public void BuildModesExtraButtonsShowTheTooltipAtTheMouseWhileAnyIsHoveredAndLetGoAsBuildModeCloses()
    {
        TestGame.StartSession();
        BuildModeTests.ToBuildPhase();
        // Build mode can only be toggled in the build phase, which ToBuildPhase reaches first.
        TestGame.Press(ControlsSettings.ControlType.ToggleBuildMode);
        EngineLoop.RunFrames(30);
        var manager = Object.FindObjectOfType<ZS_TooltipManager>();
        Transform panel = manager.transform.Find("Panel");
        Text text = panel.GetComponent<Text>();
        Assert.That(panel.gameObject.activeSelf, Is.False, "the tooltip starts hidden");

        Transform screen = BuildModeTests.Screen;
        Hover(screen.Find("Build/RepairAll"), new Vector3(100, 200, 0), true);
        EngineLoop.RunFrames(30);
        Assert.That(panel.gameObject.activeSelf, "shown");
        // Nothing is damaged yet, so the repair-all cost is $0.
        Assert.That(text.text, Is.EqualTo("Repair all: $0"), "the repair-all cost in its text");
        Rect canvas = ((RectTransform)manager.GetComponentInParent<CanvasScaler>().transform).rect;
        // The panel sits 15 pixels above the mouse, scaled from screen pixels to canvas units;
        // with a canvas as wide and as tall as the screen this is exactly (100, 215).
        Assert.That(((RectTransform)panel).anchoredPosition, Is.EqualTo(new Vector2(100 * canvas.width / Screen.width, 215 * canvas.height / Screen.height)), "the mouse point, 15 up, in the canvas's units");

        // Sell is entered without exiting RepairAll first, so both count as hovered.
        Hover(screen.Find("Build/Sell"), new Vector3(300, 300, 0), true);
        // While both are hovered, the text comes from the button entered last.
        Assert.That(text.text, Is.EqualTo(LocalisationManager.GetLocalisationParsed("BUILDMODE.SELL")), "the last hovered button's text");
        Hover(screen.Find("Build/Sell"), new Vector3(300, 300, 0), false);
        EngineLoop.RunFrames(30);
        // Exiting only Sell does not hide the tooltip while RepairAll has not been exited.
        Assert.That(panel.gameObject.activeSelf, Is.True, "the repair-all button still holds the tooltip");

        // Leaving build mode hides the hovered button, which lets go of the tooltip.
        TestGame.Press(ControlsSettings.ControlType.ToggleBuildMode);
        EngineLoop.RunFrames(30);
        Assert.That(panel.gameObject.activeSelf, Is.False, "it fades out");
        Assert.That(TestGame.Errors, Is.Empty, string.Join("\n", TestGame.Errors));
    }

    [Test]
    public void PromptShowsTheAimedUsableBuildingWithTheInteractKeyAndFadesWhenTheAimLeaves()
    {
        ZS_PlayerControl player = TestGame.StartSession();
        // A magazine fired off and reloaded: an ammo box has something to refill.
        BuildModeTests.ToBuildPhase();
        // After 125 frames the build phase has settled and the player can fire.
        EngineLoop.RunFrames(125);
        var rifle = player.ItemSelection.GetCurrentWeapon();
        BuildModeTests.Aim(player.transform.position + new Vector3(0, 0, 6));
        Input.SetKey(Key(ControlsSettings.ControlType.UsePrimary), true);
        // Firing until the magazine is empty, then reloading, leaves an ammo box something to
        // refill.
        TestGame.RunUntil(() => rifle.Magazine.CurrentAmmo == 0, "the magazine fired off");
        Input.SetKey(Key(ControlsSettings.ControlType.UsePrimary), false);
        TestGame.Press(ControlsSettings.ControlType.Reload);
        TestGame.RunUntil(() => !rifle.Magazine.IsReloading, "the reload");
        TestGame.Press(ControlsSettings.ControlType.ToggleBuildMode);
        BuildModeTests.ClickIcon(Resources.Load<ZS_Placement>("Buildings/AmmoBoxPlacement"));
        EngineLoop.RunFrames(30);
        // The box is placed 1.5 units east and 1 unit north of the player, and is then looked up
        // again at that same spot.
        Vector3 spot = player.transform.position + new Vector3(1.5f, 0, 1f);
        BuildModeTests.ClickAt(spot);
        TestGame.Press(ControlsSettings.ControlType.ToggleBuildMode);
        EngineLoop.RunFrames(30);
        var box = ZS_BuildingManager.GetBuildingAtPosition((ZS_Vector3)spot);

        var prompt = Object.FindObjectOfType<ZS_PromptDisplay>();
        var fade = prompt.GetComponent<CanvasGroupTransition>();
        // Rows are the active children whose names start with "Bottom"; an inactive one is the
        // template and is left out.
        string[] Rows() => prompt.transform.Cast<Transform>().Where(t => t.name.StartsWith("Bottom") && t.gameObject.activeSelf).Select(t => t.GetComponentInChildren<Text>().text).ToArray();
        Assert.That(fade.Alpha, Is.EqualTo(0f), "nothing aimed at, no prompt");
        BuildModeTests.Aim(box.transform.position + new Vector3(0, 0.5f, 0));
        EngineLoop.RunFrames(30);
        Assert.That(fade.Alpha, Is.EqualTo(1f), "the prompt fades in");
        Assert.That(prompt.transform.Find("Primary").GetComponent<Text>().text, Is.EqualTo(box.BuildingName));
        // The row names the interact key through KeyCode's ToString.
        Assert.That(Rows(), Is.EqualTo(new[] { "Press " + Key(ControlsSettings.ControlType.Interact) + " to use" }), "one row with the interact key");
        Assert.That(prompt.transform.Find("Icon").GetComponent<Image>().enabled, Is.EqualTo(box.GetPreviewSprite != null), "the icon shows only with a sprite");

        BuildModeTests.Aim(player.transform.position + new Vector3(0, 0, -6));
        EngineLoop.RunFrames(30);
        Assert.That(fade.Alpha, Is.EqualTo(0f), "and out as the aim leaves");
        BuildModeTests.Aim(box.transform.position + new Vector3(0, 0.5f, 0));
        EngineLoop.RunFrames(2);
        Assert.That(Rows(), Has.Length.EqualTo(1));
        // Aiming away and back again reuses the single row instead of adding more: the template
        // plus one row is two children.
        Assert.That(prompt.transform.Cast<Transform>().Count(t => t.name.StartsWith("Bottom")), Is.EqualTo(2), "the template and one row, reused");
        Assert.That(TestGame.Errors, Is.Empty, string.Join("\n", TestGame.Errors));
    }

    [Test]
    public void MinimapFollowsThePlayerWithBlipsForItAndTheZombiesPinningFarOnesToItsEdge()
    {
        ZS_PlayerControl player = TestGame.StartSession();
        ZS_ZombieController[] Living() => Object.FindObjectsOfType<ZS_ZombieController>().Where(z => !z.Health.IsDead).ToArray();
        // The minimap is checked only once both starting zombies are alive.
        TestGame.RunUntil(() => Living().Length == 2, "the starting zombies");
        EngineLoop.Step();
        var minimap = Object.FindObjectOfType<ZS_Minimap>();
        Assert.That(minimap.GetComponent<Camera>().orthographicSize, Is.EqualTo(30f), "the camera sees the scan distance");
        // Two pulse rings are expected for a scan distance of 30.
        Assert.That(minimap.GetComponentsInChildren<ZS_MinimapPulse>().Length, Is.EqualTo(2), "enough rings to cover the scan distance");
        ZS_ZombieController[] zombies = Living();
        ZS_MinimapBlip Blip(Component character) => character.GetComponentInChildren<ZS_MinimapBlip>();
        // A building's blip stands under the minimap's common parent: the level's initial building has one.
        Assert.That(ZS_MinimapBlip.MinimapBlips, Is.EquivalentTo(zombies.Select(Blip).Append(Blip(player)).Concat(ZS_MinimapBlip.CommonParent.GetComponentsInChildren<ZS_MinimapBlip>())), "the player's, the starting zombies' and the level's initial building's blips");
        Assert.That(Blip(player).GetComponentInChildren<SpriteRenderer>().color, Is.EqualTo(Color.green));
        Assert.That(Blip(zombies[0]).GetComponentInChildren<SpriteRenderer>().color, Is.EqualTo(Color.red));

        // The minimap goes with the player: a zombie in reach shows where it is, one beyond is held on the edge.
        player.transform.position = zombies[0].transform.position + new Vector3(-10f, 0f, 0f);
        EngineLoop.RunFrames(2);
        Vector3 centre = minimap.transform.position;
        // The minimap is centred on the player in x and z.
        Assert.That(new Vector2(centre.x, centre.z), Is.EqualTo(new Vector2(player.transform.position.x, player.transform.position.z)));
        Transform near = Blip(zombies[0]).GetComponentInChildren<SpriteRenderer>().transform;
        Assert.That(new Vector2(near.position.x, near.position.z), Is.EqualTo(new Vector2(zombies[0].transform.position.x, zombies[0].transform.position.z)));
        // Putting the second zombie 56 units north places it beyond the minimap's reach.
        zombies[1].transform.position = player.transform.position + new Vector3(0f, 0f, 56f);
        EngineLoop.RunFrames(2);
        Transform far = Blip(zombies[1]).GetComponentInChildren<SpriteRenderer>().transform;
        // The zombie walks on meanwhile: its blip is on the edge in the direction it is in now.
        Vector3 away = zombies[1].transform.position - player.transform.position;
        // The edge lies 28 units out along the zombie's current direction; a zombie due north
        // gives (0, 28).
        Vector2 edge = new Vector2(away.x, away.z).normalized * 28f;
        Assert.That(far.position.z - player.transform.position.z, Is.EqualTo(edge.y).Within(1e-3f), "on the edge in its direction");
        Assert.That(far.position.x - player.transform.position.x, Is.EqualTo(edge.x).Within(1e-3f));

        zombies[0].Health.Remove();
        EngineLoop.Step();
        // Once dead, the zombie's blip is no longer in the static MinimapBlips set.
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
            // Pressing the key and releasing it after one frame makes a single press.
            Input.SetKey(Key(ControlsSettings.ControlType.StartChatting), true);
            EngineLoop.Step();
            Input.SetKey(Key(ControlsSettings.ControlType.StartChatting), false);
            EngineLoop.RunFrames(30);
            Assert.That(panel.GetComponent<CanvasGroup>().alpha, Is.EqualTo(1f), "the chat shows");
            Assert.That(input.isFocused, "with the cursor in its field");

            // The text is set directly instead of being typed.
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
        // Exactly one active message means it was shown once, as the lobby sent it back.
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
        // The 150 XP are given to the class's container before the death.
        skills.Container.XPGained(skills.ClassID, 150f);
        player.Health.Remove();
        EngineLoop.RunFrames(2);
        Transform xp = Hud("GameOver/Panel/XP");
        Assert.That(xp.gameObject.activeInHierarchy, "the game over screen holds the XP panel");
        Assert.That(xp.Find("XP").GetComponent<Text>().text, Is.EqualTo("50/200"));
        // 50 of 200 fills a quarter of the bar.
        Assert.That(xp.Find("Bar").GetComponent<Scrollbar>().size, Is.EqualTo(0.25f).Within(1e-5f));
        // Only the texts whose names start with "Level" are checked, and a single one shows "2".
        Assert.That(xp.GetComponentsInChildren<Text>().Where(t => t.name.StartsWith("Level")).Select(t => t.text), Is.EqualTo(new[] { "2" }));
        Assert.That(TestGame.Errors, Is.Empty, string.Join("\n", TestGame.Errors));
    }

    [Test]
    public void CrosshairTakesTheCursorOptionsClampedAndFallsBackToRed()
    {
        ZS_PlayerControl player = TestGame.StartSession();
        // The aiming crosshair of the player's requester, shown while the mouse is on something to aim at.
        TestGame.RunUntil(() => Object.FindObjectOfType<ZS_ZombieController>() != null, "a starting zombie");
        // Ten frames aiming at a zombie keep the crosshair showing.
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
        // The changed options take effect only once OnOptionsChanged is called.
        GlobalOptionsManager.OnOptionsChanged(options, false, false);
        Assert.That(image.color, Is.EqualTo(Color.blue));
        // A size of 5 is clamped to the largest allowed, a scale of 3.
        Assert.That(crosshair.transform.localScale, Is.EqualTo(Vector3.one * 3f), "the size is held to its largest");

        // 42 is not one of the named colours.
        options.gameSettings.cursorColour = (GameSettings.ECursorColour)42;
        options.gameSettings.cursorSize = 0f;
        GlobalOptionsManager.OnOptionsChanged(options, false, false);
        Assert.That(image.color, Is.EqualTo(Color.red), "an unknown colour falls back to red");
        // A size of 0 is raised to the smallest allowed, a scale of 0.1.
        Assert.That(crosshair.transform.localScale.x, Is.EqualTo(0.1f).Within(1e-6f), "and never below its smallest");
    }

    /// <summary>
    /// Reads the named private ZS_TextObjectUI field of the row at that index by reflection and
    /// returns the text of its Text.
    /// </summary>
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
            // The scoreboard shows only while the key is held, so it stays down until it is
            // released below.
            Input.SetKey(Key(ControlsSettings.ControlType.ShowScore), true);
            EngineLoop.RunFrames(30);
            Assert.That(panel.GetComponent<CanvasGroup>().alpha, Is.EqualTo(1f), "shown while the key is held");
            var tab = panel.GetComponentInChildren<ZS_StatsTabUI>();
            ZS_StatsTabElementUI[] rows = tab.GetComponentsInChildren<ZS_StatsTabElementUI>();
            // The board always has four rows, whether or not players fill them.
            Assert.That(rows.Length, Is.EqualTo(4));
            Assert.That(rows[0].TargetPlayer, Is.SameAs(local), "a player already in the game gets the first row");
            Assert.That(Row(tab, 0, "nameElement"), Is.EqualTo(local.connectedPlayer.player.PlayerName));
            Assert.That(Row(tab, 0, "cashElement"), Is.EqualTo(local.cash.Value.ToString()));
            Assert.That(rows[0].GetComponentInChildren<Button>(true).gameObject.activeSelf, Is.False, "no kick button on our own row");
            // An empty row shows "-" in each column.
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
            // Each ping is set in seconds and shown in milliseconds: 0.085 shows as "85.0ms" in
            // green, 0.15 as "150ms" in yellow and 0.2 as "200ms" in red.
            foreach (var (seconds, shown, colour) in new[] { (0.085f, "85.0ms", Color.green), (0.15f, "150ms", Color.yellow), (0.2f, "200ms", Color.red) })
            {
                ping.pingInfo.lastPing = seconds;
                // Three frames let the row read the new ping.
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

    /// <summary>
    /// The texts of the loaded screens, shown or not, that still read as a key once the keys they name (${{KEY}}) are
    /// filled in: a key the strings lack, or a name in braces that nothing fills. A price's "${0}" is a dollar sign.
    /// </summary>
    static string[] RawKeys() => Resources.FindObjectsOfTypeAll<Text>().Where(t => t.gameObject.scene.IsValid())
        .Select(t => LocalisationUIText.UpdateLocalisation(t.text))
        .Where(text => System.Text.RegularExpressions.Regex.IsMatch(text, @"\$\{(?!\d)|\b[A-Z][A-Z0-9_]*(\.[A-Z0-9_]+)+\b")).Distinct().ToArray();

    [Test]
    public void ScreensOfTheMenuAndTheGameReadInWordsAndNoneAsAKey()
    {
        TestGame.Boot();
        TestGame.RunUntil(() => Object.FindObjectOfType<ZS_MenuManager>() != null, "the main menu");
        TestGame.Click("MainMenuGroup/SkillTree");
        EngineLoop.RunFrames(30);
        TestGame.Click("SkillTreeGroup/Back");
        EngineLoop.RunFrames(90);
        TestGame.Click("MainMenuGroup/Options");
        // Every options category is opened in turn, so all of their pages are loaded before the
        // check.
        foreach (var category in System.Enum.GetNames(typeof(ZS_OptionsMenu.OptionsType))) TestGame.Click("OptionsGroup/Categories/Button_" + category);
        Assert.That(RawKeys(), Is.Empty, "the main menu, its options and skill tree");

        ZS_PlayerControl player = TestGame.StartSession();
        BuildModeTests.ToBuildPhase();
        TestGame.Press(ControlsSettings.ControlType.ShowShop);
        foreach (string tab in new[] { "UsableItems", "Equipment" })
        {
            // Each shop tab is opened and checked in turn.
            ShopSessionTests.Tab(tab);
            Assert.That(RawKeys(), Is.Empty, "the HUD and the shop's " + tab);
        }
        TestGame.Press(ControlsSettings.ControlType.ShowShop);
        TestGame.Press(ControlsSettings.ControlType.ToggleBuildMode);
        EngineLoop.RunFrames(30);
        // The second item of the build list is hovered, so its tooltip text is loaded too.
        Hover(BuildModeTests.Screen.Find("Build/Items").GetChild(1), new Vector3(100, 200, 0), true);
        EngineLoop.RunFrames(30);
        Assert.That(RawKeys(), Is.Empty, "the build mode with a building's tooltip");
        player.Health.Remove();
        // 120 frames bring up the game-over screen before its texts are checked.
        EngineLoop.RunFrames(120);
        Assert.That(RawKeys(), Is.Empty, "the game over");
    }
}
