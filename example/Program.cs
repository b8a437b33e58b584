// The start: the host's part of a session as a player would have it. It starts the app
// (ApplicationManager, through the scene), then taps, drags and touches, and prints what the game shows.
using System;
using UnityEngine;

public static class Program
{
    /// <summary>
    /// Each step waits for the state it expects before reading labels. Without those waits, it
    /// would read text from panels that are not yet shown.
    /// </summary>
    public static void Main(string[] args)
    {
        Host.Print = true;
        // The optional first argument names a SystemLanguage, matched case-insensitively. An
        // unknown name makes Enum.Parse throw before the scene starts.
        var language = args.Length > 0 ? Enum.Parse<SystemLanguage>(args[0], true) : SystemLanguage.English;
        // The using block disposes the scene, and so its server, even if a step throws.
        using (var scene = GameScene.Start("DISABLE", language))
        {
            Host.Until(() => scene.CurrentState == ApplicationManager.STATE.MENU);
            Host.Frames(30);
            Show("Title logo", scene.Find("Panel Title Portrait/Logo").GetComponent<UISlicedSprite>().spriteName);
            Show("Ranking page, own rank", Label(scene, "Panel Title Portrait/PanelGroup/Panel Ranking/Label Rank"));
            Show("Sound page, SE switch", Label(scene, "Panel Title Portrait/PanelGroup/Panel Sound/Label SE"));

            // The button sends OnPushGameStart to the title menu. The wait that follows expects
            // the lobby state.
            Host.Click(scene.Find("Panel Title Portrait/PanelGroup/Panel Main/Button GameStart"));
            Host.Until(() => scene.CurrentState == ApplicationManager.STATE.ROBBY);
            Host.Frames(2);
            Show("Lobby", Label(scene, "Panel Robby/Label Name") + ", level " + Label(scene, "Panel Robby/Label Level") + ", coins " + Label(scene, "Panel Robby/Label Coin"));

            Host.Click(scene.Find("Panel Robby/Button Start"));
            Host.Until(() => scene.CurrentState == ApplicationManager.STATE.GAME);
            Host.Frames(5);
            // Closes up to three tutorial pages. The loop stops early once the panel has been
            // deactivated.
            for (int panel = 0; panel < 3 && scene.Find("Panel Tutorial Portrait").activeSelf; panel++)
            {
                Show("Tutorial panel", Label(scene, "Panel Tutorial Portrait/Label Number"));
                Host.Click(scene.Find("Panel Tutorial Portrait/Button Close"));
                Host.Frames(2);
            }
            Host.Seconds(2);
            Show("Run", Label(scene, "Panel HUD/Label Distance") + ", coins " + Label(scene, "Panel HUD/Label Coin"));

            // Right half: jump.
            Host.SetTouches(new Touch(new Vector2(600, 300), TouchPhase.Began));
            Host.Frames(1);
            Host.SetTouches();
            Host.Seconds(0.3f);
            // The height is printed to one decimal, 0.3 seconds after the tap.
            Show("Jump, height", scene.Game.CurrentCharacter.transform.position.y.ToString("F1"));
            // The feet are stretched only once the runner is back on the ground.
            Host.Until(() => scene.Game.CurrentCharacter.IsGround(), 5);
            // Left half: slide up to stretch the feet, then let go.
            for (int i = 0; i < 20; i++)
            {
                // The finger starts at y 300 and moves up 10 per frame. Over twenty frames, the
                // first is Began and the last Moved is at y 490.
                Host.SetTouches(new Touch(new Vector2(100, 300 + 10 * i), i == 0 ? TouchPhase.Began : TouchPhase.Moved));
                Host.Frames(1);
            }
            Show("Stretched, height", scene.Game.CurrentCharacter.transform.position.y.ToString("F1"));
            Host.SetTouches(new Touch(new Vector2(100, 500), TouchPhase.Ended));
            Host.Frames(1);
            Host.SetTouches();
            Host.Seconds(3);
            Show("Run", Label(scene, "Panel HUD/Label Distance") + ", coins " + Label(scene, "Panel HUD/Label Coin"));

            // Waits for the run to end in the result screen.
            Host.Until(() => scene.CurrentState == ApplicationManager.STATE.RESULT, 60);
            Host.Seconds(4);
            Show("Result", Label(scene, "Panel Result/Label Distance") + "m, happy points " + Label(scene, "Panel Result/None Bonus/Label HappyPoint")
                + ", regeneration " + Label(scene, "Panel Result/Label EarthRegeneration") + "% (" + Label(scene, "Panel Result/Label EarthRegenerationDiff") + ")");
            Host.Click(scene.Find("Panel Result/Button Robby"));
            Host.Until(() => scene.CurrentState == ApplicationManager.STATE.ROBBY);
            Host.Frames(2);
            Show("Lobby", Label(scene, "Panel Robby/Label Name") + ", coins " + Label(scene, "Panel Robby/Label Coin"));
            // Counts errors the host recorded during the whole session.
            Console.WriteLine(Host.Errors.Count == 0 ? "No errors." : Host.Errors.Count + " errors logged.");
        }
    }

    static string Label(GameScene scene, string path)
    {
        return scene.Find(path).GetComponent<UILabel>().text;
    }

    static void Show(string what, string text)
    {
        Console.WriteLine("== " + what + ": " + text);
    }
}
