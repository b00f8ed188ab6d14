using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
using UnityEngine;
using Xunit;

// The engine's scene and the game's statics are global: one test at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Drives the game as the player does: the player's scenes and commands, each test with the
/// game's statics reset and a save folder of its own.
/// </summary>
static class Game
{
    static Game() { Player.Register(); }

    public static void Load(string scene, bool newSaveFolder = true)
    {
        if (newSaveFolder) Application.persistentDataPath = NewFolder();
        Help.TutorialTurnLatheOnCompleted = Help.TutorialSelectKnifeCompleted = Help.TutorialSelectKnifeTypeCompleted = false;
        Help.TutorialSelectKnifeWidthCompleted = Help.TutorialUseJoystickCompleted = Help.TutorialBackToProductsCompleted = false;
        Joystick.KeyCode = Enum.Direction.None;
        Joystick.StackKeyOnPress = Lathe.ChangingKnifeRequest = Lathe.ChangingSideRequest = Lathe.CuttingMovementSpeedOn = false;
        foreach (KeyCode key in System.Enum.GetValues<KeyCode>()) Input.SetKey(key, false);
        Player.Load(scene);
    }

    /// <summary>The lathe scene, run until the workpiece is clamped and the GUI enabled.</summary>
    public static void Clamped(bool tutorialCompleted = false)
    {
        Load("LatheScene");
        SaveStruct.Data.TutorialCompleted = tutorialCompleted;
        Run("frames 900");
    }

    /// <summary>A new run of the game: it reads a copy of the save file afresh.</summary>
    public static void NewRun(string scene)
    {
        string file = Path.Combine(Application.persistentDataPath, "save.json");
        Application.persistentDataPath = NewFolder();
        Directory.CreateDirectory(Application.persistentDataPath);
        File.Copy(file, Path.Combine(Application.persistentDataPath, "save.json"));
        Load(scene, newSaveFolder: false);
    }

    static string NewFolder() { return Path.Combine(Path.GetTempPath(), "lathe-tests", Guid.NewGuid().ToString()); }

    public static string Run(params string[] commands)
    {
        var output = new StringWriter();
        foreach (string command in commands) Player.Execute(command, output);
        return output.ToString();
    }

    public static GameObject Find(string name) { return Player.Find(name); }
    public static T Get<T>(string name) { return Find(name).GetComponent<T>(); }
    public static string Text(string label) { return Get<UILabel>(label).text; }
    public static bool Enabled(string button) { return Get<UIButton>(button).isEnabled; }
    public static Vector3 Position(string name) { return Find(name).transform.position; }
    public static void Near(Vector3 expected, Vector3 actual) { Assert.True(expected == actual, expected + " expected, " + actual + " found"); }

    /// <summary>A one-shot HTTP server on 127.0.0.1 that answers the given status line; returns its URL.</summary>
    public static string Serve(string status)
    {
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        Task.Run(() =>
        {
            using (TcpClient client = listener.AcceptTcpClient())
            using (NetworkStream stream = client.GetStream())
            {
                var request = new StreamReader(stream);
                while (!string.IsNullOrEmpty(request.ReadLine())) { }
                byte[] answer = System.Text.Encoding.ASCII.GetBytes("HTTP/1.1 " + status + "\r\nContent-Length: 5\r\nConnection: close\r\n\r\nhello");
                stream.Write(answer, 0, answer.Length);
            }
            listener.Stop();
        });
        return "http://127.0.0.1:" + ((IPEndPoint)listener.LocalEndpoint).Port + "/";
    }
}
