using System;
using GameServer;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Builds the first scene as the host would, against one server stand-in on a free loopback port.
/// </summary>
public static class TestGame
{
    static GameServerStandIn server;

    public static GameServerStandIn Server => server ??= Scenes.StartServer();

    public static NetworkingManager Network => NetworkingManager.Instance;

    /// <summary>A fresh process: the first scene's managers, run until the menu has loaded. A restart keeps the device's PlayerPrefs.</summary>
    public static GameManager Start(string token = null, Action<GameServerStandIn> account = null, bool restart = false)
    {
        _ = Server;
        Host.Reset(restart);
        RuneManager.dataRuneList.Clear();
        RuneManager.dataObtainRuneList.Clear();
        DataRune.indexCount = 0;
        Host.Device(token ?? Guid.NewGuid().ToString("N"));
        account?.Invoke(server);
        GameManager gm = Scenes.First();
        Assert.True(Host.RunUntil(() => Host.ActiveScene == "NewMenu", 10f), "the menu never loaded");
        return gm;
    }

    /// <summary>Sends what the call sends while the server cannot be reached, and runs until it is answered.</summary>
    public static void Offline(Action send)
    {
        string url = Const.URL_BASE;
        Const.URL_BASE = "http://127.0.0.1:1/";
        try
        {
            send();
            Host.Run(0.5f);
        }
        finally
        {
            Const.URL_BASE = url;
        }
    }
}
