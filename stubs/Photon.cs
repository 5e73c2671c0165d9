// Stand-in for Photon PUN 2 and Photon Realtime: one in-process room and no server. The host's part creates or
// joins the room and plays the remote players; callbacks and events arrive on the next frame, as from a server.
using System;
using System.Collections.Generic;
using System.Linq;
using ExitGames.Client.Photon;
using Photon.Realtime;
using UnityEngine;

namespace ExitGames.Client.Photon
{
    public class Hashtable : Dictionary<object, object>
    {
        public new object this[object key]
        {
            get => TryGetValue(key, out var value) ? value : null;
            set => base[key] = value;
        }

        internal void Merge(Hashtable changes)
        {
            foreach (var pair in changes) this[pair.Key] = pair.Value;
        }
    }

    public class EventData
    {
        public byte Code;
        public int Sender;
        public object CustomData;
    }

    public struct SendOptions
    {
        public bool Reliability;
        public static readonly SendOptions SendReliable = new() { Reliability = true };
    }
}

namespace Photon.Realtime
{
    public interface IOnEventCallback
    {
        void OnEvent(EventData photonEvent);
    }

    public class RaiseEventOptions { }

    public class Player
    {
        public int ActorNumber { get; internal set; } = -1;
        public bool IsLocal => this == Photon.Pun.PhotonNetwork.LocalPlayer;
        public Hashtable CustomProperties { get; } = new();

        public bool SetCustomProperties(Hashtable propertiesToSet)
        {
            CustomProperties.Merge(propertiesToSet);
            if (Photon.Pun.PhotonNetwork.InRoom) Photon.Pun.PhotonNetwork.Post(target => target.OnPlayerPropertiesUpdate(this, propertiesToSet));
            return true;
        }
    }

    public class Room
    {
        public string Name { get; internal set; }
        public Hashtable CustomProperties { get; } = new();

        public bool SetCustomProperties(Hashtable propertiesToSet)
        {
            CustomProperties.Merge(propertiesToSet);
            Photon.Pun.PhotonNetwork.Post(target => target.OnRoomPropertiesUpdate(propertiesToSet));
            return true;
        }
    }
}

namespace Photon.Pun
{
    public static class PhotonNetwork
    {
        private static readonly List<object> targets = new();
        private static readonly Queue<Action> incoming = new();
        private static readonly List<Player> players = new();
        private static PhotonHandler handler;

        // What this client sent to the room.
        public static readonly List<EventData> SentEvents = new();

        public static Room CurrentRoom { get; private set; }
        public static Player LocalPlayer { get; } = new();
        public static Player MasterClient { get; private set; }
        public static bool InRoom => CurrentRoom != null;
        public static bool IsMasterClient => InRoom && MasterClient == LocalPlayer;
        public static Player[] PlayerList => players.ToArray();

        public static void AddCallbackTarget(object target) => targets.Add(target);
        public static void RemoveCallbackTarget(object target) => targets.Remove(target);

        public static bool RaiseEvent(byte eventCode, object eventContent, RaiseEventOptions raiseEventOptions, SendOptions sendOptions)
        {
            if (!InRoom) return false;
            // Only records the event: it reaches no other client, and raiseEventOptions and
            // sendOptions are ignored. PUN sends it through the server to the receivers the
            // options name.
            SentEvents.Add(new EventData { Code = eventCode, Sender = LocalPlayer.ActorNumber, CustomData = eventContent });
            return true;
        }

        public static GameObject InstantiateRoomObject(string prefabName, Vector3 position, Quaternion rotation, byte group = 0, object[] data = null) =>
            UnityEngine.Object.Instantiate(Resources.Load<GameObject>(prefabName), position, rotation);

        // The host's part: this client creates the room (and is its master) or joins one whose master is another player.
        public static void CreateRoom(string roomName) => Enter(roomName, null);
        public static void JoinRoom(string roomName) => Enter(roomName, new Player { ActorNumber = 1 });

        private static void Enter(string roomName, Player master)
        {
            CurrentRoom = new Room { Name = roomName };
            players.Clear();
            if (master != null) players.Add(master);
            LocalPlayer.ActorNumber = players.Count + 1;
            players.Add(LocalPlayer);
            MasterClient = players[0];
            // Only OnJoinedRoom is called, whereas PUN calls OnCreatedRoom before it on the client
            // that created the room.
            Post(target => target.OnJoinedRoom());
        }

        public static void LeaveRoom()
        {
            CurrentRoom = null;
            MasterClient = null;
            players.Clear();
            LocalPlayer.ActorNumber = -1;
            Post(target => target.OnLeftRoom());
        }

        public static Player RemotePlayerJoin(Hashtable properties)
        {
            var player = new Player { ActorNumber = players.Max(other => other.ActorNumber) + 1 };
            player.CustomProperties.Merge(properties);
            players.Add(player);
            Post(target => target.OnPlayerEnteredRoom(player));
            return player;
        }

        // A master that leaves hands the room to the player who joined first, when the room hears of it.
        public static void RemotePlayerLeave(Player player) => Enqueue(() =>
        {
            players.Remove(player);
            Callbacks(target => target.OnPlayerLeftRoom(player));
            if (MasterClient != player) return;
            MasterClient = players.OrderBy(other => other.ActorNumber).First();
            Callbacks(target => target.OnMasterClientSwitched(MasterClient));
        });

        public static void ReceiveEvent(EventData photonEvent) =>
            Enqueue(() => { foreach (var target in targets.OfType<IOnEventCallback>().ToList()) target.OnEvent(photonEvent); });

        internal static void Post(Action<MonoBehaviourPunCallbacks> callback) => Enqueue(() => Callbacks(callback));

        private static void Callbacks(Action<MonoBehaviourPunCallbacks> callback)
        {
            foreach (var target in targets.OfType<MonoBehaviourPunCallbacks>().ToList()) callback(target);
        }

        private static void Enqueue(Action message)
        {
            incoming.Enqueue(message);
            if (!handler) handler = new GameObject("PhotonMono").AddComponent<PhotonHandler>();
        }

        internal static void Dispatch()
        {
            while (incoming.Count > 0) incoming.Dequeue()();
        }
    }

    internal sealed class PhotonHandler : MonoBehaviour
    {
        private void Update() => PhotonNetwork.Dispatch();
    }

    public class MonoBehaviourPunCallbacks : MonoBehaviour
    {
        public virtual void OnEnable() => PhotonNetwork.AddCallbackTarget(this);
        public virtual void OnDisable() => PhotonNetwork.RemoveCallbackTarget(this);
        public virtual void OnJoinedRoom() { }
        public virtual void OnLeftRoom() { }
        public virtual void OnRoomPropertiesUpdate(Hashtable propertiesThatChanged) { }
        public virtual void OnPlayerEnteredRoom(Player newPlayer) { }
        public virtual void OnPlayerLeftRoom(Player otherPlayer) { }
        public virtual void OnPlayerPropertiesUpdate(Player targetPlayer, Hashtable changedProps) { }
        public virtual void OnMasterClientSwitched(Player newMasterClient) { }
    }
}
