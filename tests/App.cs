/*
 * Starts the server process once per test run and points the web service URL and the WWW host map
 * at it, so every request the scenes make reaches it. Open gives each scene a new platform, data
 * folder and device id, then loads it in a player whose output is captured. The remaining helpers
 * read UI state by hierarchy path or capture console output. Tests run one at a time because the
 * process, the URL and these static settings are shared.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// The program as the player joins it: the stand-in server of stubs/Server on a free port, and a
/// scene loaded by the player with a fresh data folder and device id, stepped without waiting.
/// </summary>
public static class App
{
    /// <summary>
    /// Null until the first StartServer call; later calls reuse the running process and return the
    /// same Url.
    /// </summary>
    static Process server;
    public static string Url;
    public const string User = "tester", Password = "secret";

    public const string LatestVersion = "2.0.0";
    public static readonly string UpdateFile = Path.Combine(Path.GetTempPath(), "player-tests-update.apk");

    public static string StartServer()
    {
        if (server != null) return Url;
        // Written before launch so the file already exists when the server is given its path
        // through --update-file.
        File.WriteAllBytes(UpdateFile, new byte[] { 80, 75, 3, 4, 1, 2, 3 });
        int port = FreePort();
        // The server's build output, beside the tests' own or under an --artifacts-path.
        string dll = Path.Combine(AppContext.BaseDirectory, "..", "..", "..", "..", "stubs", "Server", "bin", "Debug", "net10.0", "Server.dll");
        if (!File.Exists(dll)) dll = Path.Combine(AppContext.BaseDirectory, "..", "..", "Server", "debug", "Server.dll");
        ProcessStartInfo info = new ProcessStartInfo("dotnet") { RedirectStandardOutput = true, UseShellExecute = false };
        foreach (string a in new[] { dll, "--port", port.ToString(), "--user", User, "--password", Password }) info.ArgumentList.Add(a);
        foreach (string a in new[] { "--latest-version", LatestVersion, "--update-file", UpdateFile }) info.ArgumentList.Add(a);
        server = Process.Start(info);
        // Blocks until the server prints a line starting with "listening", so no request is sent
        // before it is ready.
        while (!server.StandardOutput.ReadLine().StartsWith("listening")) { }
        // Keeps reading stdout in the background, so the server never stalls on a full output
        // pipe.
        new System.Threading.Thread(() => { while (server.StandardOutput.ReadLine() != null) { } }) { IsBackground = true }.Start();
        // Exceptions are swallowed, for example when the server has already exited.
        AppDomain.CurrentDomain.ProcessExit += (s, e) => { try { server.Kill(); } catch (Exception) { } };
        Url = "http://127.0.0.1:" + port;
        WebService.WEB_SERVICE_URL = Url;
        WWW.HostMap["203.0.113.6"] = "127.0.0.1:" + port;
        WWW.HostMap["license-server.example"] = "127.0.0.1:" + port;
        return Url;
    }

    /// <summary>
    /// Binding to port 0 lets the OS choose a free port; the listener is stopped so the server can
    /// bind that port.
    /// </summary>
    static int FreePort()
    {
        TcpListener l = new TcpListener(IPAddress.Loopback, 0);
        l.Start();
        int port = ((IPEndPoint)l.LocalEndpoint).Port;
        l.Stop();
        return port;
    }

    public static Player Open(string scene = "Jigsaw", bool embedded = false, bool rangeFinder = false, RuntimePlatform platform = RuntimePlatform.LinuxPlayer)
    {
        StartServer();
        Application.platform = platform;
        // A new folder on every call, so saved data never carries over from one test to the next.
        Application.persistentDataPath = Path.Combine(Path.GetTempPath(), "player-tests", Guid.NewGuid().ToString("N"));
        SystemInfo.deviceUniqueIdentifier = Guid.NewGuid().ToString();
        Scenes.Settings = new Scenes.Options { Embedded = embedded, RangeFinder = rangeFinder, Url = Url };
        Player p = new Player { RealTime = false, Out = new StringWriter() };
        p.Load(scene);
        p.Do("wait 0.5");
        return p;
    }

    public static T Get<T>(string path) { return Player.Find(path).GetComponent<T>(); }
    public static string Text(string path) { return Get<UILabel>(path).text; }
    public static bool Active(string path) { return Player.Find(path).activeInHierarchy; }
    /// <summary>
    /// Gives null while the ask panel is hidden.
    /// </summary>
    public static string Asked() { return Active("UI/Ask/Panel") ? Text("UI/Ask/Panel/Title") : null; }

    /// <summary>What the scripts and stand-ins log while the action runs.</summary>
    public static string Log(Action run)
    {
        TextWriter was = Console.Out;
        StringWriter log = new StringWriter();
        Console.SetOut(log);
        try { run(); } finally { Console.SetOut(was); }
        // Carriage returns are removed so expected text matches whatever line endings were
        // written.
        return log.ToString().Replace("\r", "");
    }

    /// <summary>
    /// Gives "title|text" while the notice panel is shown, else null.
    /// </summary>
    public static string Notice() { return NoticePanel.TheNoticeP.OffsetPanel.gameObject.activeSelf ? NoticePanel.TheNoticeP.NoticeTitle.text + "|" + NoticePanel.TheNoticeP.NoticeText.text : null; }
}
