/*
 * Drives the settings menu the way a player would, by moving the menu cursor, clicking, dragging,
 * scrolling and pressing keys, and checks the pages, the rules they change and what is written to
 * the config file. The level is generated without a Gambit, so a count of one after SPAWN GAMBIT
 * NOW comes from the button alone.
 */
using System.Linq;
using GambitGambler;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

public sealed class MenuTests : Plugin
{
    public MenuTests() : base(gambit: false) { }

    private static void ScrollDown()
    {
        // Puts the cursor over the page's viewport before scrolling down; the tests then expect
        // the scrollbar at 0, the bottom of the list.
        MenuCursor.instance.transform.position = Ui("Viewport").position;
        Input.Scroll(-10f);
        Game.Frames(60);
    }

    [Fact]
    public void KeyOpensAndClosesTheMenuButNotOverAnotherMenu()
    {
        OpenMenu();
        Assert.NotNull(GameObject.Find("GambitGambler_SettingsRoot"));
        Key(KeyCode.F6);
        Assert.False(GambitSettingsUI.isMenuOpen);
        OpenMenu();
        Key(KeyCode.Escape);
        Assert.False(GambitSettingsUI.isMenuOpen);
        // With the game's own menu marked Open, F6 must not open this one.
        MenuManager.instance.StateSet(MenuManager.MenuState.Open);
        Key(KeyCode.F6);
        Assert.False(GambitSettingsUI.isMenuOpen);
    }

    [Fact]
    public void TabsSwitchPagesAndTheEncountersPageScrollsDownToSpawnGambitNow()
    {
        OpenMenu();
        var bar = Object.FindObjectsByType<Scrollbar>(FindObjectsInactive.Exclude, FindObjectsSortMode.None).Single();
        Click(Ui("PENALTIES"));
        Assert.NotNull(GameObject.Find("STEAL MULTIPLIER"));
        Assert.Null(GameObject.Find("EXTRA ENCOUNTERS_Row"));
        Click(Ui("ENCOUNTERS"));
        // Before scrolling, this click on SPAWN GAMBIT NOW spawns nothing; only after ScrollDown
        // does it reach the button.
        Click(Ui("SPAWN GAMBIT NOW"));
        Assert.Equal(0, GambitEncounters.GambitCount());
        ScrollDown();
        Assert.Equal(0f, bar.value);
        Click(Ui("SPAWN GAMBIT NOW"));
        Game.Frames(10);
        Assert.Equal(1, GambitEncounters.GambitCount());
        // The limit reads 3 although the fixture's config set 4, because every test starts after
        // Session.ResetRules.
        Assert.Contains("Gambits in level: 1 / 3", Ui("GambitCount").GetComponent<TextMeshProUGUI>().text);
        Assert.Equal("SINGLEPLAYER  |  GAMBIT SPAWNED", Ui("Status").GetComponent<TextMeshProUGUI>().text);
        var track = Ui("Scrollbar", "WindowContainer");
        // Dragging from just above the track's bottom edge to its top edge brings the bar back to
        // 1, the top.
        Drag(track.position + new Vector3(0f, track.rect.yMin + 5f, 0f), track.position + new Vector3(0f, track.rect.yMax, 0f));
        Game.Frames(60);
        Assert.Equal(1f, bar.value);
    }

    [Fact]
    public void EveryControlChangesAndSavesTheRulesAndResetRestoresThem()
    {
        OpenMenu();
        Click(Ui("Hit_ON", "EXTRA ENCOUNTERS_Row"));
        var track = Ui("Track", "ADDITIONAL SPAWN CHANCE");
        // rect.xMin is the track's left edge measured from its pivot, so the drag ends halfway
        // between the pivot and the left edge, a point the test expects to read as 25.
        Drag(track.position, track.position + new Vector3(track.rect.xMin / 2f, 0f, 0f));
        Click(Ui("REWARDS"));
        Click(Ui("DEPOSIT"));
        Click(Ui("PENALTIES"));
        ScrollDown();
        Click(Ui("Hit_OFF", "ALERT NEARBY ENEMIES_Row"));
        var rules = Session.Rules;
        Assert.True(rules.ExtraEncounters);
        Assert.Equal(25f, rules.SpawnChance);
        Assert.Equal(PayoutDelivery.DirectDeposit, rules.Delivery);
        Assert.False(rules.AlertEnemies);
        foreach (var setting in new[] { "Additional Encounters = True", "Additional Spawn Chance = 25", "Payout Delivery = DirectDeposit", "Alert Nearby Enemies = False" })
            Assert.Contains(setting, Config());
        // The keybind is changed outside the menu, so the reset is seen to restore it too and to
        // write F6 back to the file.
        GambitConfig.MenuKeybind.Value = KeyCode.F8;
        Click(Ui("ResetBtn"));
        Assert.Equal(Newtonsoft.Json.JsonConvert.SerializeObject(new GambitRules()), Newtonsoft.Json.JsonConvert.SerializeObject(Session.Rules));
        Assert.Contains("Menu Keybind = F6", Config());
        Assert.Contains("Additional Encounters = False", Config());
    }

    [Fact]
    public void KeybindTakesTheNextKeyButRefusesMouseAndEscape()
    {
        OpenMenu();
        ScrollDown();
        var button = Ui("KeybindBtn");
        var label = Ui("KeyText").GetComponent<TextMeshProUGUI>();
        Click(button);
        Assert.Equal("[PRESS KEY]", label.text);
        // Each refused key shows INVALID INPUT, keeps the menu open even for Escape, and returns
        // to [PRESS KEY] within Game.Frames(80).
        foreach (var refused in new[] { KeyCode.Mouse1, KeyCode.Escape })
        {
            Key(refused);
            Assert.Equal("INVALID INPUT", label.text);
            Assert.True(GambitSettingsUI.isMenuOpen);
            Game.Frames(80);
            Assert.Equal("[PRESS KEY]", label.text);
        }
        Key(KeyCode.F7);
        Assert.Equal(KeyCode.F7, GambitConfig.MenuKeybind.Value);
        Assert.Contains("Menu Keybind = F7", Config());
        Assert.Equal("Press F7 to Close", Ui("Hint").GetComponent<TextMeshProUGUI>().text);
        // The new key now closes the menu in place of F6.
        Key(KeyCode.F7);
        Assert.False(GambitSettingsUI.isMenuOpen);
    }

    [Theory]
    [InlineData(KeyCode.Alpha1, "1")]
    [InlineData(KeyCode.Keypad5, "Numpad 5")]
    [InlineData(KeyCode.Return, "Enter")]
    [InlineData(KeyCode.Escape, "Esc")]
    [InlineData(KeyCode.LeftShift, "Left Shift")]
    [InlineData(KeyCode.F6, "F6")]
    public void KeyNamesReadAsOnTheKeyboard(KeyCode key, string name) => Assert.Equal(name, GambitSettingsUI.KeyName(key));
}
