/*
 * Base class for the scene tests. Start disposes any earlier scene before starting a new one and
 * waits until it has a state, so a test can restart mid-way. Dispose closes the last scene after
 * each test. The helpers find objects by path, read label text, click and then step one frame,
 * wait for a state, and fail with the collected errors joined by newlines.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;

// The engine stand-in's state is global: one test at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Each test starts the app through the example's scene.</summary>
public abstract class SceneTest : IDisposable
{
    protected GameScene Scene;

    protected GameScene Start(string interstitial = "DISABLE", SystemLanguage language = SystemLanguage.English, bool clearSave = true)
    {
        Scene?.Dispose();
        Scene = GameScene.Start(interstitial, language, clearSave);
        Assert.True(Host.Until(() => Scene.CurrentState != null), "no state after start-up");
        return Scene;
    }

    public void Dispose() { Scene?.Dispose(); }

    protected GameObject Find(string path) { return Scene.Find(path); }
    protected string Text(string path) { return Find(path).GetComponent<UILabel>().text; }
    protected void Click(string path) { Host.Click(Find(path)); Host.Frames(1); }

    protected void Reach(ApplicationManager.STATE state, float seconds = 10)
    {
        // When the wait fails, the message names the state that was reached instead.
        Assert.True(Host.Until(() => Scene.CurrentState == state, seconds), "state " + Scene.CurrentState + " instead of " + state);
    }

    protected static void NoErrors() { Assert.True(Host.Errors.Count == 0, string.Join("\n", Host.Errors)); }
}
