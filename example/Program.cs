// The host: registers the scenes, loads the first, runs frames in real time (about 60 a second) and
// turns typed lines into the user's input until quit or the end of the input. Type help for the commands.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;

internal static class Program
{
    private const string Help = "click <path> | hover <path> | unhover <path> | type <path> <text> | pick <path> <index> | key <KeyCode> | show | tree [path] | quit\n"
        + "paths run from a root object, e.g. MainMenu/EnetServerConnectorUI/m_JoinButon";

    private static void Main()
    {
        Scenes.Register();
        SceneManager.LoadScene(0);
        ConcurrentQueue<string> lines = new ConcurrentQueue<string>();
        new Thread(() =>
        {
            string line;
            while ((line = Console.ReadLine()) != null)
            {
                lines.Enqueue(line);
            }
            // End of input counts as quit, so a piped script ends the host once its lines run out.
            lines.Enqueue("quit");
        }) { IsBackground = true }.Start();
        Console.WriteLine("type help for the commands");

        List<KeyCode> held = new List<KeyCode>();
        Stopwatch clock = Stopwatch.StartNew();
        double last = 0;
        bool running = true;
        while (running && !UnityEngine.Application.isQuitRequested)
        {
            // Keys from "key" stay down for exactly one frame. They are released here, before this
            // frame's lines run and may press them again.
            foreach (KeyCode key in held)
            {
                UnityEngine.Input.Release(key);
            }
            held.Clear();
            while (lines.TryDequeue(out string line))
            {
                try
                {
                    // A quit still lets the remaining queued lines and this frame run. The loop
                    // ends after that.
                    running &= Run(line.Trim(), held);
                }
                catch (Exception e)
                {
                    // A failing command, such as a bad number or an unknown key name, prints its
                    // message and the host keeps running.
                    Console.WriteLine(e.Message);
                }
            }
            double now = clock.Elapsed.TotalSeconds;
            // The delta is the real time since the last frame, sleep included. The first one
            // counts from the clock's start.
            EngineHost.RunFrame((float)(now - last));
            last = now;
            // Sleeps out the rest of a 1/60 s slot. A frame that took 5 ms sleeps 11 ms; one over
            // 16.7 ms sleeps 0.
            Thread.Sleep(Math.Max(0, (int)((1.0 / 60 - (clock.Elapsed.TotalSeconds - now)) * 1000)));
        }
        EngineHost.Quit();
    }

    private static bool Run(string line, List<KeyCode> held)
    {
        // At most three parts, so the text of "type" keeps its spaces: "type A/B hi there" gives
        // type, A/B and "hi there".
        string[] parts = line.Split(' ', 3, StringSplitOptions.RemoveEmptyEntries);
        string command = parts.Length > 0 ? parts[0] : "";
        if (command != "type" && command != "pick" && parts.Length > 1)
        {
            // A lone path may hold spaces.
            parts = new[] { command, line.Substring(command.Length).Trim() };
        }
        switch (command)
        {
            case "":
                break;
            case "quit":
                return false;
            case "click":
                Send<IPointerClickHandler>(parts, h => h.OnPointerClick(new PointerEventData()));
                break;
            case "hover":
                Send<IPointerEnterHandler>(parts, h => h.OnPointerEnter(new PointerEventData()));
                break;
            case "unhover":
                Send<IPointerExitHandler>(parts, h => h.OnPointerExit(new PointerEventData()));
                break;
            case "type":
                // Without text the field is cleared.
                SceneBuilder.Find(parts[1]).GetComponent<TMP_InputField>().text = parts.Length > 2 ? parts[2] : "";
                break;
            case "pick":
                SceneBuilder.Find(parts[1]).GetComponent<TMP_Dropdown>().value = int.Parse(parts[2]);
                break;
            case "key":
                // Key names match in any case.
                KeyCode key = Enum.Parse<KeyCode>(parts[1], true);
                UnityEngine.Input.Press(key);
                held.Add(key);
                break;
            case "show":
                foreach (TMP_Text text in UnityEngine.Object.FindObjectsOfType<TMP_Text>())
                {
                    if (!string.IsNullOrEmpty(text.text))
                    {
                        Console.WriteLine(Path(text.transform) + ": " + text.text);
                    }
                }
                foreach (TMP_InputField field in UnityEngine.Object.FindObjectsOfType<TMP_InputField>())
                {
                    Console.WriteLine(Path(field.transform) + " [field]: " + field.text);
                }
                break;
            case "tree":
                // With a path only that object's subtree is printed, otherwise every root's.
                foreach (Transform root in parts.Length > 1 ? new List<Transform> { SceneBuilder.Find(parts[1]).transform } : SceneBuilder.Roots())
                {
                    Tree(root, "");
                }
                break;
            default:
                Console.WriteLine(Help);
                break;
        }
        return true;
    }

    private static void Send<T>(string[] parts, Action<T> send)
    {
        GameObject target = SceneBuilder.Find(parts[1]);
        // Every component implementing T gets the event, not only the first.
        List<Component> handlers = SceneBuilder.Components(target).FindAll(c => c is T);
        if (handlers.Count == 0)
        {
            Console.WriteLine("nothing there takes that: " + parts[1]);
        }
        foreach (Component handler in handlers)
        {
            // Cast through object because T has no constraint.
            send((T)(object)handler);
        }
    }

    private static void Tree(Transform t, string indent)
    {
        List<string> components = new List<string>();
        foreach (Component c in SceneBuilder.Components(t.gameObject))
        {
            if (!(c is Transform))
            {
                components.Add(c.GetType().Name);
            }
        }
        Console.WriteLine(indent + Path(t) + (components.Count > 0 ? " [" + string.Join(", ", components) + "]" : ""));
        // Inactive children and everything below them are left out. The starting object is printed
        // whether active or not.
        foreach (Transform child in t)
        {
            if (child.gameObject.activeSelf)
            {
                Tree(child, indent + "  ");
            }
        }
    }

    private static string Path(Transform t)
    {
        // A slash path from the root object, in the form the commands take.
        return t.parent == null ? t.name : Path(t.parent) + "/" + t.name;
    }
}
