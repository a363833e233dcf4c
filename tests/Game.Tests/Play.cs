// Test helpers: a fresh game start (the example's scene, a new data folder, the game's statics as a
// new process has them), touches at objects' screen points, the game's printed lines, and the
// stand-in server with its content folder.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using UnityEngine;
using UnityHost;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public static class Play
{
    static StringWriter output;
    public static string DataPath;
    static int port;

    // Starts the game as a new process would, offline unless `before` sets the settings; the data
    // folder is kept when asked (a restart).
    public static void Start(int floor = 0, bool keepData = false, Action before = null)
    {
        InitRemoteConfig.m_DataFetched = false;
        InitRemoteConfig.m_OnDataFetched = null;
        NextLevelName.isDownloadedMoreApps = NextLevelName.isDownloadedGrownUps = false;
        MoreAppsButtonIntro.needMoreAppsButton = false;
        ApplicationModel.nextFloor = floor;
        ApplicationModel.floorX = 0;
        Firebase.RemoteConfig.FirebaseRemoteConfig.Reset();
        Firebase.Messaging.FirebaseMessaging.Reset();
        foreach (string setting in new[] { "FIREBASE_REMOTE_CONFIG", "ADS_NO_FILL", "UNITY_REACHABILITY" }) Environment.SetEnvironmentVariable(setting, null);
        Offline();
        before?.Invoke();
        if (!keepData || DataPath == null) DataPath = Path.Combine(Path.GetTempPath(), "house-test-" + Guid.NewGuid().ToString("N"));
        Host.Clear(DataPath);
        output = new StringWriter();
        Console.SetOut(output);
        Scene.Build();
        Host.Run(0.5f);
    }

    public static string Output => output.ToString();
    public static GameObject Find(string path) => Program.Find(path);
    public static T Get<T>(string path) => Find(path).GetComponent<T>();

    public static Vector2 ScreenOf(string path, float dx = 0, float dy = 0)
    {
        GameObject g = Find(path);
        Camera cam = g.GetComponentInParent<Camera>() ?? Camera.main;
        return cam.WorldToScreenPoint(g.transform.position + new Vector3(dx, dy, 0));
    }

    public static void Touch(TouchPhase phase, Vector2 at)
    {
        Host.Touch(0, phase, at);
        Host.Frame();
    }

    public static void Tap(Vector2 at)
    {
        Touch(TouchPhase.Began, at);
        Touch(TouchPhase.Ended, at);
    }

    public static void Tap(string path) => Tap(ScreenOf(path));

    // Touch, move in steps for half a second, lift, as the example's drag command does.
    public static void Drag(Vector2 from, Vector2 to)
    {
        Touch(TouchPhase.Began, from);
        for (int i = 1; i <= 30; i++) Touch(TouchPhase.Moved, from + (to - from) * (i / 30f));
        Touch(TouchPhase.Ended, to);
    }

    public static void Click(string path)
    {
        Get<UnityEngine.UI.Button>(path).onClick.Invoke();
        Host.Frame();
    }

    // The stand-in server on a free port of this machine, serving a new content folder through
    // http_proxy; the same server for the whole run.
    public static string Serve()
    {
        if (port == 0)
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            string dir = Path.Combine(Path.GetTempPath(), "house-content-" + port);
            Directory.CreateDirectory(dir);
            new Thread(() => Server.Main(new[] { port.ToString(), dir })) { IsBackground = true }.Start();
            Thread.Sleep(200);
            Content = dir;
        }
        Environment.SetEnvironmentVariable("http_proxy", "http://127.0.0.1:" + port);
        foreach (string d in Directory.GetDirectories(Content)) Directory.Delete(d, true);
        return Content;
    }

    public static string Content;

    public static void Offline() => Environment.SetEnvironmentVariable("http_proxy", "http://127.0.0.1:1");

    // A file of the content folder, answering http(s)://host/path.
    public static void Put(string url, byte[] data)
    {
        string path = Path.Combine(Content, url.Substring(url.IndexOf("//") + 2).Split('?')[0]);
        Directory.CreateDirectory(Path.GetDirectoryName(path));
        File.WriteAllBytes(path, data);
    }

    public static void Put(string url, string text) => Put(url, System.Text.Encoding.UTF8.GetBytes(text));

    public static byte[] Png(int width, int height) => new Texture2D(width, height).EncodeToPNG();

    public static void RemoteConfig(string json)
    {
        string file = Path.Combine(Path.GetTempPath(), "house-remote-" + Guid.NewGuid().ToString("N") + ".json");
        File.WriteAllText(file, json);
        Environment.SetEnvironmentVariable("FIREBASE_REMOTE_CONFIG", file);
    }
}
