// Stand-in for the Unity player (the host's part): loads the first scene and reads one command a line from
// standard input, running frames (about 60 a second) between commands. See README.md for the commands.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Text;
using System.Threading;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// After type, send, press, key and tap, the player runs a tenth of a second of frames so the
/// command's effects show before the next line. Show and quit return without running frames, and
/// wait runs its own span. A failing command skips those frames and prints its message. Objects are
/// looked up by Named among the active objects in scene-tree order, so NAME#2 means the second
/// active match.
/// </summary>
public static class UnityPlayer
{
    const double FrameSeconds = 1.0 / 60;

    public static int Main(string[] args)
    {
        Console.OutputEncoding = new System.Text.UTF8Encoding(false);
        PlayerLoop.LoadFirstScene(args.Length > 0 ? args[0] : "scLogin");
        Run(0.1);
        string line;
        while (!Application.isQuitting && (line = Console.ReadLine()) != null)
        {
            line = line.Trim();
            if (line == string.Empty || line.StartsWith("#")) continue;
            try
            {
                if (!Command(line)) break;
            }
            catch (Exception e)
            {
                Console.WriteLine("! " + e.Message);
            }
        }
        return 0;
    }

    /// <summary>Runs one command; false ends the player.</summary>
    public static bool Command(string line)
    {
        string[] words = line.Split(new[] { ' ' }, 3, StringSplitOptions.RemoveEmptyEntries);
        string verb = words[0].ToLowerInvariant();
        switch (verb)
        {
            case "quit":
                return false;
            case "show":
                Console.Write(Screen());
                return true;
            case "wait":
                Run(double.Parse(words[1], System.Globalization.CultureInfo.InvariantCulture));
                return true;
            case "type":
                GameObject field = Named(words[1]);
                string text = words.Length > 2 ? words[2] : string.Empty;
                InputField input = field.GetComponents<InputField>().FirstOrDefault();
                Slider slider = field.GetComponents<Slider>().FirstOrDefault();
                if (input != null) input.text = text;
                else if (slider != null) slider.value = float.Parse(text, System.Globalization.CultureInfo.InvariantCulture);
                else field.GetComponent<Text>().text = text;
                break;
            case "send":
                Named(words[1]).SendMessage(words[2].Split(' ')[0], words[2].Contains(" ") ? words[2].Substring(words[2].IndexOf(' ') + 1) : null);
                break;
            case "press":
                Button button = Named(words[1]).GetComponents<Button>().FirstOrDefault();
                if (button == null) throw new ArgumentException(words[1] + " is no button");
                button.onClick.Invoke();
                break;
            case "key":
                Input.PressKey((KeyCode)Enum.Parse(typeof(KeyCode), words[1], true));
                break;
            case "tap":
                Vector3 point = words.Length > 1 ? Camera.main.WorldToScreenPoint(Named(words[1]).transform.position) : Input.mousePosition;
                Input.PressMouse(0, point);
                break;
            default:
                throw new ArgumentException("unknown command: " + verb);
        }
        Run(0.1);
        return true;
    }

    /// <summary>Runs frames, about 60 a second, for that long (five frames at least).</summary>
    public static void Run(double seconds)
    {
        Stopwatch watch = Stopwatch.StartNew();
        for (int frame = 0; frame < 5 || watch.Elapsed.TotalSeconds < seconds; frame++)
        {
            double start = watch.Elapsed.TotalSeconds;
            PlayerLoop.RunFrame();
            if (Application.isQuitting) return;
            int rest = (int)((FrameSeconds - (watch.Elapsed.TotalSeconds - start)) * 1000);
            if (rest > 0) Thread.Sleep(rest);
        }
    }

    /// <summary>The active objects in the order of the scene tree.</summary>
    static List<GameObject> Tree()
    {
        List<GameObject> all = new List<GameObject>();
        foreach (GameObject root in PlayerLoop.AllObjects.Where(o => o.transform.parent == null)) Walk(root.transform, all);
        return all;
    }

    static void Walk(Transform t, List<GameObject> all)
    {
        if (!t.gameObject.activeSelf) return;
        all.Add(t.gameObject);
        foreach (Transform child in t) Walk(child, all);
    }

    /// <summary>NAME, or NAME#N for the N-th active object of that name.</summary>
    public static GameObject Named(string reference)
    {
        string name = reference;
        int index = 1;
        int hash = reference.LastIndexOf('#');
        if (hash > 0 && int.TryParse(reference.Substring(hash + 1), out index)) name = reference.Substring(0, hash);
        else index = 1;
        List<GameObject> found = Tree().Where(o => o.name == name).ToList();
        if (found.Count < index) throw new ArgumentException("no active object " + reference);
        return found[index - 1];
    }

    /// <summary>The screen: the active scene and every active Text and InputField with its text.</summary>
    public static string Screen()
    {
        StringBuilder screen = new StringBuilder("== " + SceneManager.GetActiveScene().name + " ==\n");
        foreach (GameObject o in Tree())
        {
            foreach (Component c in o.GetComponents<Component>())
            {
                if (c is Text && ((Text)c).enabled) Print(screen, o.name, ((Text)c).text);
                else if (c is InputField) Print(screen, o.name + " [입력]", ((InputField)c).text);
            }
        }
        return screen.ToString();
    }

    static void Print(StringBuilder screen, string name, string text)
    {
        screen.Append(name + ": " + (text ?? string.Empty).Replace("\r\n", "\n").Replace("\n", "\n    ") + "\n");
    }
}
