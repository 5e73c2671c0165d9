/*
 * Lands a Gambit's wheel on chosen colours and checks what the plugin does with each. This covers
 * the slice layout it installs, reward bags or deposits with their HUD messages, penalties taken
 * from the run's currency, the alert sent to enemies and how long the money stays on screen. Run
 * currency counts in thousands, so the tests convert it to dollars before adding it to bag values.
 */
using System.Linq;
using System.Text.RegularExpressions;
using GambitGambler;
using UnityEngine;
using Xunit;
using static EnemySpinny.Colors;

public sealed class WheelTests : Plugin
{
    [Fact]
    public void WakingGambitGetsTheModsWheel()
    {
        var gambit = Game.Gambit();
        Assert.NotNull(gambit.GetComponent<GambitSpinState>());
        Assert.Equal(new[] { Red, White, Black, Red, Green, Red, Yellow, Red, Green }, gambit.SliceColours);
        Assert.Equal(gambit.SliceColours.Select(GambitGambler.GambitGambler.GetColor), gambit.colors);
    }

    [Fact]
    public void PayoutUsesTheRulesOfTheSpin()
    {
        Game.Land(Game.Gambit(), White);
        // The multiplier changes after the landing and the bag still holds 10000, so a payout uses
        // the rules in force when the wheel landed.
        Session.Change(rules => rules.RewardMultiplier = 3f);
        Game.Frames(130);
        Assert.Equal(10000f, Bags().Single().dollarValueCurrent);
    }

    [Fact]
    public void BlackLandingPlaysTheRedJingleAndBankruptsOnce()
    {
        var gambit = Spin(Black, 100);
        Game.Frames(100);
        Assert.Equal(1, gambit.enemySpinnyAnim.jingleRed.Plays);
        Assert.Equal(0, SemiFunc.StatGetRunCurrency());
        // A single HUD line shows the bankruptcy was applied and announced once.
        Assert.Single(Regex.Matches(Output(), "HUD"));
    }

    [Theory]
    [InlineData(White, PayoutDelivery.CurrentBehavior, 1f, 10000, 10000, 1, "Medium", "JACKPOT! Gambit gave you: $10,000")]
    [InlineData(Yellow, PayoutDelivery.CurrentBehavior, 1f, 5000, 5000, 2, "Small", "YOU WIN! Gambit gave you: $5,000")]
    [InlineData(Yellow, PayoutDelivery.CurrentBehavior, 5f, 24999, 24999, 3, "Medium", "YOU WIN! Gambit gave you: $25,000")]
    [InlineData(Green, PayoutDelivery.CurrentBehavior, 1f, 1000, 3000, 0, "", "YOU WIN! Gambit gave you: $")]
    [InlineData(Green, PayoutDelivery.CurrentBehavior, 0.03f, 1000, 1000, 0, "", "YOU WIN! Gambit gave you: $1K")]
    [InlineData(Green, PayoutDelivery.BagsOnly, 1f, 1500, 3000, 1, "Small", "YOU WIN! Gambit gave you: $")]
    [InlineData(White, PayoutDelivery.BagsOnly, 2f, 20000, 20000, 1, "Big", "JACKPOT! Gambit gave you: $20,000")]
    [InlineData(White, PayoutDelivery.DirectDeposit, 2f, 20000, 20000, 0, "", "JACKPOT! Gambit gave you: $20K")]
    public void RewardFollowsColourMultiplierAndDelivery(EnemySpinny.Colors colour, PayoutDelivery delivery, float multiplier, int least, int most, int bags, string size, string message)
    {
        Spin(colour, 7, rules => { rules.Delivery = delivery; rules.RewardMultiplier = multiplier; });
        var paid = Bags();
        // Deposits raise the run currency from 7, so (currency - 7) * 1000 turns them into dollars
        // before they are added to the bags' values.
        int total = (int)paid.Sum(bag => bag.dollarValueCurrent) + (SemiFunc.StatGetRunCurrency() - 7) * 1000;
        Assert.InRange(total, least, most);
        Assert.Equal(bags, paid.Length);
        // Instantiate names each copy after its prefab plus (Clone), which reveals the surplus
        // size used.
        Assert.All(paid, bag => Assert.Equal("Surplus Valuable - " + size + "(Clone)", bag.name));
        Assert.Contains("[HUD] " + message, Output());
    }

    /// <summary>
    /// Red asks $5K at a steal multiplier of 1 and takes $10K at 2; Black takes the given percent,
    /// so 40% of 100 leaves 60; enemies are alerted only where alerting is on and the player could
    /// not pay.
    /// </summary>
    [Theory]
    [InlineData(Red, 10, 2f, 100f, true, 0, false, "Gambit won and stole your money. You lost: $10K")]
    [InlineData(Red, 3, 1f, 100f, true, 0, true, "YOU FOOL! You gambled with Gambit but you don't have the $5K")]
    [InlineData(Red, 3, 1f, 100f, false, 0, false, "YOU LOST! Gambit took the rest of your money.")]
    [InlineData(Black, 100, 1f, 40f, true, 60, false, "BANKRUPTCY! Gambit took 40% of your money ($40K)")]
    [InlineData(Black, 0, 1f, 100f, true, 0, true, "YOU'RE BANKRUPT! You don't have anything to give Gambit")]
    [InlineData(Black, 0, 1f, 100f, false, 0, false, "YOU'RE BANKRUPT! You have nothing to give Gambit.")]
    public void PenaltyTakesItsShareOrAlertsTheEnemies(EnemySpinny.Colors colour, int currency, float steal, float percent, bool alert, int left, bool alerted, string message)
    {
        RoundDirector.instance.StartRound(100000);
        Spin(colour, currency, rules => { rules.StealMultiplier = steal; rules.BankruptcyPercent = percent; rules.AlertEnemies = alert; });
        Assert.Equal(left, SemiFunc.StatGetRunCurrency());
        var output = Output();
        Assert.Contains(message, output);
        // The stub prints how many enemies lie within the range, so this expects one enemy within
        // 100 units.
        Assert.Equal(alerted, output.Contains("[Enemies] 1 within 100 investigate"));
    }

    [Fact]
    public void MoneyStaysShownForTwoAndAHalfSeconds()
    {
        Spin(Black, 100);
        Assert.True(CurrencyUI.instance.Visible);
        // CurrencyUI hides itself every frame in a level, so it stays visible only while the
        // plugin keeps showing it: still shown 60 frames after the spin, hidden by 160.
        Game.Frames(60);
        Assert.True(CurrencyUI.instance.Visible);
        Game.Frames(100);
        Assert.False(CurrencyUI.instance.Visible);
    }
}
