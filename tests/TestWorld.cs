/*
 * Gives each test a fresh engine, its own temporary save folder and a captured console log, and
 * disables parallel test runs because the engine, console and environment are shared by the whole
 * process. Disposal reads engine exceptions before resetting, restores the console, fails the test
 * if any exception occurred, and deletes the save folder.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>A fresh engine, save folder and log for one test; the example's scenes are registered.</summary>
public sealed class TestWorld : IDisposable {
    private readonly TextWriter console = Console.Out;
    private readonly StringWriter log = new StringWriter();
    public readonly string SaveDir = Path.Combine(Path.GetTempPath(), "playworld-test-" + Guid.NewGuid().ToString("N"));

    public TestWorld() {
        Host.Reset();
        Screen.width = 1920;
        Screen.height = 1080;
        // The save folder is passed through an environment variable, so PlayerPrefs.json is
        // written under this test's folder.
        Environment.SetEnvironmentVariable(Application.SaveFolderSetting, SaveDir);
        Console.SetOut(log);
        Scenes.Register();
    }

    public string Log { get { return log.ToString(); } }

    /// <summary>Loads the game scene and waits until it runs, with the tutorial already done unless asked.</summary>
    public void StartGame(bool ftueDone = true) {
        if (ftueDone) PlayerPrefs.SetInt(Scenes.FTUEStorageKey, 1);
        Host.LoadScene("Game");
        Host.RunSeconds(1f);
    }

    public static GameObject Object(string name) {
        // Includes inactive objects; throws if no object has the name, and returns the first match
        // if several do.
        return UnityEngine.Object.FindObjectsOfType<Transform>(true).Select(t => t.gameObject).First(go => go.name == name);
    }

    public static T Get<T>(object target, string field) { return (T)Scenes.Field(target, field).GetValue(target); }

    public static void Run(params string[] commands) {
        foreach (var command in commands) Assert.True(Program.Execute(command));
    }

    public void Dispose() {
        // Exceptions are read before the reset, and the console is restored before the assertion
        // so a failing test does not leave output redirected.
        var exceptions = Host.Exceptions.ToList();
        Host.Reset();
        Console.SetOut(console);
        Assert.Empty(exceptions);
        if (Directory.Exists(SaveDir)) Directory.Delete(SaveDir, true);
    }
}
