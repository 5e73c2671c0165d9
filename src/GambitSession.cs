/*
 * Keeps one set of gambit rules agreed across a Photon room. A solo player or the master client
 * takes the rules from local config and publishes them as JSON in room custom properties, stamped
 * with its actor number and mod version; other clients read them back read-only. Update watches
 * for room changes, republishes when local config drifts, and ticks the settings UI, while Photon
 * callbacks trigger Refresh and version checks that set Status. Announce shows a feedback message
 * locally and raises an event that OnEvent accepts only from the master client.
 */
using System;
using BepInEx.Bootstrap;
using ExitGames.Client.Photon;
using Photon.Pun;
using Photon.Realtime;
using UnityEngine;

namespace GambitGambler
{
    public sealed class GambitSession : MonoBehaviourPunCallbacks, IOnEventCallback
    {
        /// <summary>
        /// Property keys every peer must share to find the rules, their owner and each player's mod
        /// version.
        /// </summary>
        private const string RulesKey = "RJ.GG.rules.1";
        private const string OwnerKey = "RJ.GG.owner.1";
        private const string VersionKey = "RJ.GG.version";
        private const string EventTag = "RJ.GambitGambler.feedback.1";
        /// <summary>
        /// OnEvent accepts an event only when it carries both this code and EventTag as the first
        /// payload item.
        /// </summary>
        private const byte FeedbackCode = 173;
        private Room observedRoom;
        private string lastPublished;
        private bool warnedVersion;
        /// <summary>
        /// Set when this client is promoted while Ready, so the inherited host rules are neither
        /// replaced by nor saved to local config.
        /// </summary>
        private bool useRoomRules;
        public static GambitSession Instance { get; private set; }
        public GambitRules Rules { get; private set; } = new GambitRules();
        public bool Ready { get; private set; }
        public string Status { get; private set; } = "";
        /// <summary>
        /// Every mutating path checks this: true when offline or when this client is the master.
        /// </summary>
        public static bool CanEdit => !PhotonNetwork.InRoom || PhotonNetwork.IsMasterClient;

        void Awake()
        {
            Instance = this;
            Rules = GambitConfig.LocalRules();
            Ready = true;
            Refresh();
        }

        void Update()
        {
            // A reference change means the client joined, left or switched rooms, so per-room
            // publish and warning state starts over.
            if (observedRoom != PhotonNetwork.CurrentRoom)
            {
                observedRoom = PhotonNetwork.CurrentRoom;
                lastPublished = null;
                warnedVersion = false;
                useRoomRules = false;
                // Advertises this client's version for the master's CheckPeerVersions.
                if (PhotonNetwork.InRoom)
                    PhotonNetwork.LocalPlayer.SetCustomProperties(
                        new Hashtable { { VersionKey, GambitGambler.Version } });
                Refresh();
            }

            GambitSettingsUI.UpdateTick();
            if (!CanEdit)
                return;

            var local = GambitConfig.LocalRules();
            // Comparing JSON compares every serialized field, so an edited local config replaces
            // Rules and is republished; otherwise a failed earlier publish (lastPublished still
            // null) is retried each frame.
            if (!useRoomRules && JsonUtility.ToJson(local) != JsonUtility.ToJson(Rules))
            {
                Rules = local;
                Publish();
            }
            else if (PhotonNetwork.InRoom && lastPublished == null)
                Publish();
        }

        void OnDestroy()
        {
            GambitSettingsUI.Cleanup();
            if (Instance == this)
                Instance = null;
        }

        public void Change(Action<GambitRules> change)
        {
            if (!CanEdit)
                return;
            // Edits a copy, so a change that fails IsValid leaves Rules untouched.
            var next = Rules.Copy();
            change(next);
            if (!next.IsValid())
                return;
            if (!useRoomRules)
                GambitConfig.Save(next);
            Rules = next;
            Publish();
        }

        /// <summary>
        /// Goes through Change, so CanEdit, validation, saving and publishing still apply.
        /// </summary>
        public void ResetRules() => Change(rules =>
        {
            var defaults = new GambitRules();
            rules.ExtraEncounters = defaults.ExtraEncounters;
            rules.SpawnChance = defaults.SpawnChance;
            rules.MaximumGambits = defaults.MaximumGambits;
            rules.RewardMultiplier = defaults.RewardMultiplier;
            rules.Delivery = defaults.Delivery;
            rules.StealMultiplier = defaults.StealMultiplier;
            rules.BankruptcyPercent = defaults.BankruptcyPercent;
            rules.AlertEnemies = defaults.AlertEnemies;
        });

        void Publish()
        {
            if (!CanEdit)
                return;
            Ready = true;
            if (!PhotonNetwork.InRoom)
            {
                Status = "SINGLEPLAYER";
                return;
            }
            var json = JsonUtility.ToJson(Rules);
            var room = PhotonNetwork.CurrentRoom;
            var data = new Hashtable
            {
                { RulesKey, json }, { OwnerKey, PhotonNetwork.LocalPlayer.ActorNumber },
                { VersionKey, GambitGambler.Version }
            };
            // lastPublished is only recorded when Photon accepts the update; leaving it null makes
            // Update retry.
            if (room.SetCustomProperties(data))
                lastPublished = json;
            Status = "HOST SETTINGS";
            // May replace the status just set with a client mismatch warning.
            CheckPeerVersions();
        }

        void Refresh()
        {
            if (!PhotonNetwork.InRoom)
            {
                Rules = GambitConfig.LocalRules();
                Ready = true;
                Status = "SINGLEPLAYER";
                return;
            }
            if (PhotonNetwork.IsMasterClient)
            {
                // The master publishes once per room, or again after lastPublished is cleared.
                if (lastPublished == null) Publish();
                return;
            }
            Ready = false;
            Status = "WAITING FOR HOST SETTINGS";
            var data = PhotonNetwork.CurrentRoom.CustomProperties;
            // Rules stamped by a previous master are ignored, leaving this client not Ready and
            // waiting until the current master publishes.
            if (!(data[OwnerKey] is int owner) ||
                owner != PhotonNetwork.MasterClient.ActorNumber ||
                !(data[RulesKey] is string json))
                return;
            // A missing host version also counts as a mismatch; the warning is logged once per
            // room because Update resets warnedVersion.
            if (!Equals(data[VersionKey], GambitGambler.Version))
            {
                Status = "HOST MOD VERSION MISMATCH";
                if (!warnedVersion)
                {
                    GambitGambler.Instance.LogWarning(Status);
                    warnedVersion = true;
                }
                return;
            }
            try
            {
                var next = JsonUtility.FromJson<GambitRules>(json);
                // Null or invalid rules keep the previous Rules but leave Ready false.
                if (next == null || !next.IsValid())
                    return;
                Rules = next;
                Ready = true;
                Status = "HOST SETTINGS - READ ONLY";
            }
            catch (ArgumentException) { Status = "INVALID HOST SETTINGS"; }
        }

        /// <summary>
        /// Clearing the observed room forces Update's room-change branch on the next frame.
        /// </summary>
        public override void OnJoinedRoom() => observedRoom = null;
        /// <summary>
        /// Dropping inherited rules lets Refresh fall back to local config.
        /// </summary>
        public override void OnLeftRoom() { observedRoom = null; useRoomRules = false; Refresh(); }
        public override void OnRoomPropertiesUpdate(Hashtable propertiesThatChanged) => Refresh();
        public override void OnPlayerEnteredRoom(Player newPlayer) => CheckPeerVersions();
        public override void OnPlayerLeftRoom(Player otherPlayer) => CheckPeerVersions();

        public override void OnPlayerPropertiesUpdate(Player targetPlayer, Hashtable changedProps)
        {
            CheckPeerVersions();
        }

        void CheckPeerVersions()
        {
            if (!PhotonNetwork.InRoom || !PhotonNetwork.IsMasterClient)
                return;
            // A peer that never set the version property also counts as a mismatch.
            foreach (var player in PhotonNetwork.PlayerList)
                if (!player.IsLocal && !Equals(
                    player.CustomProperties[VersionKey], GambitGambler.Version))
                {
                    Status = "CLIENT MOD VERSION MISMATCH";
                    return;
                }
            Status = "HOST SETTINGS";
        }

        public override void OnMasterClientSwitched(Player newMasterClient)
        {
            // A promoted client keeps the host rules it already had; clearing lastPublished makes
            // Refresh republish them under its own actor number.
            useRoomRules = PhotonNetwork.IsMasterClient && Ready;
            lastPublished = null;
            Refresh();
        }

        public void Announce(string message, EnemySpinny.Colors color)
        {
            if (!CanEdit)
                return;
            ShowFeedback(message, color);
            // Default RaiseEventOptions send to the other players, so the sender shows its copy
            // through the direct call above.
            if (PhotonNetwork.InRoom)
                PhotonNetwork.RaiseEvent(FeedbackCode,
                    new object[] { EventTag, message, (int)color },
                    new RaiseEventOptions(), SendOptions.SendReliable);
        }

        public void OnEvent(EventData photonEvent)
        {
            // Drops any event not in the exact shape, or not sent by the current master client.
            if (photonEvent.Code != FeedbackCode || !PhotonNetwork.InRoom ||
                photonEvent.Sender != PhotonNetwork.MasterClient.ActorNumber ||
                !(photonEvent.CustomData is object[] data) || data.Length != 3 ||
                !Equals(data[0], EventTag) || !(data[1] is string message) ||
                !(data[2] is int colorValue) ||
                !Enum.IsDefined(typeof(EnemySpinny.Colors), colorValue))
                return;
            ShowFeedback(message, (EnemySpinny.Colors)colorValue);
        }

        static void ShowFeedback(string message, EnemySpinny.Colors color)
        {
            // Feedback only shows during a level run.
            if (!SemiFunc.RunIsLevel())
                return;
            SemiFunc.UIFocusText(message,
                GambitGambler.GetColor(color), Color.white, 5f);
            GambitGambler.TriggerMoneyUI();
        }
    }
}
