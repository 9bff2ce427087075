using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test is a fresh install: a new data folder, a fresh engine and stand-ins, the game's
/// statics as at launch, and the start screen loaded as the example loads it.
/// </summary>
public abstract class GameTest : IDisposable
{
    protected readonly string folder = Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N"));

    // The game's statics as the first test found them: their values at launch.
    static readonly Dictionary<FieldInfo, object> launchStatics = typeof(StatsManager).Assembly.GetTypes()
        .Where(t => !t.IsGenericTypeDefinition)
        .SelectMany(t => t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
        .Where(f => !f.IsLiteral && !f.IsInitOnly)
        .ToDictionary(f => f, f => f.GetValue(null));

    protected GameTest()
    {
        Environment.SetEnvironmentVariable("GAMESPARKS_OFFLINE", null);
        Environment.SetEnvironmentVariable("FACEBOOK_NAME", "Ada Lovelace");
        Launch();
    }

    /// <summary>
    /// Starts the game (again) on the same data folder, as a new run on the same phone.
    /// </summary>
    protected void Launch()
    {
        foreach (var entry in launchStatics)
            entry.Key.SetValue(null, entry.Value);
        Host.Reset(folder);
        Scenes.Register();
        Host.LoadScene(0);
        Wait(0.2f);
    }

    public void Dispose()
    {
        Directory.Delete(folder, true);
    }

    protected static void Wait(float seconds)
    {
        Host.Run(seconds);
    }

    protected static T Find<T>(string name)
    {
        return GameObject.Find(name).GetComponent<T>();
    }

    /// <summary>
    /// Presses the shown button of that name, as the player's finger does.
    /// </summary>
    protected static void Click(string button)
    {
        Commands.Execute("click \"" + button + "\"", TextWriter.Null);
    }

    /// <summary>
    /// What the example answers to a typed line.
    /// </summary>
    protected static string Typed(string line)
    {
        var answer = new StringWriter();
        Commands.Execute(line, answer);
        return answer.ToString();
    }

    protected static void SignIn()
    {
        Click("FacebookLoginButton");
        Wait(0.3f);
    }

    /// <summary>
    /// Loads a scene through the game's LevelManager, as its buttons do.
    /// </summary>
    protected static void Load(int buildIndex)
    {
        LevelManager.SCENE_INDEX_TO_CHANGE = buildIndex;
        Find<LevelManager>("Level Manager").SelectLevel();
        Wait(0.7f);
    }

    /// <summary>
    /// Holds the joystick pushed fully to a side (right unless told) for the given time.
    /// </summary>
    protected static void Hold(float seconds, float x = 200, float y = 100)
    {
        Host.Press(100, 100);
        Host.Frame();
        Host.Move(x, y);
        Wait(seconds);
        Host.Release();
        Host.Frame();
    }

    protected static void DoubleTap()
    {
        Host.Press(100, 100);
        Host.Frame();
        Host.Release();
        Host.Frame();
        Host.Press(100, 100);
        Host.Frame();
    }

    /// <summary>
    /// What the game logs while the action runs.
    /// </summary>
    protected static string Logged(Action action)
    {
        TextWriter console = Console.Out;
        var log = new StringWriter();
        Console.SetOut(log);
        try
        {
            action();
        }
        finally
        {
            Console.SetOut(console);
        }
        return log.ToString();
    }

    protected static bool Active(string name)
    {
        return GameObject.Find(name) != null;
    }
}
