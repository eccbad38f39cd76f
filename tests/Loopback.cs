using System;
using System.IO;
using System.Threading;
using Landfall.Network;
using StandInServers;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

// The program against the stand-in servers on loopback: frames that poll the servers, the main menu
// signing in, and the server-browser registry with the community backend.
static class Loopback
{
    // The client always reaches the registry on port 24124.
    public const ushort RegistryPort = 24124;

    // Frames, each after poll and followed by a pause for the sockets, until done holds.
    public static bool RunUntil(Func<bool> done, Action poll, int frames = 600, int pause = 2)
    {
        for (int i = 0; i < frames && !done(); i++)
        {
            poll?.Invoke();
            EngineHost.RunFrame();
            Thread.Sleep(pause);
        }
        return done();
    }

    // The main menu loaded, and frames until it has signed in to PlayFab and Epic and ready holds.
    public static void OpenMenu(Action poll, Func<bool> ready, int pause = 2)
    {
        Scenes.Register();
        SceneManager.LoadScene(0);
        Assert.True(RunUntil(() => !string.IsNullOrEmpty(PhotonServerConnector.PlayFabID) && EOSSDKComponent.LocalUser != null && ready(), poll, pause: pause));
    }

    // The community backend's URL. CommunityBackendAPI reads it once a run, so a URL set before is kept.
    public static string BackendUrl()
    {
        string url = Environment.GetEnvironmentVariable("COMMUNITY_BACKEND_URL") ?? "http://127.0.0.1:17101";
        Environment.SetEnvironmentVariable("COMMUNITY_BACKEND_URL", url);
        return url;
    }

    // The server-browser registry, started, and the community backend at BackendUrl answering from it
    // and the game server; the backend listens once started.
    public static CommunityBackend Backend(GameServer game, out BrowserRegistry registry)
    {
        string url = BackendUrl();
        registry = new BrowserRegistry(RegistryPort, TextWriter.Null);
        registry.Start();
        return new CommunityBackend((ushort)new Uri(url).Port, registry, game, TextWriter.Null);
    }
}
