// Stand-in for the Mirror networking library, in process only, as Mirror's host mode: the server and the local
// clients share one object per network object, so a [Command] or [TargetRpc] method is a plain call on it.
// A client connects to a server running in this process when its address names this machine; otherwise it
// stays connecting (there is no transport to another process). Every connection owns its spawned player.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Mirror
{
    public class SyncVarAttribute : Attribute
    {
    }

    public class CommandAttribute : Attribute
    {
    }

    public class TargetRpcAttribute : Attribute
    {
    }

    public class SyncList<T> : List<T>
    {
    }

    public class Transport
    {
        public static Transport activeTransport = new Transport();

        public override string ToString() => "in-process transport";
    }

    public class NetworkConnection
    {
        public readonly HashSet<NetworkIdentity> clientOwnedObjects = new HashSet<NetworkIdentity>();
    }

    public class NetworkConnectionToClient : NetworkConnection
    {
        public readonly int connectionId;

        public NetworkConnectionToClient(int connectionId)
        {
            this.connectionId = connectionId;
        }
    }

    public class NetworkIdentity : MonoBehaviour
    {
        public bool isLocalPlayer { get; internal set; }
        public NetworkConnectionToClient connectionToClient { get; internal set; }
    }

    public class NetworkBehaviour : MonoBehaviour
    {
        public bool isServer => NetworkServer.active;
        public bool isLocalPlayer => netIdentity != null && netIdentity.isLocalPlayer;
        public NetworkIdentity netIdentity => GetComponent<NetworkIdentity>();
        public NetworkConnectionToClient connectionToClient => netIdentity.connectionToClient;
    }

    public static class NetworkServer
    {
        public static bool active { get; internal set; }
        public static readonly Dictionary<int, NetworkConnectionToClient> connections = new Dictionary<int, NetworkConnectionToClient>();
        static readonly List<NetworkIdentity> spawned = new List<NetworkIdentity>();

        public static void Spawn(GameObject obj, NetworkConnection ownerConnection = null)
        {
            var identity = obj.GetComponent<NetworkIdentity>();
            spawned.Add(identity);
            if (ownerConnection == null)
                return;
            ownerConnection.clientOwnedObjects.Add(identity);
            identity.connectionToClient = (NetworkConnectionToClient)ownerConnection;
        }

        // Stops the server: its spawned objects are destroyed and its connections dropped.
        public static void Shutdown()
        {
            foreach (var identity in spawned)
                UnityEngine.Object.Destroy(identity.gameObject);
            spawned.Clear();
            connections.Clear();
            active = false;
        }
    }

    public static class NetworkClient
    {
        internal static readonly List<NetworkConnectionToClient> localConnections = new List<NetworkConnectionToClient>();

        public static bool isConnected => localConnections.Count > 0;
        public static bool isConnecting { get; internal set; }
        public static bool active => isConnected || isConnecting;
        public static NetworkIdentity localPlayer { get; internal set; }

        // Disconnects the local clients: the players they own leave the server.
        public static void Shutdown()
        {
            foreach (var connection in localConnections)
            {
                foreach (var identity in connection.clientOwnedObjects)
                    UnityEngine.Object.Destroy(identity.gameObject);
                NetworkServer.connections.Remove(connection.connectionId);
            }
            localConnections.Clear();
            isConnecting = false;
            localPlayer = null;
        }
    }

    public class NetworkManager : MonoBehaviour
    {
        public GameObject playerPrefab;
        public string networkAddress = "localhost";
        static int nextConnectionId;

        public virtual void OnStartServer()
        {
        }

        public void StartServer()
        {
            NetworkServer.active = true;
            OnStartServer();
        }

        public void StartHost()
        {
            StartServer();
            ConnectLocalClient();
        }

        public void StartClient()
        {
            if (NetworkServer.active && (networkAddress == "localhost" || networkAddress == "127.0.0.1"))
                ConnectLocalClient();
            else
                NetworkClient.isConnecting = true;
        }

        // A connecting local client gets its own connection and a spawned player that it owns.
        void ConnectLocalClient()
        {
            var connection = new NetworkConnectionToClient(nextConnectionId++);
            NetworkServer.connections[connection.connectionId] = connection;
            NetworkClient.localConnections.Add(connection);
            NetworkClient.isConnecting = false;
            GameObject player = Instantiate(playerPrefab);
            NetworkServer.Spawn(player, connection);
            NetworkClient.localPlayer = player.GetComponent<NetworkIdentity>();
            NetworkClient.localPlayer.isLocalPlayer = true;
        }

        public void StopClient() => NetworkClient.Shutdown();

        public void StopServer()
        {
            NetworkClient.Shutdown();
            NetworkServer.Shutdown();
        }

        public void StopHost() => StopServer();
    }

    public class NetworkManagerHUD : MonoBehaviour
    {
    }
}
