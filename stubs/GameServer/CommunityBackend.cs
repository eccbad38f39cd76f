// Stand-in for the game's community backend (HTTP): GetServerList, GetServerInfo and Matchmake, answered
// from the servers registered with the server-browser registry, in the JSON CommunityBackendAPI reads.
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.Json;

namespace StandInServers
{
    public class CommunityBackend
    {
        private readonly ushort m_port;
        private readonly BrowserRegistry m_registry;
        private readonly GameServer m_gameServer;
        private readonly TextWriter m_log;
        private HttpListener m_listener;

        // gameServer (may be null) gives the player count of the entry that points at it.
        public CommunityBackend(ushort port, BrowserRegistry registry, GameServer gameServer, TextWriter log)
        {
            m_port = port;
            m_registry = registry;
            m_gameServer = gameServer;
            m_log = log;
        }

        public void Start()
        {
            m_listener = new HttpListener();
            m_listener.Prefixes.Add($"http://127.0.0.1:{m_port}/");
            m_listener.Start();
            m_listener.BeginGetContext(OnContext, null);
            m_log.WriteLine($"community backend: http://127.0.0.1:{m_port}/");
        }

        public void Stop()
        {
            m_listener?.Close();
        }

        private void OnContext(IAsyncResult result)
        {
            HttpListenerContext context;
            try
            {
                context = m_listener.EndGetContext(result);
                m_listener.BeginGetContext(OnContext, null);
            }
            catch (Exception)
            {
                return; // stopped
            }
            string request = new StreamReader(context.Request.InputStream, Encoding.UTF8).ReadToEnd();
            string path = context.Request.Url.AbsolutePath.Trim('/');
            string answer;
            try
            {
                answer = Answer(path, JsonDocument.Parse(request).RootElement);
                context.Response.StatusCode = answer == null ? 404 : 200;
            }
            catch (Exception e)
            {
                answer = e.Message;
                context.Response.StatusCode = 400;
            }
            m_log.WriteLine($"backend: {path} {request} -> {context.Response.StatusCode} {answer}");
            byte[] body = Encoding.UTF8.GetBytes(answer ?? "");
            context.Response.ContentType = "application/json";
            context.Response.OutputStream.Write(body, 0, body.Length);
            context.Response.Close();
        }

        private string Answer(string path, JsonElement request)
        {
            switch (path)
            {
                case "GetServerList":
                    string version = request.GetProperty("Version").GetString();
                    return JsonSerializer.Serialize(new
                    {
                        servers = m_registry.Entries.Where(e => e.Version == version).Select(e => new
                        {
                            id = e.Id,
                            serverName = e.Name,
                            playersOnServer = PlayersOn(e),
                            maxPlayers = (int)e.MaxPlayers,
                            acceptingPlayers = true,
                            serverDescription = e.Description,
                            squadMode = e.Mode.ToString(),
                            gamemode = e.GameMode,
                            passworded = e.Password.Length > 0
                        })
                    });
                case "GetServerInfo":
                    string id = request.GetProperty("id").GetString();
                    string password = request.GetProperty("password").GetString();
                    BrowserRegistry.Entry entry = m_registry.Entries.Find(e => e.Id == id);
                    string errorCode = entry == null ? "ServerNotFound" : entry.Password.Length > 0 && entry.Password != password ? "WrongPassword" : "";
                    return JsonSerializer.Serialize(new { joinCode = errorCode == "" ? entry.Ip + ":" + entry.Port : "", errorCode });
                case "Matchmake":
                    string wantedVersion = request.GetProperty("Version").GetString();
                    string gameMode = request.GetProperty("GameMode").GetString();
                    string squadMode = request.GetProperty("SquadMode").GetString();
                    int squadSize = request.GetProperty("SquadSize").GetInt32();
                    BrowserRegistry.Entry match = m_registry.Entries.Find(e => e.Version == wantedVersion && e.Password.Length == 0
                        && string.Equals(e.GameMode, gameMode, StringComparison.OrdinalIgnoreCase) && e.Mode.ToString() == squadMode
                        && PlayersOn(e) + squadSize <= e.MaxPlayers);
                    // A plain "ip:port" on success, and bool.FalseString when nothing fits.
                    return match != null ? match.Ip + ":" + match.Port : bool.FalseString;
                default:
                    return null;
            }
        }

        private int PlayersOn(BrowserRegistry.Entry entry)
        {
            return m_gameServer != null && entry.Port == m_gameServer.Port && IPAddress.IsLoopback(IPAddress.Parse(entry.Ip)) ? m_gameServer.PlayerCount : 0;
        }
    }
}
