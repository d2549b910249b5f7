/*
 * Drives the game from a text script. Main points the save folder at PERSISTENT_DATA_PATH when it
 * is set, registers the scenes and loads MainMenu. It then reads standard input one line at a time
 * and hands each line to Run, which dispatches on the first word. After most commands Run steps
 * one more frame, so a command takes effect before the next line is read. Find, Press, Swipe and
 * Show turn commands into object lookups, method calls, touches or a printed tree.
 */
using System;
using System.Globalization;
using System.Linq;
using UnityEngine;

/// <summary>
/// The start: does the host's part. Loads MainMenu, then runs one command a line from standard
/// input until quit, the end of input or Application.Quit.
/// </summary>
public static class Program
{
    #region Start
    public static void Main()
    {
        // When PERSISTENT_DATA_PATH is unset, the ?? keeps the current path. DataManager builds
        // its save file path from this value.
        Application.persistentDataPath = Environment.GetEnvironmentVariable("PERSISTENT_DATA_PATH") ?? Application.persistentDataPath;
        Scenes.Register();
        Start();
        string line;
        // The loop stops on a quit request, at end of input where ReadLine returns null, or when
        // Run answers false for quit.
        while (!Application.quitRequested && (line = Console.ReadLine()) != null)
        {
            try
            {
                if (!Run(line))
                {
                    break;
                }
            }
            catch (Exception e) when (e is ArgumentException || e is FormatException || e is IndexOutOfRangeException)
            {
                Console.WriteLine("? " + e.Message);
            }
        }
    }

    /// <summary>
    /// Loads MainMenu and runs its first frame.
    /// </summary>
    public static void Start()
    {
        UnityEngine.SceneManagement.SceneManager.LoadScene("MainMenu");
        Host.Frame();
        Host.Frame();
    }
    #endregion

    #region Commands
    /// <summary>
    /// Runs one command; answers false on quit.
    /// </summary>
    public static bool Run(string line)
    {
        // RemoveEmptyEntries lets repeated spaces separate words and turns a blank line into an
        // empty array, whose first word is null.
        var args = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        switch (args.FirstOrDefault())
        {
            case null:
                return true;
            case "quit":
                return false;
            case "wait":
                // Runs round(seconds × 60) frames and stops early on a quit request: "wait 0.5"
                // gives 30 frames. Like the other early returns, it skips the shared frame at the
                // end.
                for (int i = 0; i < Math.Round(float.Parse(args[1], CultureInfo.InvariantCulture) * 60) && !Application.quitRequested; i++)
                {
                    Host.Frame();
                }
                return true;
            case "press":
                // Words after the method name become its arguments, and their count picks the
                // method.
                Press(Find(args[1]), args[2], args.Skip(3).ToArray());
                break;
            case "swipe":
                Swipe(float.Parse(args[1], CultureInfo.InvariantCulture), float.Parse(args[2], CultureInfo.InvariantCulture),
                    args.Length > 3 ? int.Parse(args[3]) : 10);
                break;
            case "key":
                Host.KeyDown(Enum.Parse<KeyCode>(args[1]));
                break;
            case "activate":
            case "deactivate":
                Find(args[1]).SetActive(args[0] == "activate");
                break;
            case "finish":
                // Words 2 to 4 become the objectives done, with "1" meaning done: "finish 1 0 1"
                // gives true, false, true. Fewer words give a shorter array.
                Host.Guard(() => LevelManager.Instance.CompleteLevel(args.Skip(1).Take(3).Select(a => a == "1").ToArray()));
                break;
            case "platform":
                Application.platform = Enum.Parse<RuntimePlatform>(args[1]);
                return true;
            case "show":
                // Without a name, every root object is printed together with its children.
                var shown = args.Length > 1 ? new[] { Find(args[1]) } : Host.Objects.Where(o => o.transform.parent == null).ToArray();
                foreach (var go in shown)
                {
                    Show(go, "");
                }
                return true;
            default:
                Console.WriteLine("commands: wait S | press OBJECT METHOD [ARGS] | swipe FROMX TOX [FRAMES] | key NAME | "
                    + "activate OBJECT | deactivate OBJECT | finish A B C | platform NAME | show [OBJECT] | quit");
                return true;
        }
        // press, swipe, key, activate, deactivate and finish end here with one frame; for swipe
        // this is the frame that carries its Ended touch.
        Host.Frame();
        return true;
    }

    /// <summary>
    /// The object of that name, an active one first.
    /// </summary>
    public static GameObject Find(string name)
    {
        // Ordering on !activeInHierarchy puts active objects first, and the stable sort keeps
        // Host.Objects order among equals. No match throws ArgumentException, which Main reports.
        return Host.Objects.Where(o => o.name == name).OrderBy(o => !o.activeInHierarchy).FirstOrDefault()
            ?? throw new ArgumentException("no object " + name);
    }

    /// <summary>
    /// Calls a public method of a component on the object, as a UI button bound to it would.
    /// </summary>
    private static void Press(GameObject go, string method, string[] args)
    {
        foreach (var component in go.GetComponents<Component>())
        {
            // GetMethods lists public methods only, inherited ones included. A match needs the
            // same name and exactly as many parameters as words given.
            var target = component.GetType().GetMethods()
                .FirstOrDefault(m => m.Name == method && m.GetParameters().Length == args.Length);
            if (target != null)
            {
                // Each word is converted with invariant culture, so "0.5" reaches a float
                // parameter as 0.5 whatever the system locale.
                var values = target.GetParameters()
                    .Select((p, i) => Convert.ChangeType(args[i], p.ParameterType, CultureInfo.InvariantCulture)).ToArray();
                Host.Guard(() => target.Invoke(component, values));
                return;
            }
        }
        // Reached only when no component fits; it prints instead of throwing, so Run still runs
        // its frame.
        Console.WriteLine("no method " + method + " on " + go.name);
    }

    /// <summary>
    /// One finger down at fromX, moved to toX over the frames, lifted.
    /// </summary>
    private static void Swipe(float fromX, float toX, int frames)
    {
        Touch At(float x, TouchPhase phase) => new Touch { position = new Vector2(x, Screen.height / 2f), phase = phase };
        Host.Touches(At(fromX, TouchPhase.Began));
        Host.Frame();
        // Step i moves to fromX + (toX − fromX) × i / frames, with one frame each: "swipe 100 300
        // 4" moves to 150, 200, 250 and 300. With 0 frames, Began is followed directly by Ended.
        for (int i = 1; i <= frames; i++)
        {
            Host.Touches(At(fromX + (toX - fromX) * i / frames, TouchPhase.Moved));
            Host.Frame();
        }
        Host.Touches(At(toX, TouchPhase.Ended));
    }

    /// <summary>
    /// Prints depth first, indenting two more spaces per level. The inactive mark uses activeSelf,
    /// so a child hidden only through its parent is not marked.
    /// </summary>
    private static void Show(GameObject go, string indent)
    {
        Console.WriteLine(indent + go.name + (go.activeSelf ? "" : " (inactive)") + ": "
            + string.Join("; ", go.GetComponents<Component>().Select(c => c.Describe())));
        foreach (Transform child in go.transform)
        {
            Show(child.gameObject, indent + "  ");
        }
    }
    #endregion
}
