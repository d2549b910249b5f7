using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test gets its own save folder and a fresh engine world with the example's scenes, the
/// main menu loaded and run for its first frame.
/// </summary>
public abstract class GameTest
{
    protected GameTest()
    {
        Application.persistentDataPath = Directory.CreateTempSubdirectory("save").FullName;
        Restart();
    }

    /// <summary>
    /// The program started again on the same save folder: a new world, the save read from disk.
    /// </summary>
    protected static void Restart()
    {
        Host.Reset();
        typeof(DataManager).GetField("_save", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
        Scenes.Register();
        Program.Start();
    }

    protected static void Run(params string[] commands)
    {
        foreach (var command in commands)
        {
            Program.Run(command);
        }
    }

    /// <summary>
    /// Loads a scene the way the game's own code does, then runs its first frame.
    /// </summary>
    protected static void Load(System.Action load)
    {
        load();
        Run("wait 0.04");
    }

    protected static T Get<T>(string name) => Program.Find(name).GetComponent<T>();

    protected static bool Active(string name) => Program.Find(name).activeInHierarchy;

    protected static string Scene => SceneManager.GetActiveScene().name;

    protected static string SaveFile => File.ReadAllText(Path.Combine(Application.persistentDataPath, "save.json"));

    protected static string[] Triggers(string name) => Get<Animator>(name).triggers.ToArray();
}
