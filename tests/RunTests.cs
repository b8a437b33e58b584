/*
 * Plays whole runs through the scene harness and checks movement, stamina, pickups, boost, damage,
 * death and retry. It reads the runner's public members, and reads or writes its private fields by
 * name. Each test begins with Run, or with Start and clicks through the lobby, and then acts
 * through two helpers. Touch feeds input that Host keeps for a fixed number of frames. Pick fires
 * a pickup by sending the trigger message to the runner's Ball child with a named collider.
 * Runner, Stamina and Scaffold are looked up again on every access, so after a retry they follow
 * the new character.
 */
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>The run: touches, feet, jumps, stamina, pickups, boost, death.</summary>
public class RunTests : SceneTest
{
    Character Runner { get { return Scene.Game.CurrentCharacter; } }
    /// <summary>
    /// m_CurrentStamina is a private field read by its name through GameScene.Get, so renaming it
    /// breaks every stamina assertion in this class.
    /// </summary>
    float Stamina { get { return GameScene.Get<float>(Runner, "m_CurrentStamina"); } }
    Transform Scaffold { get { return Runner.transform.FindChild("Scaffold"); } }

    /// <summary>
    /// Marks the tutorial finished before switching state, unlike the lobby path of the first test,
    /// where the tutorial panel shows and has to be closed. It gives the game state two frames to
    /// set up, then allows up to 2 seconds for the runner to become enabled.
    /// </summary>
    Character Run()
    {
        Start();
        CustomSaveData.save_field.HasFinishedTutorial = true;
        App.State.Change(ApplicationManager.STATE.GAME);
        Host.Frames(2);
        Assert.True(Host.Until(() => Runner.enabled, 2));
        return Runner;
    }

    /// <summary>
    /// The touch always sits at y 300, and x picks the side: these tests use 600 for jumping and
    /// 100 for the feet. The touch is held for the given frames (3 by default) and then cleared, so
    /// a Stationary or Moved phase lasts only as long as the call.
    /// </summary>
    void Touch(float x, TouchPhase phase, int frames = 3)
    {
        Host.SetTouches(new Touch(new Vector2(x, 300), phase));
        Host.Frames(frames);
        Host.SetTouches();
    }

    /// <summary>
    /// Collects an item without moving the runner: the first Collider2D with that name is passed to
    /// the Ball's OnTriggerEnter2D. First throws when no such collider exists, which fails the
    /// test.
    /// </summary>
    void Pick(string name)
    {
        var item = GameObject.FindObjectsOfType(typeof(Collider2D)).Cast<Collider2D>().First(c => c.name == name);
        Runner.transform.FindChild("Ball").gameObject.SendMessage("OnTriggerEnter2D", item);
    }

    [Fact]
    public void ARunFromTheLobbyRunsPicksUpAndEndsInTheResult()
    {
        Start();
        Click("Panel Title Portrait/PanelGroup/Panel Main/Button GameStart");
        Reach(ApplicationManager.STATE.ROBBY);
        Click("Panel Robby/Button Start");
        Reach(ApplicationManager.STATE.GAME);
        Assert.True(Find("Panel HUD").activeSelf);
        Assert.True(Find("Panel Tutorial Portrait").activeSelf);
        Click("Panel Tutorial Portrait/Button Close");
        Assert.Contains("Start Effect:Default", Host.Played);
        Host.Seconds(2);
        // A float Equal with precision 0 rounds both sides, so 60.3 matches 60. The HUD label
        // shows the integer part with an m suffix, so 60.3 shows as 60m.
        Assert.Equal(60f, Runner.CurrentDistance, 0);
        Assert.Equal((int)Runner.CurrentDistance + "m", Text("Panel HUD/Label Distance"));
        Assert.Equal("5", Text("Panel HUD/Label Coin"));
        Assert.Contains("sound:COIN5", Host.Played);
        Assert.InRange(Object.FindObjectOfType<FlowerManager>().transform.childCount, 6, 8);
        // The camera must lead the runner by 5 units, compared to two decimal places.
        Assert.Equal(Runner.CurrentDistance + 5, Object.FindObjectOfType<CameraMove>().transform.position.x, 2);
        Assert.True(Object.FindObjectOfType<BackgroundRepeat>().m_cacheTranses[0].position.x < -3);
        // No input is given after this point, so the run has to end by itself within 40 seconds.
        Assert.True(Host.Until(() => Scene.CurrentState == ApplicationManager.STATE.RESULT, 40));
        Assert.False(Find("Panel HUD").activeSelf);
        Assert.Contains("Sprite:Corpse", Host.Played);
        Assert.Equal(Runner.CurrentDistance, Scene.Game.GetPlayerDistance());
        Assert.Equal(5, Scene.Game.GetPlayerHappyPoint());
        NoErrors();
    }

    [Fact]
    public void RightTouchesJumpOnTheGroundAndHoverInTheAir()
    {
        Run();
        // A Began touch on the right side while grounded jumps: vertical velocity equals
        // JumpVelocity to one decimal, and the private jump counter becomes 1.
        Touch(600, TouchPhase.Began);
        Assert.Equal(Runner.JumpVelocity, Runner.m_RigidBody.velocity.y, 1);
        Assert.Equal(1, GameScene.Get<int>(Runner, "m_JumpCount"));
        Host.Seconds(0.3f);
        Assert.False(Runner.IsGround());
        Assert.True(Object.FindObjectOfType<CameraMove>().MainCamera.ZoomFactor < 1f);
        // Holding the touch in the air sets gravity to 0.5. A new Began touch while airborne
        // hovers with zero gravity at HoverVelocity, and 0.2 seconds later gravity is 0.5 again.
        Touch(600, TouchPhase.Stationary);
        Assert.Equal(0.5f, Runner.m_RigidBody.gravityScale);
        Touch(600, TouchPhase.Began);
        Assert.Equal(0f, Runner.m_RigidBody.gravityScale);
        Assert.Equal(Runner.HoverVelocity, Runner.m_RigidBody.velocity.y, 1);
        Host.Seconds(0.2f);
        Assert.Equal(0.5f, Runner.m_RigidBody.gravityScale);
        Assert.True(Host.Until(() => Runner.IsGround(), 5));
        Host.Seconds(0.3f);
        // Two Jump calls in the same frame after landing still leave the counter at 1.
        Runner.Jump();
        Runner.Jump();
        Assert.Equal(1, GameScene.Get<int>(Runner, "m_JumpCount"));
        // With the counter forced to MultiJumpMax, a further Jump is refused and m_IsJumping stays
        // false.
        Host.Set(Runner, "m_JumpCount", Runner.MultiJumpMax);
        Host.Seconds(0.3f);
        Runner.Jump();
        Assert.False(GameScene.Get<bool>(Runner, "m_IsJumping"));
    }

    [Fact]
    public void LeftTouchesStretchTheFeetWithinTheLimitAndLettingGoFoldsThem()
    {
        Run();
        // Sixty frames of 1/30 second each drag a left touch upward 10 pixels per frame, 590
        // pixels in all. That reaches the limit: the scaffold's local y ends at -MaxExtension
        // while the runner rises to MaxExtension, so the scaffold stays at world height 0.
        for (int i = 0; i < 60; i++)
        {
            Host.SetTouches(new Touch(new Vector2(100, 300 + 10 * i), i == 0 ? TouchPhase.Began : TouchPhase.Moved));
            Host.Frames(1, 1f / 30f);
        }
        Assert.Equal(-Runner.MaxExtension, Scaffold.localPosition.y, 3);
        Assert.Equal(Runner.MaxExtension, Runner.transform.position.y, 0);
        Assert.Equal(0f, Scaffold.position.y, 1);
        Assert.True(Runner.feet.All(f => f.gameObject.activeSelf && f.dimensions.y > 150));
        // After release and 0.2 seconds the scaffold is back at local 0 and every foot is at
        // MinimumFootLength. Assert.Single then checks that the fold sound played exactly once.
        Touch(100, TouchPhase.Ended);
        Host.Seconds(0.2f);
        Assert.Equal(0f, Scaffold.localPosition.y);
        Assert.True(Runner.feet.All(f => f.dimensions.y == Runner.MinimumFootLength));
        Assert.True(Host.Until(() => Runner.IsGround(), 5));
        Assert.Single(Host.Played, "sound:FOLD");
    }

    [Fact]
    public void StaminaDrainsIntoTheGaugeAndPickupsAddCoinsAndHeal()
    {
        Run();
        Host.Seconds(0.5f);
        // Stamina drains linearly: with a max of 100 and a speed of 10 per second, 0.5 seconds
        // leave 95.
        Assert.Equal(Runner.StaminaMax - 0.5f * Runner.StaminaReduceSpeed, Stamina, 0);
        // The gauge fills with the used share, 1 - current/max, so 95 of 100 gives a fill of 0.05.
        Assert.Equal(1 - Stamina / Runner.StaminaMax, Find("Panel HUD/Sprite Stamina").GetComponent<UIFilledSprite>().fillAmount, 3);
        // Stamina is set low first so the heal has room below the maximum.
        Host.Set(Runner, "m_CurrentStamina", 100f);
        Pick("Heart");
        // A heart adds 20 percent of StaminaMax, and one frame later its Item object is gone.
        Assert.Equal(100 + 0.2f * Runner.StaminaMax, Stamina, 0);
        Host.Frames(1);
        Assert.Null(GameObject.FindObjectsOfType(typeof(Item)).FirstOrDefault(i => i.name == "Heart"));
        Assert.Contains("sound:HEEL", Host.Played);
        Pick("Coin5");
        Assert.Equal(5, Runner.CurrentCoin);
        Assert.Contains("sound:COIN5", Host.Played);
        // No second 5 is added while running on for two seconds, so the picked Coin5 counts once.
        Host.Seconds(2);
        Assert.Equal(5, Runner.CurrentCoin);
        // At full stamina, AddStamina(50) is capped at StaminaMax.
        Host.Set(Runner, "m_CurrentStamina", Runner.StaminaMax);
        Runner.AddStamina(50);
        Assert.Equal(Runner.StaminaMax, Stamina);
    }

    [Fact]
    public void ThreeBoostItemsBoostForTenSecondsThenNoDamageForThree()
    {
        Run();
        // Boost items are taken in scene order, so at least three must exist. The first two only
        // light HUD icons, and the third starts the boost.
        var boosts = GameObject.FindObjectsOfType(typeof(Item)).Cast<Item>().Where(i => i.name == "Boost").ToArray();
        foreach (var boost in boosts.Take(2)) { Runner.transform.FindChild("Ball").gameObject.SendMessage("OnTriggerEnter2D", boost.GetComponent<Collider2D>()); }
        Assert.Equal(2, Find("Panel HUD").transform.Cast<Transform>().Count(t => t.name.StartsWith("Boost Icon") && t.gameObject.activeSelf));
        Runner.transform.FindChild("Ball").gameObject.SendMessage("OnTriggerEnter2D", boosts[2].GetComponent<Collider2D>());
        Host.Seconds(1);
        // During the boost the runner is scaled by BoostScale, its Ball is on the PlayerBoost
        // layer, it moves at BoostMoveSpeed, and stamina holds still for a full second.
        Assert.Equal(Vector3.one * Runner.BoostScale, Runner.transform.localScale);
        Assert.Equal(LayerMask.NameToLayer("PlayerBoost"), Runner.transform.FindChild("Ball").gameObject.layer);
        Assert.Equal(Runner.BoostMoveSpeed, Runner.m_RigidBody.velocity.x, 0);
        Assert.Contains("Boost Effect:Boost", Host.Played);
        float stamina = Stamina;
        Host.Seconds(1);
        Assert.Equal(stamina, Stamina);
        // After 1 + 1 + 8.5 seconds the ten-second boost is over: scale is back to one, the
        // runner's own object is on the Game layer, and no boost icon is active.
        Host.Seconds(8.5f);
        Assert.Equal(Vector3.one, Runner.transform.localScale);
        Assert.Equal(LayerMask.NameToLayer("Game"), Runner.gameObject.layer);
        Assert.DoesNotContain(Find("Panel HUD").transform.Cast<Transform>(), t => t.name.StartsWith("Boost Icon") && t.gameObject.activeSelf);
        // Damage right after the boost keeps stamina above 60 percent of max. After 3.1 more
        // seconds a hit costs StaminaMax × DamageRate, which is 10 for a max of 100 and a rate of
        // 0.1.
        Runner.Damage();
        Host.Frames(1);
        Assert.True(Stamina > Runner.StaminaMax * 0.6f);
        Host.Seconds(3.1f);
        stamina = Stamina;
        Runner.Damage();
        Assert.Equal(stamina - Runner.StaminaMax * Runner.DamageRate, Stamina, 1);
    }

    [Fact]
    public void AWormBitesOnceAndTheEdgeSwitchesTheBackground()
    {
        Run();
        float stamina = Stamina;
        // Picking the worm twice bites only once: stamina drops by 10 percent of StaminaMax, not
        // 20.
        Pick("Worm");
        Pick("Worm");
        Assert.Equal(stamina - 0.1f * Runner.StaminaMax, Stamina, 1);
        Assert.Contains("Worm:Attack", Host.Played);
        Host.Frames(2);
        // The bite tilts the camera, which shows as a nonzero z in its rotation two frames later.
        Assert.NotEqual(0f, Object.FindObjectOfType<CameraMove>().transform.rotation.z);
        var backgrounds = Object.FindObjectOfType<BackgroundManager>();
        // The _Edge trigger shows the background mask, hides it again within 1.2 seconds, and
        // leaves only the second background controller active.
        Pick("_Edge");
        Host.Frames(2);
        Assert.True(backgrounds.Mask.gameObject.activeSelf);
        Host.Seconds(1.2f);
        Assert.False(backgrounds.Mask.gameObject.activeSelf);
        Assert.Equal(new[] { false, true }, backgrounds.BackgroundControllers.Select(b => b.gameObject.activeSelf));
    }

    [Fact]
    public void FallingBelowTheCourseEndsTheRunWithACorpse()
    {
        Run();
        // With the ground hidden the runner falls: it is still alive after 0.5 seconds and dies
        // within 10 more, somewhere below y -15.
        Scene.Ground.SetActive(false);
        Host.Seconds(0.5f);
        Assert.False(Runner.IsDead);
        Assert.True(Host.Until(() => Runner.IsDead, 10));
        Assert.True(Runner.transform.position.y < -15);
        Reach(ApplicationManager.STATE.RESULT, 3);
        // The corpse effect is spawned as a child of the runner, and the static IsGameOver flag is
        // set.
        Assert.Contains(Runner.transform.Cast<Transform>(), t => t.name == "Corpse Effect(Clone)");
        Assert.True(GameController.IsGameOver);
    }

    [Fact]
    public void GameObjectExtensionAndAntiAnchorWorkAsWritten()
    {
        Run();
        var ball = Runner.transform.FindChild("Ball").gameObject;
        // GetPath gives a slash-led path from the scene root, here the cloned character followed
        // by Ball.
        Assert.Equal("/Character(Clone)/Ball", ball.GetPath());
        Runner.gameObject.SetLayer("Enemy");
        // Passing true includes inactive children, so SetLayer must reach every descendant, active
        // or not.
        Assert.True(Runner.GetComponentsInChildren<Transform>(true).All(t => t.gameObject.layer == LayerMask.NameToLayer("Enemy")));
        Assert.Equal(Runner, ball.GetComponentInParent<Character>());
        // GetComponentInParent finds the Character from its Ball, but returns null for Scaffold,
        // which has no CharacterBall above it.
        Assert.Null(Runner.transform.FindChild("Scaffold").gameObject.GetComponentInParent<CharacterBall>());
        var tutorial = Find("Panel Tutorial Portrait");
        tutorial.SetActive(true);
        // Within one frame the active tutorial panel's z is forced back to 0, while x and y are
        // kept.
        tutorial.transform.localPosition = new Vector3(1, 2, 7);
        Host.Frames(1);
        Assert.Equal(new Vector3(1, 2, 0), tutorial.transform.localPosition);
    }

    [Fact]
    public void ASecondRunByRetryStartsOnAFreshCourse()
    {
        Run();
        // Both passes run the same checks. Only the second first waits 3.1 seconds on the result,
        // retries, and waits up to 5 seconds for the new runner, which Runner now resolves to.
        for (int run = 1; run <= 2; run++)
        {
            if (run == 2)
            {
                Host.Seconds(3.1f);
                Click("Panel Result/Button Retry");
                Reach(ApplicationManager.STATE.GAME);
                Assert.True(Host.Until(() => Runner.enabled, 5));
            }
            // Played is cleared for each pass, so the boost and bite sounds found later come from
            // this run.
            Host.Played.Clear();
            Assert.Equal(0, Object.FindObjectOfType<FlowerManager>().transform.childCount);
            Assert.Equal(new[] { "start1_en", "start2_en" }, Object.FindObjectOfType<EffectManager>().StartEffect.GetComponentsInChildren<tk2dSprite>(true).Select(s => s.CurrentSprite.name));
            Assert.True(Host.Until(() => Runner.CurrentDistance > 50, 5));
            float stamina = Stamina;
            Assert.Equal("5", Text("Panel HUD/Label Coin"));
            // Stamina must have risen by the time 65 m is passed, compared to the value read after
            // 50 m.
            Assert.True(Host.Until(() => Runner.CurrentDistance > 65, 1));
            Assert.True(Stamina > stamina);
            Assert.True(Host.Until(() => Find("Panel HUD/Boost Icon1").activeSelf, 15), "no boost icons in run " + run);
            Assert.True(Host.Until(() => Runner.transform.FindChild("Ball").gameObject.layer == LayerMask.NameToLayer("PlayerBoost"), 15), "no boost in run " + run);
            Assert.Contains("Boost Effect:Boost", Host.Played);
            Assert.True(Host.Until(() => Host.Played.Contains("Worm:Attack"), 40), "no bite in run " + run);
            // Each pass must reach the result within 40 seconds after the bite.
            Reach(ApplicationManager.STATE.RESULT, 40);
        }
        NoErrors();
    }
}
