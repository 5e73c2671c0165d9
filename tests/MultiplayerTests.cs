/*
 * Runs the plugin through the Photon stub as host and as client. The host publishes its rules,
 * owner and version as room properties and checks the other players' versions, while a client
 * takes the master's rules read only. The host's spin outcome reaches the room as event 173, and
 * HostPublishes lets a test write the three room properties as a host would.
 */
using System.Linq;
using System.Text.RegularExpressions;
using ExitGames.Client.Photon;
using GambitGambler;
using Photon.Pun;
using UnityEngine;
using Xunit;

public sealed class MultiplayerTests : Plugin
{
    /// <summary>
    /// Rules that differ from the defaults only in RewardMultiplier, so a value of 4 shows they
    /// were taken from the room.
    /// </summary>
    private static readonly string Fourfold = JsonUtility.ToJson(new GambitRules { RewardMultiplier = 4f });

    private static Hashtable Room => PhotonNetwork.CurrentRoom.CustomProperties;

    private static void Enter(bool host)
    {
        if (host) PhotonNetwork.CreateRoom("Room");
        else PhotonNetwork.JoinRoom("Room");
        Game.Frames(3);
    }

    private static void HostPublishes(object owner, object version, string rules)
    {
        PhotonNetwork.CurrentRoom.SetCustomProperties(new Hashtable { { "RJ.GG.rules.1", rules }, { "RJ.GG.owner.1", owner }, { "RJ.GG.version", version } });
        Game.Frames(2);
    }

    [Fact]
    public void HostPublishesItsRulesAndChecksThePlayersVersions()
    {
        Enter(host: true);
        Assert.Equal("1.1.0", PhotonNetwork.LocalPlayer.CustomProperties["RJ.GG.version"]);
        // The owner property holds the publisher's actor number, 1 for the player that created the
        // room.
        Assert.Equal(1, Room["RJ.GG.owner.1"]);
        Assert.Equal("1.1.0", Room["RJ.GG.version"]);
        Assert.Equal("HOST SETTINGS", Session.Status);
        Session.Change(rules => rules.StealMultiplier = 2f);
        Assert.Equal(2f, JsonUtility.FromJson<GambitRules>((string)Room["RJ.GG.rules.1"]).StealMultiplier);
        // A player whose properties carry no version, or the older 1.0.0, keeps the host reporting
        // a mismatch until that player leaves.
        var player = PhotonNetwork.RemotePlayerJoin(new Hashtable());
        Game.Frames(2);
        Assert.Equal("CLIENT MOD VERSION MISMATCH", Session.Status);
        player.SetCustomProperties(new Hashtable { { "RJ.GG.version", "1.0.0" } });
        Game.Frames(2);
        Assert.Equal("CLIENT MOD VERSION MISMATCH", Session.Status);
        PhotonNetwork.RemotePlayerLeave(player);
        Game.Frames(2);
        Assert.Equal("HOST SETTINGS", Session.Status);
    }

    [Fact]
    public void ClientUsesTheHostsRulesReadOnlyUntilItLeaves()
    {
        Enter(host: false);
        Assert.Equal("WAITING FOR HOST SETTINGS", Session.Status);
        Assert.False(Session.Ready);
        HostPublishes(1, "1.1.0", Fourfold);
        Assert.Equal("HOST SETTINGS - READ ONLY", Session.Status);
        Assert.Equal(4f, Session.Rules.RewardMultiplier);
        Assert.False(GambitSession.CanEdit);
        // On a client, neither Change nor the menu's reset moves the host's value.
        Session.Change(rules => rules.RewardMultiplier = 2f);
        OpenMenu();
        Click(Ui("ResetBtn"));
        Assert.Equal(4f, Session.Rules.RewardMultiplier);
        PhotonNetwork.LeaveRoom();
        Game.Frames(2);
        Assert.Equal("SINGLEPLAYER", Session.Status);
        Assert.Equal(1f, Session.Rules.RewardMultiplier);
    }

    [Theory]
    [InlineData(2, "1.1.0", false, "WAITING FOR HOST SETTINGS")]
    [InlineData(1, "1.0.0", false, "HOST MOD VERSION MISMATCH")]
    [InlineData(1, "1.1.0", true, "WAITING FOR HOST SETTINGS")]
    [InlineData(1, "1.1.0", null, "INVALID HOST SETTINGS")]
    public void ClientRefusesRulesNotFromTheMasterOrNotValid(int owner, string version, bool? invalid, string status)
    {
        Enter(host: false);
        // null publishes broken JSON, true a SpawnChance of 500 and false valid fourfold rules;
        // only broken JSON reports INVALID, while out-of-range rules, like rules from owner 2,
        // leave the client waiting.
        string rules = invalid == null ? "{" : invalid.Value ? JsonUtility.ToJson(new GambitRules { SpawnChance = 500f }) : Fourfold;
        HostPublishes(owner, version, rules);
        // Publishing twice checks that the version mismatch warning is logged once, not on every
        // update.
        HostPublishes(owner, version, rules);
        Assert.Equal(status, Session.Status);
        Assert.False(Session.Ready);
        Assert.Equal(1f, Session.Rules.RewardMultiplier);
        Assert.Equal(version == "1.0.0" ? 1 : 0, Regex.Matches(Output(), "Warning.*HOST MOD VERSION MISMATCH").Count);
    }

    [Fact]
    public void NewMasterKeepsTheRoomsRules()
    {
        Enter(host: false);
        HostPublishes(1, "1.1.0", Fourfold);
        // When the master leaves, this client becomes host, keeps the room's fourfold rules,
        // republishes them under its own actor number 2 and leaves its config rules at 1.
        PhotonNetwork.RemotePlayerLeave(PhotonNetwork.MasterClient);
        Game.Frames(3);
        Assert.Equal("HOST SETTINGS", Session.Status);
        Assert.Equal(4f, Session.Rules.RewardMultiplier);
        Assert.Equal(2, Room["RJ.GG.owner.1"]);
        Assert.Equal(4f, JsonUtility.FromJson<GambitRules>((string)Room["RJ.GG.rules.1"]).RewardMultiplier);
        Assert.Equal(1f, GambitConfig.LocalRules().RewardMultiplier);
    }

    [Fact]
    public void HostShowsTheOutcomeAndSendsItToTheRoom()
    {
        Enter(host: true);
        Spin(EnemySpinny.Colors.White, 0);
        Assert.Contains("[HUD] JACKPOT! Gambit gave you: $10,000", Output());
        Assert.Single(Bags());
        var sent = PhotonNetwork.SentEvents.Last();
        // The event carries the tag, the HUD message and the colour as its index in Colors.
        Assert.Equal(173, sent.Code);
        Assert.Equal(new object[] { "RJ.GambitGambler.feedback.1", "JACKPOT! Gambit gave you: $10,000", (int)EnemySpinny.Colors.White }, sent.CustomData);
    }

    /// <summary>
    /// Only the first row is shown; each other row changes one part in turn: the code, the sender
    /// away from the master, the tag, or the colour to 9, outside Colors' five values.
    /// </summary>
    [Theory]
    [InlineData(173, 1, "RJ.GambitGambler.feedback.1", 3, true)]
    [InlineData(173, 2, "RJ.GambitGambler.feedback.1", 3, false)]
    [InlineData(172, 1, "RJ.GambitGambler.feedback.1", 3, false)]
    [InlineData(173, 1, "another mod", 3, false)]
    [InlineData(173, 1, "RJ.GambitGambler.feedback.1", 9, false)]
    public void ClientShowsOnlyWellFormedFeedbackFromTheMaster(byte code, int sender, string tag, int colour, bool shown)
    {
        Enter(host: false);
        // Clears the log first, so only output caused by the event is searched.
        Output();
        PhotonNetwork.ReceiveEvent(new EventData { Code = code, Sender = sender, CustomData = new object[] { tag, "YOU LOST!", colour } });
        Game.Frames(1);
        Assert.Equal(shown, Output().Contains("[HUD] YOU LOST!"));
    }
}
