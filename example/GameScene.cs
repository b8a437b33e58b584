// The host's part of the start: builds the objects the game's scene would hold (named as the
// scripts look them up, serialized fields set, blank placeholder art), starts the ad/ranking server
// stand-in, and sends the trigger messages that a physics engine would. Not game code.
using System;
using System.Linq;
using UnityEngine;
using NGUIForv2;

public sealed class GameScene : IDisposable
{
    /// <summary>
    /// Created with each scene instance. Start sets its interstitial status and ad list, then
    /// points Property.ApiUrl at it, all before Build runs. The app's first requests therefore
    /// already reach a configured server.
    /// </summary>
    public readonly StandInServer Server = new StandInServer();
    /// <summary>
    /// UI, State and Game are assigned in Build. They stay null until Start has called it.
    /// </summary>
    public UIManager UI;
    public ApplicationManager State;
    public GameController Game;
    /// <summary>The ground of the run's course.</summary>
    public GameObject Ground { get { return Get<GameObject>(Generator.I, "m_Course").transform.FindChild("Ground").gameObject; } }
    /// <summary>
    /// m_UICamera has to exist before BuildCharacter runs, because the character receives that
    /// camera's Camera component.
    /// </summary>
    GameObject m_Atlas, m_UICamera;
    /// <summary>
    /// Sprite assigns this atlas to every sprite it makes. For that reason Build creates it first,
    /// before any panel is built.
    /// </summary>
    UIAtlas m_AtlasComponent;
    /// <summary>
    /// The trigger colliders the ball overlapped at the previous step. It starts empty, so whatever
    /// the ball overlaps at the first check counts as newly entered.
    /// </summary>
    Collider2D[] m_Touching = new Collider2D[0];

    /// <summary>A new start of the app, as a new process: a fresh scene and the saved data kept.</summary>
    public static GameScene Start(string interstitial = "DISABLE", SystemLanguage language = SystemLanguage.English, bool clearSave = true)
    {
        // clearSave is passed straight to Host.Reset. The default of true is used unless a caller
        // asks otherwise.
        Host.Reset(clearSave);
        Native.Reset();
        // Static fields live for the whole process. Setting them here keeps a second Start in the
        // same process from inheriting values the previous run left behind.
        UIManager.InterstitialStateComp = false;
        UIManager.InterstitialState = UIManager.INTERSTITIAL_STATE.DISABLE;
        GameControllerBase.Market = GameControllerBase.MARKET.GOOGLE;
        Property.release = true;
        Application.systemLanguage = language;
        var scene = new GameScene();
        // Configured before Property.ApiUrl is read by anything in the scene, so the status and
        // both 128 by 128 ads are already in place when the app first asks.
        scene.Server.InterstitialStatus = interstitial;
        scene.Server.AddAd("Puzzle", "https://apps.example/puzzle", 128, 128);
        scene.Server.AddAd("Racer", "https://apps.example/racer", 128, 128);
        Property.ApiUrl = scene.Server.Url;
        // Build runs between BeginScene and EndScene, so every object it creates is made inside
        // that bracket.
        Host.BeginScene();
        scene.Build();
        Host.EndScene();
        // Hooked only after Build has finished. SendTriggers reads Game.CurrentCharacter, and Game
        // is null before Build.
        Host.AfterStep = scene.SendTriggers;
        return scene;
    }

    /// <summary>
    /// Only the server is disposed. GameObjects created by Build are not touched.
    /// </summary>
    public void Dispose() { Server.Dispose(); }

    /// <summary>The application's state, once it has one.</summary>
    public ApplicationManager.STATE? CurrentState { get { return Get<bool>(State, "m_HasState") ? State.CurrentStateNo : (ApplicationManager.STATE?)null; } }

    /// <summary>A child of the UI by its path below "Anchor Center".</summary>
    public GameObject Find(string path) { return UI.transform.FindChild("Anchor Center/" + path).gameObject; }

    /// <summary>
    /// Reads a field by name, including a private one, the way the scripts' own serialized fields
    /// are read. Example: Get&lt;bool&gt;(State, "m_HasState") backs CurrentState.
    /// </summary>
    public static T Get<T>(object target, string field)
    {
        // Walks from the runtime type up through each base type. GetField with these flags does
        // not return private fields declared on a base class. The most derived declaration found
        // wins.
        for (var t = target.GetType(); t != null; t = t.BaseType)
        {
            var f = t.GetField(field, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic);
            // The cast must match the stored type exactly for value types. A field holding an int
            // read as Get<long> throws an InvalidCastException instead of converting.
            if (f != null) { return (T)f.GetValue(target); }
        }
        // Thrown only after every type up to object has been searched without a match.
        throw new MissingFieldException(field);
    }

    /// <summary>The trigger messages of the runner's ball: OnTriggerEnter2D once per collider it enters.</summary>
    void SendTriggers()
    {
        // Stands in for the physics engine's enter events. Only OnTriggerEnter2D is sent; no stay
        // or exit messages are produced.
        var character = Game.CurrentCharacter;
        // With no living character, the memory of touched colliders is cleared. After a respawn,
        // anything the new ball overlaps is reported as entered again.
        if (character == null || character.IsDead) { m_Touching = new Collider2D[0]; return; }
        var ball = character.transform.FindChild("Ball").GetComponent<CircleCollider2D>();
        // Keeps only trigger colliders whose root transform is not the character's transform. This
        // drops the ball's own trigger and any other collider in that hierarchy.
        var touching = Host.Overlapping(ball).Where(c => c.isTrigger && c.transform.root != character.transform).ToArray();
        // Except yields colliders that are new since the last step, each at most once. Example:
        // previous {Coin5}, now {Coin5, Heart} sends the message for Heart only. A collider that
        // is left and later re-entered is sent again.
        foreach (var c in touching.Except(m_Touching)) { ball.SendMessage("OnTriggerEnter2D", c); }
        m_Touching = touching;
    }

    /// <summary>
    /// Sets localPosition after parenting, so the new object sits at its parent's origin rather
    /// than at the world origin. Objects created inactive stay inactive until a script enables
    /// them.
    /// </summary>
    static GameObject Go(string name, GameObject parent, bool active = true)
    {
        var go = new GameObject(name);
        if (parent != null) { go.transform.parent = parent.transform; }
        go.transform.localPosition = Vector3.zero;
        go.SetActive(active);
        return go;
    }

    /// <summary>
    /// One new GameObject per component. Two calls with the same name under one parent give two
    /// distinct children.
    /// </summary>
    static T Add<T>(string name, GameObject parent, bool active = true) where T : Component
    {
        return Go(name, parent, active).AddComponent<T>();
    }

    static UILabel Label(string name, GameObject parent, string text = "")
    {
        var label = Add<UILabel>(name, parent);
        label.text = text;
        return label;
    }

    /// <summary>
    /// An instance method, unlike its neighbours, because it uses m_AtlasComponent. It gives blank
    /// placeholder art whose sprite name is all the scripts can read.
    /// </summary>
    T Sprite<T>(string name, GameObject parent, string sprite = "", bool active = true) where T : UISprite
    {
        var s = Add<T>(name, parent, active);
        s.atlas = m_AtlasComponent;
        s.spriteName = sprite;
        return s;
    }

    /// <summary>
    /// A null target and function give a button that only occupies the path the scripts look up.
    /// </summary>
    static UIButtonMessage Button(string name, GameObject parent, GameObject target, string function)
    {
        var button = Add<UIButtonMessage>(name, parent);
        button.target = target;
        button.functionName = function;
        return button;
    }

    void Build()
    {
        // The atlas lists the title, three how-to pages and five character sprites. For the
        // characters, the width grows 10 per index: character_00 is 100 by 150, and character_04
        // is 140 by 150.
        m_Atlas = Host.Prefab("Atlas");
        m_AtlasComponent = m_Atlas.AddComponent<UIAtlas>();
        m_AtlasComponent.spriteList = new[] { ("title_en", 630, 111), ("bg_howto_en_00", 600, 800), ("bg_howto_en_01", 600, 800), ("bg_howto_en_02", 600, 800) }
            .Concat(Enumerable.Range(0, 5).Select(i => ("character_0" + i, 100 + 10 * i, 150)))
            .Select(s => new UIAtlas.Sprite { name = s.Item1, outer = new Rect(0, 0, s.Item2, s.Item3) }).ToList();
        // The same CharacterList instance is shared by the game controller, the lobby, the title
        // and the ranking page.
        var characters = (CharacterList)Resources.Load("Data/CharacterList", typeof(CharacterList));

        // The managers are root objects (parent null), so they can be found by name at the top of
        // the scene.
        State = Add<ApplicationManager>("ApplicationManager", null);
        Game = Add<GameController>("GameController", null);
        // Host.Set fills fields the inspector would normally set, addressed by the same names Get
        // reads.
        Host.Set(Game, "m_CharacterList", characters);
        Game.Facebook.PictureURL = "https://store.example/icon.png";
        Add<RankingController>("RankingController", null);

        UI = Add<UIManager>("UI Root Portrait", null);
        var root = UI.gameObject;
        // The UI camera is created under the UI root before BuildCharacter runs, because that
        // method fetches its Camera component.
        m_UICamera = Go("Camera", root);
        m_UICamera.AddComponent<Camera>();
        // The fade overlay starts with alpha 0 and its collider disabled.
        var fade = Go("Fade", root);
        fade.AddComponent<UIFilledSprite>();
        fade.AddComponent<AnimatedAlpha>().alpha = 0;
        fade.AddComponent<BoxCollider>().enabled = false;
        fade.AddComponent<Animation>();
        Host.Set(UI, "m_FadeUI", fade);
        // The clear and game-over panels are built by the same method under different names. Each
        // is shared by its portrait and landscape fields.
        var resultClear = BuildResultClear("Panel ResultClear");
        var gameOver = BuildResultClear("Panel GameOver");
        Host.Set(UI, "m_ResultClearUI_Prefab_Portrait", resultClear);
        Host.Set(UI, "m_ResultClearUI_Prefab_Landscape", resultClear);
        Host.Set(UI, "m_GameOverUI_Prefab_Portrait", gameOver);
        Host.Set(UI, "m_GameOverUI_Prefab_Landscape", gameOver);
        Go("Anchor Bottom", root);
        Go("Anchor Top", root);
        // Find prefixes every path with "Anchor Center/". Everything the driver inspects must
        // therefore be built below this object.
        var center = Go("Anchor Center", root);

        // Most panels are created inactive, so they stay hidden until a script activates them. The
        // alert's OK button sends "Close" to the panel itself.
        var alert = Add<UIAlertName>("Panel AlertName Portrait", center, false);
        Button("Button OK", alert.gameObject, alert.gameObject, "Close");
        BuildPauseMenu(center);
        BuildResult(center);
        var fortune = Add<UIFortuneTelling>("Panel FortuneTelling Portrait", center, false);
        Button("Button Close", fortune.gameObject, fortune.gameObject, "OnPushClose");
        var recommend = Add<UIRecommendApp>("Panel RecommendApp", center, false);
        // The close button is both stored in the panel's field and given a "Back" label. The label
        // is placed on the button by finding it by name.
        Host.Set(recommend, "m_CloseButtonMessage", Button("Button Close", recommend.gameObject, recommend.gameObject, "Close"));
        Host.Set(recommend, "m_ButtonLabel", Label("Label", recommend.transform.FindChild("Button Close").gameObject, "Back"));
        var googlePlus = Add<UIGooglePlus>("Panel GooglePlus", center, false);
        Button("Button Share", googlePlus.gameObject, googlePlus.gameObject, "OnPushShare");
        Button("Button Close", googlePlus.gameObject, googlePlus.gameObject, "Close");
        var policy = Add<UIPrivacyPolicy>("Panel PrivacyPolicy", center, false);
        Host.Set(policy, "m_CloseButtonMessage", Button("Button Close", policy.gameObject, policy.gameObject, "Close"));
        // Order matters here. BuildRankingOld writes into State, which was created above. The
        // character prefab comes last because it needs m_UICamera.
        BuildRobby(center, characters);
        Add<UIDialog>("Panel Dialog", center, false);
        BuildTitle(center, characters);
        BuildTutorial(center);
        BuildRankingOld(center);
        BuildHud(center);
        BuildWorld();
        Host.Set(Game, "m_CharacterPrefab", BuildCharacter());
    }

    /// <summary>
    /// Builds the runner prefab that GameController instantiates. Two body colliders are created: a
    /// normal one centred at (0, 0.5) and a boost one centred at (0, 1) with radius 1. The scaffold
    /// is an edge 0.8 wide at the feet.
    /// </summary>
    GameObject BuildCharacter()
    {
        var go = Host.Prefab("Character");
        go.layer = LayerMask.NameToLayer("Game");
        var character = go.AddComponent<Character>();
        character.m_RigidBody = go.AddComponent<Rigidbody2D>();
        go.AddComponent<Animation>();
        character.m_NormalBodyCollider = go.AddComponent<CircleCollider2D>();
        character.m_NormalBodyCollider.center = new Vector2(0, 0.5f);
        character.m_BoostBodyCollider = go.AddComponent<CircleCollider2D>();
        character.m_BoostBodyCollider.center = new Vector2(0, 1f);
        character.m_BoostBodyCollider.radius = 1f;
        character.m_Scaffold = Add<EdgeCollider2D>("Scaffold", go);
        character.m_Scaffold.points = new[] { new Vector2(-0.4f, 0), new Vector2(0.4f, 0) };
        // The child must be named "Ball". SendTriggers finds it by that name and checks its
        // trigger collider for overlaps.
        var ball = Add<CharacterBall>("Ball", go);
        ball.UseTrigger = true;
        var trigger = ball.gameObject.AddComponent<CircleCollider2D>();
        trigger.isTrigger = true;
        trigger.center = new Vector2(0, 0.5f);
        Host.Set(character, "m_BallTrans", ball.transform);
        var sprite = Add<tk2dSprite>("Sprite", go);
        Host.Set(character, "m_Sprite", sprite);
        Host.Set(character, "m_Animator", sprite.gameObject.AddComponent<tk2dSpriteAnimator>());
        Host.Set(character, "m_UICamera", m_UICamera.GetComponent<Camera>());
        // Both feet start inactive. Each foot's initial height is the character's
        // MinimumFootLength and its width is 16.
        character.feet = new[] { Add<tk2dSlicedSprite>("Foot L", go, false), Add<tk2dSlicedSprite>("Foot R", go, false) };
        foreach (var foot in character.feet) { foot.dimensions = new Vector2(16, character.MinimumFootLength); }
        character.ParticleEffect = Add<ParticleSystem>("Particle", go);
        character.BoostEffectParticle = Go("Boost Particle", go);
        character.DeadEffectPrefab = Host.Prefab("Corpse Effect");
        // Ground and input masks are looked up by layer name. A layer name the host does not know
        // would leave that mask empty.
        character.GroundLayerMask = new LayerMask { value = LayerMask.GetMask("Ground") };
        character.InputLayerMask = new LayerMask { value = LayerMask.GetMask("UI") };
        character.m_CorpseOffset = 0.2f;
        character.MaxExtension = 6f;
        character.JumpVelocity = 8f;
        character.HoverVelocity = 6f;
        return go;
    }

    /// <summary>
    /// A result panel used as a prefab rather than placed under an anchor. Its buttons have no
    /// target, so clicking them sends nothing.
    /// </summary>
    GameObject BuildResultClear(string name)
    {
        var panel = Host.Prefab(name);
        panel.AddComponent<UIResultClear>();
        Button("Button SNS", Go("Panel Background", panel), null, null);
        var star = Go("Panel Star", panel);
        // Three star sprites: Left, Center and Right. They have blank sprite names and are not
        // stored in any field.
        foreach (var s in new[] { "Left", "Center", "Right" }) { Sprite<UISprite>(s + " Sprite (icon_nostar)", star); }
        foreach (var b in new[] { "Button StageSelect Icon", "Button Retry Icon", "Button Next Icon" }) { Button(b, star, null, null); }
        var rank = Go("Panel Rank", panel);
        Label("Label Rank", rank);
        foreach (var b in new[] { "Button Title", "Button Retry", "Button Line" }) { Button(b, rank, null, null); }
        var middle = Go("Panel Middle", panel);
        Label("Label Score", middle);
        Label("Label StageClear", middle);
        Host.Set(panel.GetComponent<UIResultClear>(), "m_HighScoreSprite", Sprite<UISprite>("Sprite HighScore", panel));
        return panel;
    }

    /// <summary>
    /// The pause menu has two button groups, a plain one and a stage-select one, that share some
    /// names such as "Button Retry". Only the ad buttons send messages, and they send them to the
    /// ads panel.
    /// </summary>
    void BuildPauseMenu(GameObject center)
    {
        var pause = Add<UIPauseMenu>("Panel Pause Menu Portrait", center, false).gameObject;
        var buttons = Go("Panel Button", pause);
        foreach (var b in new[] { "Button Robby", "Button Retry", "HowTo", "RecommendApplication", "Pricy" }) { Button(b, buttons, null, null); }
        var stageSelect = Go("Panel Button StageSelect", pause);
        foreach (var b in new[] { "Button Title", "Button Retry", "Button StageSelect", "HowTo", "RecommendApplication" }) { Button(b, stageSelect, null, null); }
        Button("Button Close", Go("Panel Front", pause), null, null);
        var ads = Add<UIPauseAds>("Panel Ads", pause).gameObject;
        ads.AddComponent<UIPanel>();
        Sprite<UISprite>("Sprite (BackGround)", ads);
        Add<UITexture>("AdSprite", ads);
        Add<TextMesh>("Text", ads);
        Button("Button Next", ads, ads, "OnPushNext");
        Button("Button Prev", ads, ads, "OnPushPrev");
        Button("Button Ad", ads, ads, "OnAdButtonPressed");
    }

    /// <summary>
    /// The result panel, with separate "With Bonus" and "None Bonus" children. Each child has its
    /// own "Label HappyPoint"; the driver reads the None Bonus one.
    /// </summary>
    void BuildResult(GameObject center)
    {
        var result = Add<UIResult>("Panel Result", center, false);
        var go = result.gameObject;
        go.AddComponent<TweenPosition>().enabled = false;
        var withBonus = Go("With Bonus", go);
        Host.Set(result, "m_WithBonusObject", withBonus);
        Host.Set(result, "m_WithBonus.GetHappyPoint", Label("Label HappyPoint", withBonus));
        Host.Set(result, "m_WithBonus.Character", Sprite<UISprite>("Sprite Character", withBonus));
        Host.Set(result, "m_WithBonus.CharacterBonus", Label("Label Bonus", withBonus));
        var total = Label("Label Total", withBonus);
        total.gameObject.AddComponent<Animation>();
        Host.Set(result, "m_WithBonus.TotalHappyPoint", total);
        var noneBonus = Go("None Bonus", go);
        Host.Set(result, "m_NoneBonusObject", noneBonus);
        Host.Set(result, "m_NoneBonus.GetHappyPoint", Label("Label HappyPoint", noneBonus));
        Host.Set(result, "m_Distance", Label("Label Distance", go));
        // Each new-record badge gets an Animation component and is stored under the field name it
        // is named after.
        foreach (var f in new[] { "m_NewRecord", "m_NewRecord_en" })
        {
            var badge = Sprite<UISprite>("Sprite " + f, go);
            badge.gameObject.AddComponent<Animation>();
            Host.Set(result, f, badge);
        }
        Host.Set(result, "m_EarthRegeneration", Label("Label EarthRegeneration", go));
        Host.Set(result, "m_EarthRegenerationDiff", Label("Label EarthRegenerationDiff", go));
        Host.Set(result, "m_EarthRegenerationTitle", Label("Label EarthRegenerationTitle", go, "Regeneration"));
        // Both buttons send to the result panel itself. Their child labels are stored so that
        // "Retry" and "Lobby" texts can be changed.
        Host.Set(result, "m_RetryButtonLabel", Label("Label", Button("Button Retry", go, go, "OnPushRetry").gameObject, "Retry"));
        Host.Set(result, "m_ToLobbyButtonLabel", Label("Label", Button("Button Robby", go, go, "OnPushReturnRobby").gameObject, "Lobby"));

        var ads = Add<UIResultAds>("Panel Ads", go);
        Sprite<UISprite>("Sprite (BackGround)", ads.gameObject).transform.localScale = new Vector3(600, 120, 1);
        // The ad icon prefab scales back and forth (PingPong). Clicking it sends
        // "OnButtonPressed". Icons are sized 100 by 100 inside a 600 by 120 background.
        var icon = Host.Prefab("AdsIcon");
        icon.AddComponent<UITexture>();
        var tween = icon.AddComponent<TweenScale>();
        tween.style = UITweener.Style.PingPong;
        icon.AddComponent<UIButtonMessage>().functionName = "OnButtonPressed";
        Add<TextMesh>("Title", icon);
        Host.Set(ads, "m_LinkButtonPrefab", icon);
        Host.Set(ads, "m_IconSize", new Vector2(100, 100));
    }

    /// <summary>
    /// The lobby panel. "Button Start" sends OnPushGameStart; the driver clicks it to begin a run.
    /// </summary>
    void BuildRobby(GameObject center, CharacterList characters)
    {
        var robby = Add<UIRobby>("Panel Robby", center, false);
        var go = robby.gameObject;
        Host.Set(robby, "m_CoinLabel", Label("Label Coin", go));
        Host.Set(robby, "m_Character.sprite", Sprite<UISprite>("Sprite Character", go));
        Host.Set(robby, "m_Character.lvLabel", Label("Label Level", go));
        Host.Set(robby, "m_Character.nameLabel", Label("Label Name", go));
        Host.Set(robby, "m_CharacterList", characters);
        Host.Set(robby, "m_EarthBackground", Host.Prefab("Earth Background"));
        Host.Set(robby, "m_MoonBackground", Host.Prefab("Moon Background"));
        Host.Set(robby, "m_SampleAdd", Host.Prefab("Sample Add"));
        foreach (var f in new[] { "m_LvUpEffect_Prefab", "m_LvMaxEffect_Prefab", "m_UnlockEffect_Prefab", "m_LvUpEffectEn_Prefab", "m_LvMaxEffectEn_Prefab", "m_UnlockEffectEn_Prefab" })
        {
            // Each prefab name is the field name without its "m_" prefix and "_Prefab" suffix. For
            // example, "m_LvUpEffect_Prefab" becomes "LvUpEffect". Each prefab is placed 200 units
            // up with a 0.5 second TweenScale child.
            var effect = Host.Prefab(f.Substring(2).Replace("_Prefab", ""));
            effect.transform.localPosition = new Vector3(0, 200, 0);
            Add<TweenScale>("Callback", effect).duration = 0.5f;
            Host.Set(robby, f, effect);
        }
        Button("Button Start", go, go, "OnPushGameStart");
        Button("Button Back", go, go, "OnPushBack");
    }

    /// <summary>
    /// The title screen: three pages under PanelGroup, moved by a draggable panel.
    /// </summary>
    void BuildTitle(GameObject center, CharacterList characters)
    {
        var menu = Add<UIMenu>("Panel Title Portrait", center, false);
        var go = menu.gameObject;
        var group = Go("PanelGroup", go);
        var drag = Add<DraggablePanel>("Drag", go);
        Host.Set(drag, "m_Target", group.transform);
        Host.Set(menu, "m_DraggablePanel", drag);
        // m_MaxPanel matches the three transforms given to m_Panels below.
        Host.Set(menu, "m_MaxPanel", 3);
        Host.Set(menu, "titleLogo", Sprite<UISlicedSprite>("Logo", go, "title"));
        Host.Set(menu, "m_PanelGroup", group);

        var main = Go("Panel Main", group);
        // Each main-page button sends "OnPush" plus its own suffix to the menu. For example,
        // "Button GameStart" sends OnPushGameStart.
        foreach (var b in new[] { "GameStart", "HowTo", "Ranking", "SNS", "Recommend", "Achievement", "MoveRightPanel", "MoveLeftPanel" })
        {
            Button("Button " + b, main, go, "OnPush" + b);
        }
        var ranking = BuildRankingPage(group, characters);
        var sound = BuildSoundPage(group);
        // The page order is sound, main, ranking, which puts the main page in the middle.
        Host.Set(menu, "m_Panels", new[] { sound.transform, main.transform, ranking.transform });
        BuildSNSPage(group);
        var howTo = Add<UIHowTo>("Panel HowTo", group, false);
        Host.Set(howTo, "m_CloseButtonMessage", Button("Button Close", howTo.gameObject, null, null));
    }

    /// <summary>
    /// One ranking row, used as a prefab both by the title's ranking page and by the old ranking
    /// screen.
    /// </summary>
    GameObject BuildRankingRow()
    {
        var row = Host.Prefab("RankingPanel");
        var panel = row.AddComponent<UIRankingPanel>();
        row.AddComponent<UIDragPanelContents>();
        Host.Set(panel, "m_NameLabel", Label("Label Name", row));
        Host.Set(panel, "m_ScoreLabel", Label("Label Score", row));
        var rank = Go("Rank", row);
        Host.Set(panel, "m_RankParentObject", rank);
        Host.Set(panel, "m_RankLabel", Label("Label Rank", rank));
        Host.Set(panel, "m_TopRankSprite", Sprite<UISprite>("Sprite Top", rank));
        Host.Set(panel, "m_SecondRankSprite", Sprite<UISprite>("Sprite Second", rank));
        Host.Set(panel, "m_ThirdRankSprite", Sprite<UISprite>("Sprite Third", rank));
        Host.Set(panel, "m_Background", Sprite<UISprite>("Sprite Background", row));
        // Eleven track-record sprites, named with two-digit indices from rank_00 to rank_10.
        Host.Set(panel, "m_TrackRecords", Enumerable.Range(0, 11).Select(i => Sprite<UISprite>("Sprite (rank_" + i.ToString("D2") + ")", row)).ToArray());
        return row;
    }

    GameObject BuildRankingPage(GameObject group, CharacterList characters)
    {
        var ranking = Add<UIRanking>("Panel Ranking", group);
        var go = ranking.gameObject;
        var list = Go("Ranking List", go);
        var draggable = Add<UIDraggablePanel>("DraggablePanel", list);
        draggable.gameObject.AddComponent<UIPanel>();
        // The rows are stacked vertically, 60 units apart.
        var grid = Add<UIGrid>("Grid", draggable.gameObject);
        grid.arrangement = UIGrid.Arrangement.Vertical;
        grid.cellHeight = 60;
        Host.Set(ranking, "m_ShowPanel.RankingObject", list);
        Host.Set(ranking, "m_ShowPanel.UIRankingPanel", BuildRankingRow().GetComponent<UIRankingPanel>());
        Host.Set(ranking, "m_ShowPanel.UIGrid", grid);
        Host.Set(ranking, "m_ShowPanel.DraggablePanel", draggable);
        Host.Set(ranking, "m_MyStatus.Character", Sprite<UISprite>("Sprite Character", go));
        Host.Set(ranking, "m_MyStatus.MyName", Label("Label Name", go));
        Host.Set(ranking, "m_MyStatus.MyScore", Label("Label Score", go));
        Host.Set(ranking, "m_MyStatus.MyRank", Label("Label Rank", go));
        Host.Set(ranking, "m_CharacterList", characters);
        Host.Set(ranking, "m_MoonBackground", Host.Prefab("Moon Background"));
        Host.Set(ranking, "m_Ranking", Go("Ranking", go));

        // The register dialog is a prefab with its own input and label. It has two OK buttons that
        // both send OnPushOKButton, plus a cancel button.
        var register = Host.Prefab("RegisterRanking");
        var panel = register.AddComponent<UIRegisterRanking>();
        var input = Add<UIInput>("Input", register);
        input.label = Label("Label", input.gameObject);
        Host.Set(panel, "m_UIInput", input);
        Host.Set(panel, "m_RankingPanelMode.position", new Vector3(0, 100, 0));
        Host.Set(panel, "m_ResultPanelMode.position", new Vector3(0, 0, -5));
        Host.Set(panel, "m_Background", Sprite<UISprite>("Background", register).gameObject);
        Host.Set(panel, "m_ButtonOK", Button("Button OK", register, register, "OnPushOKButton").gameObject);
        Host.Set(panel, "m_ButtonCancel", Button("Button Cancel", register, register, "OnPushCancelButton").gameObject);
        Host.Set(panel, "m_ButtonOKCenter", Button("Button OK Center", register, register, "OnPushOKButton").gameObject);
        Host.Set(ranking, "m_RegisterPanel_Prefab", panel);
        return go;
    }

    GameObject BuildSoundPage(GameObject group)
    {
        var sound = Add<UISound>("Panel Sound", group);
        var go = sound.gameObject;
        // For each of BGM and SE, this builds a switch with on and off sprites and a button. Field
        // and message names follow the kind: for BGM, the fields are m_SwitchBGM, m_SwitchBGM_On
        // and m_SwitchBGM_Off, and the message is OnPushBGM.
        foreach (var kind in new[] { "BGM", "SE" })
        {
            var knob = Go("Switch " + kind, go);
            Host.Set(sound, "m_Switch" + kind, knob);
            Host.Set(sound, "m_Switch" + kind + "_On", Sprite<UISprite>("Sprite On", knob));
            Host.Set(sound, "m_Switch" + kind + "_Off", Sprite<UISprite>("Sprite Off", knob));
            Button("Button " + kind, go, go, "OnPush" + kind);
        }
        Host.Set(sound, "m_SESwitchTitleLabel", Label("Label SE", go, "Sound effects"));
        Button("Button Close", go, go, "OnClose");
        return go;
    }

    void BuildSNSPage(GameObject group)
    {
        var sns = Add<UISNS>("Panel SNS", group, false);
        var go = sns.gameObject;
        var grid = Add<UIGrid>("Grid", go);
        Host.Set(sns, "m_UIGrid", grid);
        foreach (var b in new[] { "Twitter", "Facebook", "Line", "WhatsApp", "GooglePlus" })
        {
            var button = Button("Button " + b, grid.gameObject, go, "OnPush" + b).gameObject;
            // Only the Facebook, Line and WhatsApp buttons are stored in fields. Twitter and
            // GooglePlus exist only as buttons.
            if (b == "Facebook" || b == "Line" || b == "WhatsApp") { Host.Set(sns, "m_" + b + "Button", button); }
        }
        Host.Set(sns, "m_MyStatus.characterSprite", Sprite<UISprite>("Sprite Character", go));
        Host.Set(sns, "m_MyStatus.nameLabe", Label("Label Name", go));
        Host.Set(sns, "m_MyStatus.totalDistanceLabel", Label("Label Distance", go));
        Button("Button Close", go, go, "Close");
    }

    /// <summary>
    /// The tutorial slides from y -800 to 0. Its three panels use bg_howto_00 to bg_howto_02. The
    /// close button sends OnPushClose, which the driver clicks for each page.
    /// </summary>
    void BuildTutorial(GameObject center)
    {
        var tutorial = Add<UITutorial>("Panel Tutorial Portrait", center, false);
        tutorial.gameObject.AddComponent<AntiAnchor>();
        Host.Set(tutorial, "m_FromPosition", new Vector3(0, -800, 0));
        Host.Set(tutorial, "m_ToPosition", new Vector3(0, 0, 0));
        Host.Set(tutorial, "m_Panels", Enumerable.Range(0, 3).Select(i => Sprite<UISprite>("Sprite Panel" + i, tutorial.gameObject, "bg_howto_" + i.ToString("D2"))).ToArray());
        Host.Set(tutorial, "m_PanelNumber", Label("Label Number", tutorial.gameObject));
        Button("Button Close", tutorial.gameObject, tutorial.gameObject, "OnPushClose");
    }

    void BuildRankingOld(GameObject center)
    {
        var old = Add<UIRankingOld>("Panel Ranking Old", center, false);
        var go = old.gameObject;
        // The application manager gets its reference to this screen here, so State must already
        // exist.
        Host.Set(State, "m_RankingScreen", old);
        Host.Set(old, "m_RankingPanel_Prefab", BuildRankingRow());
        var draggable = Add<UIDraggablePanel>("DraggablePanel", go);
        // The list is clipped to 600 by 800 and its rows are spaced 60 apart.
        draggable.gameObject.AddComponent<UIPanel>().clipRange = new Vector4(0, 0, 600, 800);
        var grid = Add<UIGrid>("Grid", draggable.gameObject);
        grid.arrangement = UIGrid.Arrangement.Vertical;
        grid.cellHeight = 60;
        var icon = Go("Icon", Go("Panel Middle", go));
        for (int i = 0; i < 11; i++) { Sprite<UISprite>("Sprite (rank_" + i.ToString("D2") + ")", icon); }
        Host.Set(old, "m_MyNameLabel", Label("Label Name", go));
        Host.Set(old, "m_MyRankLabel", Label("Label Rank", go));
        Host.Set(old, "m_MyHighScoreLabel", Label("Label HighScore", go));
        foreach (var tab in new[] { ("m_WeeklyButton", "OnPushWeeklyRanking"), ("m_TopLankerButton", "OnPushTopRankerRanking"), ("m_MyRankingButton", "OnPushMyRanking") })
        {
            // Each tab button is named after its field without the "m_" prefix, for example "Tab
            // WeeklyButton". Its tab script is added to the same object.
            var button = Button("Tab " + tab.Item1.Substring(2), go, go, tab.Item2).gameObject.AddComponent<UIRankingTabButton>();
            Host.Set(button, "m_Label", Label("Label", button.gameObject).gameObject);
            Host.Set(button, "m_OnButton", Sprite<UISprite>("On", button.gameObject).gameObject);
            Host.Set(button, "m_OffButton", Sprite<UISprite>("Off", button.gameObject).gameObject);
            Host.Set(old, tab.Item1, button);
        }
        Button("Button Close", go, go, "OnPushClose");
    }

    void BuildHud(GameObject center)
    {
        var hud = Add<GameUIManager>("Panel HUD", center);
        Host.Set(hud, "m_DistanceLabel", Label("Label Distance", hud.gameObject));
        Host.Set(hud, "m_CoinLabel", Label("Label Coin", hud.gameObject));
        Host.Set(hud, "m_StaminaGauge", Sprite<UIFilledSprite>("Sprite Stamina", hud.gameObject));
        // The HUD gets one inactive icon per boost, which matches the boost items placed on the
        // course.
        Host.Set(hud, "m_BoostIcons", Enumerable.Range(0, Character.BOOST_COUNT).Select(i => Go("Boost Icon" + i, hud.gameObject, false)).ToArray());
    }

    void BuildWorld()
    {
        // The camera follows at a distance of (5, 0), stays between y 0 and 20, and zooms between
        // 1 and 0.5.
        var camera = Add<CameraMove>("Main Camera", null);
        camera.gameObject.AddComponent<Camera>();
        camera.MainCamera = camera.gameObject.AddComponent<tk2dCamera>();
        camera.Distance = new Vector2(5, 0);
        camera.MinYPosition = 0;
        camera.MaxYPosition = 20;
        camera.ZoomMin = 1;
        camera.ZoomMax = 0.5f;
        camera.CameraYPostion = 5;

        var backgrounds = Add<BackgroundManager>("BackgroundManager", null);
        backgrounds.BackgroundControllers = new[] { "Earth", "Moon" }.Select(n =>
        {
            var controller = Add<BackgroundController>("Background " + n, backgrounds.gameObject);
            var repeat = Add<BackgroundRepeat>("Far", controller.gameObject);
            repeat.Speed = -2;
            repeat.DeltaX = 20;
            // Three tiles sit 20 apart at x 0, 20 and 40, matching DeltaX, at depth 10 behind the
            // course.
            for (int i = 0; i < 3; i++) { repeat.m_cacheTranses.Add(Go("Tile" + i, repeat.gameObject).transform); repeat.m_cacheTranses[i].localPosition = new Vector3(20 * i, 0, 10); }
            controller.BackgroundRepeatMaps = new[] { repeat };
            return controller;
        }).ToArray();
        backgrounds.Mask = Add<tk2dSlicedSprite>("Background Mask", backgrounds.gameObject, false);
        backgrounds.fadeTime = 0.5f;

        var effects = Add<EffectManager>("EffectManager", null);
        effects.Foreground = Add<tk2dSlicedSprite>("Foreground", effects.gameObject, false);
        effects.BoostEffect = Add<tk2dSpriteAnimator>("Boost Effect", effects.gameObject, false);
        effects.BoostFinishEffect = Add<tk2dSpriteAnimator>("Boost Finish Effect", effects.gameObject, false);
        var dead = Go("Dead Effect", effects.gameObject, false);
        dead.AddComponent<Animation>();
        var deadEffects = dead.AddComponent<DeadEffects>();
        deadEffects.Mask = Add<tk2dSprite>("Mask", dead);
        deadEffects.Light = Add<tk2dSprite>("Light", dead);
        foreach (var s in new[] { deadEffects.Mask, deadEffects.Light }) { s.gameObject.AddComponent<Renderer>(); }
        effects.DeadEffectObjects = dead;
        effects.StartEffect = Go("Start Effect", effects.gameObject, false);
        effects.StartEffect.AddComponent<Animation>();
        var collection = Host.Prefab("Start Sprites").AddComponent<tk2dSpriteCollectionData>();
        // Four sprite definitions exist, but only "start1" and "start2" are set on the two start
        // sprites.
        collection.spriteDefinitions = new[] { "start1", "start2", "start1_en", "start2_en" }.Select(n => new tk2dSpriteDefinition { name = n }).ToArray();
        for (int i = 1; i <= 2; i++)
        {
            var sprite = Add<tk2dSprite>("Start" + i, effects.StartEffect);
            sprite.Collection = collection;
            sprite.SetSprite("start" + i);
        }

        var generator = Add<Generator>("Generator", null);
        generator.levelSetList = (LevelSetList)Resources.Load("Data/LevelSetList", typeof(LevelSetList));
        var flower = Host.Prefab("Flower");
        Add<tk2dSprite>("Sprite", flower);
        Host.Set(Add<FlowerManager>("FlowerManager", null), "m_FlowerPrefab", flower);

        var course = Host.Prefab("Course");
        Host.Set(generator, "m_CoursePrefab", course);
        var ground = Go("Ground", course);
        ground.layer = LayerMask.NameToLayer("Ground");
        ground.AddComponent<BaseGround>();
        var box = ground.AddComponent<BoxCollider2D>();
        // The ground is 5050 wide centred at x 2475, so it spans from -50 to 5000. It is 1 high
        // with its top at y 0.
        box.size = new Vector2(5050, 1);
        box.center = new Vector2(2475, -0.5f);
        // Items rest at y 0.5, just above the ground top. They are placed at: Coin5 at 30, Heart
        // at 60, and boosts at 250, 255 and onwards, 5 apart.
        Item("Coin5", course, 30);
        Item("Heart", course, 60);
        for (int i = 0; i < Character.BOOST_COUNT; i++) { Item("Boost", course, 250 + 5 * i); }
        var chip = Add<MapChip>("MapChip", course);
        chip.transform.position = new Vector3(300, 0, 0);
        chip.StageIndex = 1;
        // A 1 by 20 trigger at the map chip's x 300. Its height lets a runner reach it while in
        // the air.
        var edge = Add<BoxCollider2D>("_Edge", chip.gameObject);
        edge.isTrigger = true;
        edge.size = new Vector2(1, 20);
        var worm = Add<Worm>("Worm", course);
        worm.gameObject.layer = LayerMask.NameToLayer("Enemy");
        // The worm sits on the Enemy layer at x 1000 with a trigger box, so SendTriggers reports
        // contact with it.
        worm.transform.position = new Vector3(1000, 0.5f, 0);
        worm.gameObject.AddComponent<BoxCollider2D>().isTrigger = true;
        Host.Set(worm, "m_Animator", worm.gameObject.AddComponent<tk2dSpriteAnimator>());
    }

    /// <summary>
    /// Every item has a trigger collider, so the ball's overlap produces OnTriggerEnter2D through
    /// SendTriggers.
    /// </summary>
    static void Item(string name, GameObject course, float x)
    {
        var item = Add<Item>(name, course);
        item.transform.position = new Vector3(x, 0.5f, 0);
        item.gameObject.AddComponent<CircleCollider2D>().isTrigger = true;
    }
}
