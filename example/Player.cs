/*
 * Drives the engine from typed commands. Register gives SceneManager one builder per scene, and
 * each builder stores its new root in the shared root field, which Find searches before it falls
 * back to active objects. Load requests a scene and runs one frame. Execute splits a line into
 * words and resolves the second word to an object where the command needs one. It checks that
 * object, then moves the mouse and sends a UI message, sets a control through Set, or prints a
 * report through Describe.
 */
using System;
using System.Globalization;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Does Unity's part: registers the scenes, loads one, runs frames and takes typed commands.
/// </summary>
public static class Player
{
    public const string Commands = "frames N | key K | keyup K | click NAME [DX DY] | press NAME [DX DY] | release NAME | set NAME VALUE | show [NAME] | quit";

    /// <summary>The root of the scene built last.</summary>
    static GameObject root;

    public static void Register()
    {
        SceneManager.Register("LatheScene", () => root = Scenes.BuildLathe());
        SceneManager.Register("LoadingScene", () => root = Scenes.BuildLoading());
    }

    /// <summary>Loads the scene; it is built at the end of the first frame.</summary>
    public static void Load(string scene)
    {
        SceneManager.LoadScene(scene);
        Engine.Frame();
    }

    /// <summary>Runs one command line; false when it asks to quit.</summary>
    public static bool Execute(string line, TextWriter output)
    {
        // Splitting on spaces and tabs with empty entries removed makes runs of blanks harmless; a
        // blank line does nothing and keeps the loop going.
        string[] words = line.Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
        if (words.Length == 0) return true;
        string command = words[0];
        // The second word is looked up as an object even when it is a number or key name; the
        // check below lets frames, key and keyup through without such an object.
        GameObject target = words.Length > 1 ? Find(words[1]) : null;
        if (words.Length > 1 && target == null && command != "frames" && command != "key" && command != "keyup")
        {
            output.WriteLine("No object named " + words[1]);
            return true;
        }
        if ((command == "click" || command == "press") && !target.activeInHierarchy)
        {
            output.WriteLine(words[1] + " is not shown");
            return true;
        }
        KeyCode key;
        int count;
        Vector3 offset;
        switch (command)
        {
            case "quit":
                return false;
            // A count that does not parse falls through to the unknown-command message; zero or a
            // negative count runs no frame.
            case "frames" when words.Length == 2 && int.TryParse(words[1], out count):
                for (int i = 0; i < count; i++) Engine.Frame();
                break;
            case "key" when words.Length == 2 && System.Enum.TryParse(words[1], out key):
            case "keyup" when words.Length == 2 && System.Enum.TryParse(words[1], out key):
                // The two key cases share one body: key sets the key down, keyup sets it up.
                // Enum.TryParse is case-sensitive here, so the name must match the KeyCode member
                // exactly.
                Input.SetKey(key, command == "key");
                break;
            case "click" when TryOffset(words, out offset):
                // The mouse goes to the object's screen point plus the offset, so click btnOk 5 -3
                // puts it at (5, -3, 0) from that point. A refused OnClick is reported, but the
                // mouse press and one frame still follow.
                Input.mousePosition = Camera.main.WorldToScreenPoint(target.transform.position) + offset;
                if (!UICamera.Notify(target, "OnClick", null)) output.WriteLine(words[1] + " is disabled");
                Input.PressMouseButton();
                Engine.Frame();
                break;
            case "press" when TryOffset(words, out offset):
                // Unlike click, press runs no frame; release below sends OnPress false without the
                // active check.
                Input.mousePosition = Camera.main.WorldToScreenPoint(target.transform.position) + offset;
                if (!UICamera.Notify(target, "OnPress", true)) output.WriteLine(words[1] + " is disabled");
                break;
            case "release" when words.Length == 2:
                UICamera.Notify(target, "OnPress", false);
                break;
            case "set" when words.Length == 3:
                output.Write(Set(target, words[2]));
                break;
            case "show" when words.Length == 1:
                output.WriteLine("scene: " + SceneManager.GetActiveScene().name);
                foreach (UILabel label in UnityEngine.Object.FindObjectsOfType<UILabel>())
                    output.WriteLine(label.name + ": " + label.text.Replace("\n", " | "));
                foreach (string text in GUI.labels) output.WriteLine("GUI: " + text);
                break;
            case "show" when words.Length == 2:
                output.Write(Describe(target));
                break;
            default:
                output.WriteLine("Unknown command: " + line.Trim() + "\nCommands: " + Commands);
                break;
        }
        return true;
    }

    /// <summary>By name: in the scene built last (shown or not), else among the active objects.</summary>
    public static GameObject Find(string name)
    {
        Transform found = root != null ? Helper.FindTransform(root.transform, name, true) : null;
        return found != null ? found.gameObject : GameObject.Find(name);
    }

    /// <summary>The optional DX DY after a name, in pixels.</summary>
    static bool TryOffset(string[] words, out Vector3 offset)
    {
        float dx = 0, dy = 0;
        offset = Vector3.zero;
        // Accepts either a bare name (no offset) or a name and two invariant-culture numbers;
        // click btnOk 5 leaves three words and fails, so the command ends as unknown.
        if (words.Length != 2 && (words.Length != 4 || !float.TryParse(words[2], NumberStyles.Float, CultureInfo.InvariantCulture, out dx)
            || !float.TryParse(words[3], NumberStyles.Float, CultureInfo.InvariantCulture, out dy)))
            return false;
        offset = new Vector3(dx, dy, 0);
        return true;
    }

    /// <summary>Moves a control as a player would, so that its event goes out.</summary>
    static string Set(GameObject target, string value)
    {
        UISlider slider = target.GetComponent<UISlider>();
        UIPopupList list = target.GetComponent<UIPopupList>();
        UICheckbox checkbox = target.GetComponent<UICheckbox>();
        UIButton button = target.GetComponent<UIButton>();
        float number;
        bool state;
        // An inactive object or any disabled control stops the change; a plain button passes this
        // check but then falls through to Cannot set.
        if (!target.activeInHierarchy || (slider != null && !slider.enabled) || (list != null && !list.enabled) || (button != null && !button.isEnabled))
            return target.name + " is disabled\n";
        // The slider is tried first, then the list, then the checkbox; a list value must equal an
        // item exactly, and bool.TryParse accepts true or false in any letter case.
        if (slider != null && float.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out number))
            slider.sliderValue = number;
        else if (list != null && list.items.Contains(value))
            list.selection = value;
        else if (checkbox != null && bool.TryParse(value, out state))
            checkbox.isChecked = state;
        else
            return "Cannot set " + target.name + " to " + value + "\n";
        // Success returns an empty string, so Execute prints nothing.
        return "";
    }

    static string Describe(GameObject target)
    {
        Transform t = target.transform;
        var text = new StringWriter();
        // Position and rotation are world values; scale is local.
        text.WriteLine("{0}: position {1} rotation {2} scale {3} active {4}", target.name, t.position, t.eulerAngles, t.localScale, target.activeInHierarchy);
        // Each recognised component adds its own line, so an object with several such components
        // gets several lines.
        foreach (Component c in target.GetComponents<Component>())
        {
            if (c is UICheckbox checkbox) text.WriteLine("  checked: " + checkbox.isChecked);
            if (c is UIButton button) text.WriteLine("  enabled: " + button.isEnabled);
            if (c is UISlider slider) text.WriteLine("  value: " + slider.sliderValue);
            if (c is UIPopupList list) text.WriteLine("  selection: " + list.selection + " of " + string.Join(", ", list.items));
            if (c is UILabel label) text.WriteLine("  text: " + label.text.Replace("\n", " | "));
            if (c is UISprite sprite) text.WriteLine("  sprite: " + sprite.spriteName);
            if (c is UnityEngine.UI.Slider bar) text.WriteLine("  value: " + bar.value + " of " + bar.maxValue);
            if (c is AudioSource audio) text.WriteLine("  playing: " + audio.isPlaying);
            if (c is ParticleSystem particles) text.WriteLine("  emitting: " + particles.enableEmission);
            if (c is WorkpieceSegment segment)
                foreach (var ring in segment.GetSaveData()) text.WriteLine("  ring {0} cut to radius {1:0.000}", ring.Key, ring.Value);
        }
        return text.ToString();
    }
}
