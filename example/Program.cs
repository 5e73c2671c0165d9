// The host's part, as the game and BepInEx play it: the loader loads the plugin, the game builds a singleplayer
// level with one Gambit, and the master's RPC lands its wheel on a slice of the colour asked for.
using System;
using System.Linq;
using System.Reflection;
using BepInEx.Bootstrap;
using UnityEngine;
using Object = UnityEngine.Object;

Game.Start();
// Picks the enum name equal to the first argument, ignoring case, so "red" gives "Red". With no
// arguments, or a word that names no colour, FirstOrDefault leaves null and the usage line is
// printed.
var colour = Enum.GetNames<EnemySpinny.Colors>().FirstOrDefault(name => args.Length > 0 && name.Equals(args[0], StringComparison.OrdinalIgnoreCase));
if (colour == null)
{
    Console.WriteLine("usage: dotnet run --project example -- <White|Yellow|Green|Red|Black> [currency in thousands]");
    return 1;
}
int currency = args.Length > 1 ? int.Parse(args[1]) : 0;
Game.Level();
SemiFunc.StatSetRunCurrency(currency);
Console.WriteLine($"Currency before: ${SemiFunc.DollarGetString(currency)}K");
// Enum.Parse cannot fail here, because colour is one of the enum's own names. Gambit() throws if
// no active EnemySpinny exists by now.
Game.Land(Game.Gambit(), Enum.Parse<EnemySpinny.Colors>(colour));
// 180 frames of the default 1/60 s give three seconds of game time before the currency is read
// again.
Game.Frames(180);
Console.WriteLine($"Currency after: ${SemiFunc.DollarGetString(SemiFunc.StatGetRunCurrency())}K");
// Lists each active ValuableObject in the scene. The bag prefabs made by Assets are left out
// because they are registered as assets.
foreach (var bag in Object.FindObjectsByType<ValuableObject>(FindObjectsInactive.Exclude, FindObjectsSortMode.None))
    Console.WriteLine($"Bag: {bag.name}, ${SemiFunc.DollarGetString((int)bag.dollarValueCurrent)}");
return 0;

public static class Game
{
    /// <summary>
    /// Assets registers the prefab in Resources under this key, and the EnemySetup's PrefabRef
    /// names the same key, so one constant keeps the two equal.
    /// </summary>
    public const string GambitPath = "Enemies/Enemy - Spinny";
    /// <summary>
    /// Built by Assets on its first call and reused by every later Level call.
    /// </summary>
    public static EnemySetup GambitSetup;
    /// <summary>
    /// The Small, Medium and Big surplus valuable prefabs, in that order, which Level hands to the
    /// AssetManager.
    /// </summary>
    private static GameObject[] bags;

    // BepInEx's part: the plugin's assembly is loaded once, as at the game's start.
    public static void Start()
    {
        // ManagerObject exists after the first load, so later calls load nothing. Level spares
        // that object, so the plugin outlives each rebuilt level.
        if (!Chainloader.ManagerObject) Chainloader.LoadPlugins(Assembly.Load("GambitGambler"));
    }

    // The game's part: a new singleplayer level with its HUD and menu; the enemy director chooses the Gambit if asked.
    public static void Level(bool gambit = true, int haulGoal = 10000, bool generate = true)
    {
        // Tears down every root object, inactive ones included, and their children with them. The
        // prefabs from Assets survive because this search skips assets, and the manager object is
        // spared by the check.
        foreach (var root in Object.FindObjectsByType<Transform>(FindObjectsInactive.Include, FindObjectsSortMode.None))
            if (!root.parent && root.gameObject != Chainloader.ManagerObject) Object.Destroy(root.gameObject);
        // Must run before the AssetManager below is filled, since bags stays null until the first
        // call.
        Assets();
        var level = new GameObject("Level");
        level.AddComponent<RoundDirector>().StartRound(haulGoal);
        var assets = level.AddComponent<AssetManager>();
        (assets.surplusValuableSmall, assets.surplusValuableMedium, assets.surplusValuableBig) = (bags[0], bags[1], bags[2]);
        level.AddComponent<GameDirector>().PlayerList.Add(Place<PlayerAvatar>("Player", Vector3.zero));
        var director = level.AddComponent<EnemyDirector>();
        // With gambit false, nothing here adds a setup to the director.
        if (gambit) director.enemySetups.Add(GambitSetup);
        var generator = level.AddComponent<LevelGenerator>();
        // The truck point sits at the origin with the player, and the three level points lie 20,
        // 40 and 60 units out along x.
        generator.LevelPathTruck = Place<LevelPoint>("Truck", Vector3.zero);
        generator.LevelPathTruck.Truck = true;
        foreach (var x in new[] { 20f, 40f, 60f }) Place<LevelPoint>("Level Point", new Vector3(x, 0f, 0f));
        level.AddComponent<CurrencyUI>();
        level.AddComponent<MenuManager>();
        level.AddComponent<CursorManager>();
        level.AddComponent<PlayerController>();
        // Passing RectTransform replaces the default Transform, which the cast on the next line
        // relies on.
        var menu = new GameObject("Menu Holder", typeof(RectTransform));
        ((RectTransform)menu.transform).sizeDelta = new Vector2(1280f, 720f);
        menu.AddComponent<MenuHolder>();
        Place<MenuCursor>("Menu Cursor", Vector3.zero);
        // With generate false, the level is left built but not generated, and no frames run.
        if (!generate) return;
        generator.StartCoroutine(generator.Generate());
        // Generate's first step has already run inside StartCoroutine. These five frames step it
        // further and give new objects their Start and Update.
        Frames(5);
    }

    private static void Assets()
    {
        // Once GambitSetup is set, later levels reuse the prefabs made here.
        if (GambitSetup) return;
        GambitSetup = new EnemySetup { name = "Enemy - Spinny" };
        GambitSetup.spawnObjects.Add(new PrefabRef { ResourcePath = GambitPath });
        // Prefab tree: this root, registered under GambitPath; an inactive "Enemy" child with the
        // EnemySpinny; and a bag spawn point at (0, 1, 1) under that child.
        var parent = new GameObject("Enemy - Spinny");
        // Registering marks the root as an asset, so nothing in its tree wakes or runs until it is
        // instantiated.
        Resources.Add(GambitPath, parent);
        var enemy = new GameObject("Enemy");
        enemy.transform.SetParent(parent.transform);
        enemy.SetActive(false);
        var bagSpawn = new GameObject("Money Bag Spawn");
        bagSpawn.transform.SetParent(enemy.transform);
        bagSpawn.transform.localPosition = new Vector3(0f, 1f, 1f);
        enemy.AddComponent<EnemySpinnyAnim>();
        enemy.AddComponent<EnemySpinny>().moneyBagSpawnPoint = bagSpawn.transform;
        parent.AddComponent<EnemyParent>().Enemy = enemy;
        // Each bag is registered as "Valuables/" plus its name, for example "Valuables/Surplus
        // Valuable - Big".
        bags = new[] { "Small", "Medium", "Big" }.Select(size =>
        {
            var bag = new GameObject("Surplus Valuable - " + size);
            Resources.Add("Valuables/" + bag.name, bag);
            bag.AddComponent<ValuableObject>();
            return bag;
        }).ToArray();
    }

    /// <summary>
    /// Makes a new root object at the given world position with one T on it, and returns that
    /// component.
    /// </summary>
    public static T Place<T>(string name, Vector3 position) where T : Component
    {
        var go = new GameObject(name);
        go.transform.position = position;
        return go.AddComponent<T>();
    }

    public static void Frames(int count)
    {
        // Each Engine.Frame call advances time by its default of 1/60 s.
        for (int i = 0; i < count; i++) Engine.Frame();
    }

    public static EnemySpinny Gambit() => Object.FindObjectsByType<EnemySpinny>(FindObjectsInactive.Exclude, FindObjectsSortMode.None).First();

    // The master's RPC with an angle in the middle of a slice of that colour.
    public static void Land(EnemySpinny gambit, EnemySpinny.Colors colour) =>
        gambit.GetAndSyncRandomRotationRPC((Array.IndexOf(gambit.SliceColours, colour) + 0.5f) * 360f / gambit.SliceColours.Length);
}
