/*
 * Checks the state the shared fixture captured when the plugin first loaded from a config that
 * sets Maximum Gambits to 4 and gives an unparsable Payout Delivery.
 */
using Xunit;

public sealed class LoadTests : Plugin
{
    private readonly PluginFixture fixture;
    public LoadTests(PluginFixture fixture) => this.fixture = fixture;

    [Fact]
    public void LoaderStartsThePluginWithTheRulesOfItsConfig()
    {
        Assert.Contains("[Info   :Gambit Gambler] Gambit Gambler Loaded!", fixture.LoadOutput);
        Assert.True(fixture.LoadReady);
        Assert.Equal("SINGLEPLAYER", fixture.LoadStatus);
        Assert.Equal(4, fixture.LoadRules.MaximumGambits);
        Assert.Equal(50f, fixture.LoadRules.SpawnChance);
        Assert.Contains("[Warning:   BepInEx] Setting [Rewards] Payout Delivery could not be parsed and will be ignored; value: Sideways", fixture.LoadOutput);
        // The Sideways value is ignored with a BepInEx warning, so delivery keeps its default, and
        // the file is written back with that default.
        Assert.Equal(GambitGambler.PayoutDelivery.CurrentBehavior, fixture.LoadRules.Delivery);
        foreach (var setting in new[] { "Menu Keybind = F6", "Additional Encounters = False", "Additional Spawn Chance = 50", "Maximum Gambits", "Reward Multiplier = 1",
            "Payout Delivery = CurrentBehavior", "Steal Multiplier = 1", "Bankruptcy Loss Percent = 100", "Alert Nearby Enemies = True" })
            Assert.Contains(setting, Config());
    }
}
