/*
 * Shared test harness: a fixture loads the plugin once against a known config, and the abstract
 * Plugin base class puts the game back into a fresh level before each test and offers helpers that
 * imitate the player's input. Console output is captured into one shared log that Output hands
 * back and empties, so each read returns only what was written since the previous one.
 */
using System;
using System.IO;
using System.Linq;
using GambitGambler;
using Photon.Pun;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

// The plugin is loaded once, as the game loads it; every test then gets a new level.
public sealed class PluginFixture
{
    public static readonly StringWriter Log = new();
    public readonly string LoadOutput, LoadStatus;
    public readonly bool LoadReady;
    public readonly GambitRules LoadRules;

    public PluginFixture()
    {
        // Deleting the folder first leaves the config holding only the lines written here, so the
        // load test sees defaults for everything else.
        if (Directory.Exists("BepInEx")) Directory.Delete("BepInEx", true);
        Directory.CreateDirectory("BepInEx/config");
        File.WriteAllText("BepInEx/config/GambitGambler.cfg", "[Encounters]\nMaximum Gambits = 4\n[Rewards]\nPayout Delivery = Sideways\n");
        // Console is redirected before the game starts, so the plugin's load messages are captured
        // too.
        Console.SetOut(Log);
        Game.Start();
        (LoadOutput, LoadStatus, LoadReady, LoadRules) = (Plugin.Output(), GambitSession.Instance.Status, GambitSession.Instance.Ready, GambitSession.Instance.Rules);
    }
}

[CollectionDefinition("Plugin")]
public sealed class PluginCollection : ICollectionFixture<PluginFixture> { }

[Collection("Plugin")]
public abstract class Plugin
{
    protected static GambitSession Session => GambitSession.Instance;

    protected Plugin(bool gambit = true, bool generate = true)
    {
        // Leaving any room first keeps an earlier multiplayer test's host or client state out of
        // the next test.
        if (PhotonNetwork.InRoom) PhotonNetwork.LeaveRoom();
        Game.Level(gambit, 10000, generate);
        Game.Frames(2);
        Session.ResetRules();
        // Menu tests rebind the key, so it is set back to F6 here.
        GambitConfig.MenuKeybind.Value = KeyCode.F6;
        // Discards the setup's output, so each test reads only its own.
        Output();
    }

    public static string Output()
    {
        var text = PluginFixture.Log.ToString();
        PluginFixture.Log.GetStringBuilder().Clear();
        return text;
    }

    protected static string Config() => File.ReadAllText("BepInEx/config/GambitGambler.cfg");

    // Lands the wheel on the colour and runs the frames until the outcome has played out.
    protected static EnemySpinny Spin(EnemySpinny.Colors colour, int currency, Action<GambitRules> rules = null)
    {
        if (rules != null) Session.Change(rules);
        SemiFunc.StatSetRunCurrency(currency);
        var gambit = Game.Gambit();
        Game.Land(gambit, colour);
        Game.Frames(130);
        return gambit;
    }

    protected static ValuableObject[] Bags() => Object.FindObjectsByType<ValuableObject>(FindObjectsInactive.Exclude, FindObjectsSortMode.None);

    protected static RectTransform Ui(string name, string within = "GambitGambler_SettingsRoot")
    {
        var shown = Object.FindObjectsByType<RectTransform>(FindObjectsInactive.Exclude, FindObjectsSortMode.None);
        var root = shown.First(rect => rect.name == within);
        // Only active objects are searched, and First throws when nothing with that name lies
        // under the root, so a hidden control fails the test at this lookup.
        return shown.First(rect => rect.name == name && rect.IsChildOf(root));
    }

    protected static void Key(KeyCode key)
    {
        Input.Press(key);
        Game.Frames(1);
        Input.Release(key);
        Game.Frames(1);
    }

    protected static void Click(RectTransform target) => Drag(target.position, target.position);

    protected static void Drag(Vector3 from, Vector3 to)
    {
        MenuCursor.instance.transform.position = from;
        Input.Press(KeyCode.Mouse0);
        Game.Frames(1);
        MenuCursor.instance.transform.position = to;
        Game.Frames(1);
        Input.Release(KeyCode.Mouse0);
        Game.Frames(1);
    }

    protected static void OpenMenu()
    {
        Key(KeyCode.F6);
        Assert.True(GambitSettingsUI.isMenuOpen);
    }
}
