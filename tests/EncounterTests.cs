/*
 * Checks when a Gambit is added to a level, either as an additional encounter during generation or
 * on demand through GambitEncounters.SpawnNow, and which status each attempt reports. Each test
 * starts from a level that has no Gambit and is not yet generated, so it can set the rules first
 * and then run generation itself.
 */
using GambitGambler;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

public sealed class EncounterTests : Plugin
{
    public EncounterTests() : base(gambit: false, generate: false) { }

    private static void Generate()
    {
        LevelGenerator.Instance.StartCoroutine(LevelGenerator.Instance.Generate());
        Game.Frames(5);
    }

    private static void SpawnNow()
    {
        GambitEncounters.SpawnNow();
        Game.Frames(10);
    }

    [Fact]
    public void ExtraEncounterAddsTheGambitToTheLevel()
    {
        Session.Change(rules => rules.ExtraEncounters = true);
        Session.Change(rules => rules.SpawnChance = 100f);
        Generate();
        Assert.Equal(1, GambitEncounters.GambitCount());
        Assert.Equal(new Vector3(20f, 0f, 0f), Game.Gambit().transform.position);
    }

    /// <summary>
    /// Encounters switched off, or a zero chance, give no Gambit; a Gambit already among the
    /// director's setups, or one placed before generation, leaves exactly one, so the extra
    /// encounter is not added on top of it.
    /// </summary>
    [Theory]
    [InlineData(false, 100f, false, false, 0)]
    [InlineData(true, 0f, false, false, 0)]
    [InlineData(true, 100f, true, false, 1)]
    [InlineData(true, 100f, false, true, 1)]
    public void ExtraEncounterIsRefused(bool extra, float chance, bool chosen, bool existing, int gambits)
    {
        Session.Change(rules => { rules.ExtraEncounters = extra; rules.SpawnChance = chance; });
        if (chosen) EnemyDirector.instance.enemySetups.Add(Game.GambitSetup);
        if (existing) Object.Instantiate(Resources.Load<GameObject>(Game.GambitPath), Vector3.zero, Quaternion.identity);
        Generate();
        Assert.Equal(gambits, GambitEncounters.GambitCount());
    }

    [Fact]
    public void MissingGambitSetupIsLogged()
    {
        Object.Destroy(Game.GambitSetup);
        Session.Change(rules => rules.ExtraEncounters = true);
        Generate();
        Assert.Contains("[Warning:Gambit Gambler] Gambit setup was not found; additional encounter skipped.", Output());
        SpawnNow();
        Assert.Equal("GAMBIT ASSET NOT AVAILABLE", GambitEncounters.Status);
    }

    [Fact]
    public void SpawnNowWaitsForALevelAndKeepsToTheLimit()
    {
        SpawnNow();
        Assert.Equal("START A LEVEL FIRST", GambitEncounters.Status);
        Generate();
        Session.Change(rules => rules.MaximumGambits = 1);
        SpawnNow();
        Assert.Equal("GAMBIT SPAWNED", GambitEncounters.Status);
        // EnemiesSpawnTarget is private and is read by reflection; it is still zero, so the manual
        // spawn does not go through EnemySpawn's counter.
        Assert.Equal(0, HarmonyLib.AccessTools.Field(typeof(LevelGenerator), "EnemiesSpawnTarget").GetValue(LevelGenerator.Instance));
        SpawnNow();
        Assert.Equal("GAMBIT LIMIT REACHED", GambitEncounters.Status);
        Assert.Equal(1, GambitEncounters.GambitCount());
    }

    /// <summary>
    /// A spawned value of 0 marks the row where no Gambit may appear: with players at x 20, 40 and
    /// 60 no point is accepted, while a single player at 60 leaves the point at 40 chosen.
    /// </summary>
    [Theory]
    [InlineData(new[] { 60f }, 40f, "GAMBIT SPAWNED")]
    [InlineData(new[] { 20f, 40f, 60f }, 0f, "NO SAFE SPAWN POINT")]
    public void SpawnNowChoosesTheFarthestPointNoPlayerIsNear(float[] players, float spawned, string status)
    {
        Generate();
        foreach (var x in players) GameDirector.instance.PlayerList.Add(Game.Place<PlayerAvatar>("Player", new Vector3(x, 5f, 0f)));
        SpawnNow();
        Assert.Equal(status, GambitEncounters.Status);
        Assert.Equal(spawned > 0f ? 1 : 0, GambitEncounters.GambitCount());
        if (spawned > 0f) Assert.Equal(new Vector3(spawned, 0f, 0f), Game.Gambit().transform.position);
    }
}
