// Stands in for Unity's API (UnityEngine): input, time, logging, GUI labels, sound, particles,
// animation and the application's data folder. Values are kept, nothing is played or drawn.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public enum KeyCode { Escape, UpArrow, DownArrow, LeftArrow, RightArrow }

    /// <summary>The host sets the input through SetKey, PressMouseButton and mousePosition; a key set down counts as pressed until the end of the next frame.</summary>
    public static class Input
    {
        static readonly HashSet<KeyCode> held = new HashSet<KeyCode>();
        static readonly HashSet<KeyCode> pressed = new HashSet<KeyCode>();
        static bool mouseDown;

        public static Vector3 mousePosition { get; set; }
        public static bool GetKey(KeyCode key) { return held.Contains(key); }
        public static bool GetKeyDown(KeyCode key) { return pressed.Contains(key); }
        public static bool GetMouseButtonDown(int button) { return button == 0 && mouseDown; }

        public static void SetKey(KeyCode key, bool down)
        {
            if (!down) held.Remove(key);
            else if (held.Add(key)) pressed.Add(key);
        }

        /// <summary>The left button goes down on the next frame.</summary>
        public static void PressMouseButton() { mouseDown = true; }

        internal static void EndFrame() { mouseDown = false; pressed.Clear(); }
    }

    public static class Time
    {
        public static float deltaTime { get { return 1 / 60f; } }
        public static float time { get; internal set; }
    }

    public static class Debug
    {
        public static void Log(object message) { Console.WriteLine(message); }
        public static void LogWarning(object message) { Console.WriteLine("Warning: " + message); }
        public static void LogError(object message) { Console.Error.WriteLine("Error: " + message); }
        public static void LogException(Exception exception) { Console.Error.WriteLine(exception); }
    }

    public static class GUI
    {
        /// <summary>The texts drawn by OnGUI in the last frame, for the host.</summary>
        public static readonly List<string> labels = new List<string>();

        public static void Label(Rect position, string text, GUIStyle style) { labels.Add(text); }
    }

    public class GUIStyle
    {
        public int fontSize;
    }

    public class Animator : Behaviour
    {
        /// <summary>The state last played.</summary>
        public string state { get; private set; }

        public void Play(string stateName) { state = stateName; }
    }

    public class ParticleSystem : Component
    {
        public bool enableEmission { get; set; }
        public Color startColor { get; set; }
    }

    public class AudioSource : Behaviour
    {
        public bool isPlaying { get; private set; }
        public void Play() { isPlaying = true; }
        public void Stop() { isPlaying = false; }
    }

    public static class Application
    {
        /// <summary>The stand-in's choice: WoodLathe in the user's local data folder, made or not; the host may point it elsewhere.</summary>
        public static string persistentDataPath { get; set; } =
            Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.DoNotVerify), "WoodLathe");
    }
}
