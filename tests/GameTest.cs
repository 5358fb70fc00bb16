/*
 * Base for the xUnit test classes. Each instance gets its own temporary data folder and log
 * capture, and Dispose tears the engine down and fails the test if the engine counted any
 * exception. Tests run one at a time because they share static state, such as Engine,
 * UserData.CurrentLevel, GameManager.playType and the environment variables. Start always boots
 * through the Menu before loading another scene, and the helpers resolve objects by path through
 * Commands.
 */
using System;
using System.IO;
using System.Linq;
using Host;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Each test runs on a fresh engine with an empty persistent folder.</summary>
public abstract class GameTest : IDisposable
{
    /// <summary>
    /// A new GUID for each test instance keeps each test's persistent folder apart from those of
    /// other tests.
    /// </summary>
    protected readonly string dataDir = Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N"));
    protected readonly System.Collections.Generic.List<string> Log = new System.Collections.Generic.List<string>();

    protected GameTest()
    {
        Application.logMessageReceived += Keep;
        Directory.CreateDirectory(dataDir);
        Environment.SetEnvironmentVariable("PERSISTENT_DATA_PATH", dataDir);
        // Every test begins on level 1 in classic mode; a test that needs another level or mode
        // sets it before calling Start.
        UserData.CurrentLevel = 1;
        GameManager.playType = PlayType.classic;
    }

    /// <summary>Starts at a scene; the Menu is past its first launch unless firstLaunch.</summary>
    protected void Start(string scene = "Menu", bool firstLaunch = false)
    {
        Engine.Reset();
        if (!firstLaunch) PlayerPrefs.SetInt("TutorialLoaded", 1);
        // Every start goes through Menu and one step, then loads the wanted scene and steps once
        // more, so Main is always entered after the menu has run.
        Scenes.Start("Menu");
        Engine.Step();
        if (scene == "Menu") return;
        Engine.LoadScene(scene);
        Engine.Step();
    }

    protected static void Run(params string[] commands)
    {
        foreach (var c in commands) Commands.Run(c);
    }

    protected static GameObject Find(string path) => Commands.Find(path);

    protected static string TextOf(string path) => Find(path).GetComponent<Text>().text;

    protected static T Get<T>(string path) => Find(path).GetComponent<T>();

    void Keep(string message, string stackTrace, LogType type) => Log.Add(message);

    protected bool Logged(string line) => Log.Contains(line);

    protected static float Music => SoundManager.instance.GetMusic().time;

    public void Dispose()
    {
        Application.logMessageReceived -= Keep;
        // The count is read before Reset and asserted only after cleanup, so a test that raised an
        // exception still fails, yet leaves neither the engine state nor the temp folder behind.
        int exceptions = Engine.exceptionCount;
        Engine.Reset();
        // A folder that cannot be removed is left in the temp directory rather than failing the
        // test.
        try { Directory.Delete(dataDir, true); } catch (IOException) { }
        Assert.Equal(0, exceptions);
    }
}
