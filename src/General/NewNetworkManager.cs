using Mirror;
using UnityEngine;

public class NewNetworkManager : NetworkManager
{
    public GameObject databaseAccessorPrefab;
    public GameObject gameStateInterfacePrefab;

    void Start()
    {
        networkAddress = NetworkSettings.Instance.ip;
    }

    /// <summary>
    /// Spawns the database and the game state, then loads the question set into the game state.
    /// </summary>
    public override void OnStartServer()
    {
        GameObject database = Instantiate(databaseAccessorPrefab);
        NetworkServer.Spawn(database);
        NetworkServer.Spawn(Instantiate(gameStateInterfacePrefab));
        database.GetComponent<DatabaseAccessor>().Init();
    }
}
