// The engine's part: builds the game's one scene from blank placeholders, as the Unity scene would.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Builds the game's one scene in code. Build makes the camera and registers the level-block
/// prefabs with Resources, then creates each game script on its own object and fills its fields
/// with placeholder children, sprites, clips and curves, with Engine.Start as the last step. Every
/// helper goes through Go, which parents without keeping world position, so the x and y given to
/// Add are local to the parent. Each Button call records its name and target in handlers, and
/// Program.Click uses that table to find a button by name and call the method of that name on its
/// target. Panels made inactive here (shop, game over, continue, popups) stay out of Program's
/// clicks and screen output until a script activates them.
/// </summary>
public static class Scene
{
    /// <summary>Each button's name is the handler that it calls, on this object.</summary>
    public static readonly Dictionary<string, MonoBehaviour> handlers = new Dictionary<string, MonoBehaviour>();

    /// <summary>
    /// LevelBlocks sets both the number of level prefabs and the number of track sprites on the
    /// game-over panel; Skins is the number of store items, and Skin divides by a literal 24, which
    /// matches it.
    /// </summary>
    public const int LevelBlocks = 12, Skins = 24;

    /// <summary>
    /// SetParent with false keeps local coordinates, so a localPosition set afterwards is measured
    /// from the parent; with a null parent the object stays at the root.
    /// </summary>
    static GameObject Go(string name, Transform parent, params Type[] types)
    {
        var go = new GameObject(name, types);
        go.transform.SetParent(parent, false);
        return go;
    }

    /// <summary>
    /// T is the only component added here, and that component is returned; the object sits at (x,
    /// y, 0) in its parent's space.
    /// </summary>
    static T Add<T>(string name, Transform parent, float x = 0, float y = 0) where T : Component
    {
        GameObject go = Go(name, parent, typeof(T));
        go.transform.localPosition = new Vector3(x, y, 0);
        return go.GetComponent<T>();
    }

    /// <summary>
    /// UI parts get a RectTransform before their component and keep their default position.
    /// </summary>
    static T Ui<T>(string name, Transform parent) where T : Component =>
        Go(name, parent, typeof(RectTransform), typeof(T)).GetComponent<T>();

    static Text Label(string name, Transform parent, string text = "") { Text t = Ui<Text>(name, parent); t.text = text; return t; }

    /// <summary>
    /// Only the panel's own active flag is set; its children are then inactive in the hierarchy as
    /// well, so nothing inside a hidden panel can be clicked or printed until the panel is shown.
    /// </summary>
    static GameObject Panel(string name, Transform parent, bool active = true)
    {
        GameObject go = Go(name, parent, typeof(RectTransform));
        go.SetActive(active);
        return go;
    }

    /// <summary>
    /// The object takes the handler's name, so Program.Click finds it by that name and then calls
    /// the method of the same name on target. Registering a name again overwrites the entry: the 24
    /// BuySkin buttons all write the same store into one entry.
    /// </summary>
    static Image Button(string handler, Transform parent, MonoBehaviour target)
    {
        handlers[handler] = target;
        GameObject go = Go(handler, parent, typeof(RectTransform), typeof(Image), typeof(ButtonSize));
        return go.GetComponent<Image>();
    }

    /// <summary>A panel's animator whose "hide" clip ends in AnimationFinish.AnimFinish.</summary>
    static Animator Hiding(GameObject panel)
    {
        // With the Animator stub, a "hide" trigger sends AnimFinish to the panel once 0.3 s of
        // frames have passed; AnimationFinish sits on the same object, so the message has a
        // receiver.
        panel.AddComponent<AnimationFinish>();
        Animator anim = panel.AddComponent<Animator>();
        anim.AddEvent("hide", 0.3f, "AnimFinish");
        return anim;
    }

    /// <summary>
    /// A sprite with a name and no texture; because the name is not empty, Program.Name prints it
    /// and never reads the texture.
    /// </summary>
    static Sprite Spr(string name) => new Sprite { name = name };

    /// <summary>
    /// The numbers are read as time, value pairs: Curve(0, 0, 0.5f, 1) gives keys (0, 0) and (0.5,
    /// 1). With an odd count, the last number is dropped because the pair count is rounded down.
    /// </summary>
    static AnimationCurve Curve(params float[] timeValue) =>
        new AnimationCurve(Enumerable.Range(0, timeValue.Length / 2).Select(i => new Keyframe(timeValue[2 * i], timeValue[2 * i + 1])).ToArray());

    /// <summary>
    /// A static side piece, tagged background, with a box collider w by h centred on the sprite's
    /// local position.
    /// </summary>
    static SpriteRenderer Wall(Transform block, string name, float x, float y, float w, float h)
    {
        SpriteRenderer wall = Add<SpriteRenderer>(name, block, x, y);
        wall.sprite = Spr("wall");
        wall.gameObject.tag = "background";
        wall.gameObject.AddComponent<BoxCollider2D>().size = new Vector2(w, h);
        return wall;
    }

    /// <summary>Level block i: 10 units tall, walls at both sides and a ledge that leaves the middle free.</summary>
    static GameObject LevelPrefab(int i)
    {
        // The flags follow from the index: block 0 is the start block, odd blocks mirror, and
        // blocks with i % 3 == 2 reflect, so block 5 is both mirrored and reflected.
        LevelBlock block = Add<LevelBlock>("level_block_" + i, null);
        block.isStartBlock = i == 0;
        block.isMirror = i % 2 == 1;
        block.isReflect = i % 3 == 2;
        // The walls sit at x = ±2.15 with width 1.3, so their inner edges are at ±1.5 and the free
        // channel runs from -1.5 to 1.5.
        Wall(block.transform, "WallLeft", -2.15f, 0, 1.3f, 10);
        Wall(block.transform, "WallRight", 2.15f, 0, 1.3f, 10);
        // Block 0 has no ledge. Every other block gets one covering x 0.5 to 1.5 at height i % 4 -
        // 2; for blocks 1 to 4 that gives -1, 0, 1 and -2, and block 5's ledge is at y = -1.
        if (i > 0) Wall(block.transform, "Ledge", 1f, i % 4 - 2, 1f, 0.5f);
        // Both crystal spawns sit at x = -0.9, inside the part of the channel the ledge leaves
        // free (-1.5 to 0.5). The first spawn moves with the index, y = 2 - i % 4, which is 1 for
        // block 5; the second stays at y = -3.
        block.listSpawnsCristals.Add(Add<Transform>("Spawn", block.transform, -0.9f, 2 - i % 4));
        block.listSpawnsCristals.Add(Add<Transform>("Spawn", block.transform, -0.9f, -3));
        return Engine.Asset(block.gameObject);
    }

    static GameObject UserPrefab()
    {
        UserPoint user = Add<UserPoint>("UserPoint", null);
        // Layer 8 places the player on bit 256 of a layer mask, the bit the Physics2D stub tests
        // before it can hit this collider.
        user.gameObject.layer = 8;
        user.gameObject.AddComponent<CircleCollider2D>().radius = 0.4f;
        user.tr = user.transform;
        user.spr = user.gameObject.AddComponent<SpriteRenderer>();
        user.effect_expl_cristal = Add<ParticleSystem>("ExplCristal", user.tr);
        user.circle_effect_spr = Add<SpriteRenderer>("Circle", user.tr);
        user.user_anim_start = Add<AnimationUser>("AnimStart", user.tr);
        user.user_anim_idle = Add<AnimationUser>("AnimIdle", user.tr);
        user.user_anim_finish = Add<AnimationUser>("AnimFinish", user.tr);
        // All three animations share the same idle and finish references and start disabled, so
        // none of them runs until a script enables it.
        foreach (AnimationUser a in new[] { user.user_anim_start, user.user_anim_idle, user.user_anim_finish })
        {
            a.gameObject.AddComponent<SpriteRenderer>();
            a.script_idle = user.user_anim_idle;
            a.script_finish = user.user_anim_finish;
            a.enabled = false;
        }
        // The start curve goes from 0 to 1 over its 0.5 s length. The idle curve goes from 1 to
        // 0.95 with its last key at 0.5, while its length is 1. The finish curve goes from 1 to
        // 0.6 over 0.3.
        user.user_anim_start.isStart = true;
        user.user_anim_start.lenghtAnim = 0.5f;
        user.user_anim_start.animCurvePutIn = Curve(0, 0, 0.5f, 1);
        user.user_anim_idle.isLoop = true;
        user.user_anim_idle.lenghtAnim = 1f;
        user.user_anim_idle.animCurvePutIn = Curve(0, 1, 0.5f, 0.95f);
        user.user_anim_finish.isFinish = true;
        user.user_anim_finish.lenghtAnim = 0.3f;
        user.user_anim_finish.animCurvePutIn = Curve(0, 1, 0.3f, 0.6f);
        return Engine.Asset(user.gameObject);
    }

    static GameObject CristalPrefab()
    {
        // Crystals carry the "cristal" tag and a circle collider of radius 0.3, smaller than the
        // player's 0.4.
        SpriteRenderer cristal = Add<SpriteRenderer>("cristal", null);
        cristal.sprite = Spr("cristal");
        cristal.gameObject.tag = "cristal";
        cristal.gameObject.AddComponent<CircleCollider2D>().radius = 0.3f;
        return Engine.Asset(cristal.gameObject);
    }

    static GameObject TrailPrefab()
    {
        // The trail prefab, with its SubEmitter child, is made once in Build and the same object
        // is handed to every skin.
        ParticleSystem trail = Add<ParticleSystem>("Trail", null);
        Add<ParticleSystem>("SubEmitter", trail.transform);
        return Engine.Asset(trail.gameObject);
    }

    static ItemSkin Skin(int i, Transform tab, StoreGUI store, GameObject trail)
    {
        // Price codes: skins 1, 15 and 20 get "x", skins 7, 12 and 16 get "d", skin 0 gets "0",
        // and every other skin gets "50".
        string price = i == 1 || i == 15 || i == 20 ? "x" : i == 7 || i == 12 || i == 16 ? "d" : i == 0 ? "0" : "50";
        // The code becomes part of both the object name and the id, so skin 7 is circle_7_d and
        // skin 3 is circle_3_50.
        ItemSkin skin = Ui<ItemSkin>("circle_" + i + "_" + price, tab);
        skin.id_skin = skin.name;
        skin.price_txt = Label("Price", skin.transform, price);
        skin.bg_img = Ui<Image>("Bg", skin.transform);
        skin.skin_img = Ui<Image>("Skin", skin.transform);
        skin.skin_img.sprite = Spr("circle_" + i);
        // Exactly one price panel is active per skin: PriceCristal for "0" and "50", PriceDistance
        // for "d", and PriceAuto for "x".
        skin.price_cristal_obj = Panel("PriceCristal", skin.transform, price != "x" && price != "d");
        skin.price_distance_obj = Panel("PriceDistance", skin.transform, price == "d");
        skin.price_auto_obj = Panel("PriceAuto", skin.transform, price == "x");
        skin.lock_bg = Spr("lock_bg");
        skin.open_bg = Spr("open_bg");
        skin.select_bg = Spr("select_bg");
        skin.shleif_effect = trail;
        // Red rises and green falls with the index: skin 0 is (0, 1, 1), skin 12 is (0.5, 0.5, 1),
        // and skin 23, the last one, stays just below full red.
        skin.color_effect = new Color(i / 24f, 1 - i / 24f, 1);
        Button("BuySkin", skin.transform, store);
        return skin;
    }

    /// <summary>Builds the scene, registers the level prefabs and starts it (Awake, OnEnable).</summary>
    public static void Build()
    {
        // handlers is cleared so that a second Build keeps no button targets from the first.
        Engine.Reset();
        handlers.Clear();

        // The MainCamera tag is what Camera.main looks up, and Program scales pointer positions by
        // this camera's orthographicSize.
        Camera camera = Add<Camera>("Main Camera", null);
        camera.gameObject.tag = "MainCamera";
        camera.transform.localPosition = new Vector3(0, 0, -10);

        // Level prefabs go into Resources under LevelPrefabs/level_block_0 to level_block_11
        // before Core or Generator exist, so they can be loaded by path from the start.
        for (int i = 0; i < LevelBlocks; i++) Resources.Add("LevelPrefabs/level_block_" + i, LevelPrefab(i));
        GameObject trail = TrailPrefab();

        Core core = Add<Core>("Core", null);
        Add<SaveGameManager>("SaveGameManager", null);
        Generator generator = Add<Generator>("Generator", null);
        generator.userInstantiate = UserPrefab();
        generator.cristalInstantiate = CristalPrefab();

        Transform canvas = Panel("Canvas", null).transform;
        GUIManager gui = Add<GUIManager>("GUIManager", canvas);
        GoogleLiderboardManager board = Add<GoogleLiderboardManager>("Leaderboard", null);

        // The chained assignment stores the same PlayGUI in both gui.gui_play and core.mc_PlayGUI.
        PlayGUI play = gui.gui_play = core.mc_PlayGUI = Ui<PlayGUI>("PlayGUI", canvas);
        play.gui_play_score = Label("Score", play.transform);
        play.gui_play_scistals = Label("Cristals", play.transform);
        play.right_panel_anim = Ui<Animator>("RightPanel", play.transform);
        play.top_panel_anim = Ui<Animator>("TopPanel", play.transform);
        play.center_panel_anim = Ui<Animator>("CenterPanel", play.transform);
        // Each Button's target is the script that owns the method with the button's name:
        // ClickToAds, LikeClick and MoreGameClick on play, OpenShop on gui, and ConncetButtonPress
        // on the leaderboard object.
        play.banner_1 = Button("ClickToAds", play.center_panel_anim.transform, play);
        Transform right = play.right_panel_anim.transform;
        Button("OpenShop", right, gui);
        Button("ConncetButtonPress", right, board);
        Button("LikeClick", right, play);
        Button("MoreGameClick", right, play);
        // The settings object handles SoundClick and AdsClick, and the Image components of those
        // buttons become its sound_img and ads_img, next to the on and off sprites set here.
        SettingGUI setting = Ui<SettingGUI>("Settings", right);
        setting.anim = setting.gameObject.AddComponent<Animator>();
        setting.sound_on = Spr("sound_on");
        setting.sound_off = Spr("sound_off");
        setting.ads = Spr("ads");
        setting.ads_off = Spr("ads_off");
        setting.sound_img = Button("SoundClick", setting.transform, setting);
        setting.ads_img = Button("AdsClick", setting.transform, setting);
        // SoundSwitch reuses the settings' on and off sprites for its own button image.
        UpdateSoundSwitchButton soundSwitch = Ui<UpdateSoundSwitchButton>("SoundSwitchButton", right);
        soundSwitch.SoundON = setting.sound_on;
        soundSwitch.SoundOFF = setting.sound_off;
        soundSwitch.ButtonImage = Button("SoundSwitch", soundSwitch.transform, soundSwitch);

        // The shop, game-over and continue panels all start inactive, and each one carries its
        // script and a Hiding animator on the panel object itself.
        GameObject storePanel = Panel("StoreGUI", canvas, false);
        StoreGUI store = gui.gui_store = storePanel.AddComponent<StoreGUI>();
        store.anim = Hiding(storePanel);
        store.tab_skins = Panel("TabSkins", storePanel.transform);
        store.tab_cristals = Panel("TabCristals", storePanel.transform);
        store.cistals_tab_skin = Label("CristalsTabSkin", store.tab_skins.transform);
        store.cistals_tab_cristals = Label("CristalsTabCristals", store.tab_cristals.transform);
        // listSkins keeps index order, so listSkins[i] is skin i; the 24 BuySkin buttons share one
        // name, so Click takes the first active one.
        for (int i = 0; i < Skins; i++) store.listSkins.Add(Skin(i, store.tab_skins.transform, store, trail));
        Button("BuyCristals", store.tab_cristals.transform, store);
        Button("BackToSkinsTab", store.tab_cristals.transform, store);
        Button("InitTab", store.tab_skins.transform, store);
        Button("CloseShop", storePanel.transform, gui);

        GameObject overPanel = Panel("GameOverGUI", canvas, false);
        GameOverGUI over = gui.gui_gameover = overPanel.AddComponent<GameOverGUI>();
        over.anim = Hiding(overPanel);
        over.best_score_txt = Label("BestScore", overPanel.transform);
        over.total_score_txt = Label("TotalScore", overPanel.transform);
        over.cristal_price_txt = Label("CristalPrice", overPanel.transform);
        // new_segment_txt starts active and finish_levels_txt inactive; both sit inside the hidden
        // panel.
        over.new_segment_txt = Label("NewSegment", overPanel.transform, "new segment").gameObject;
        over.finish_levels_txt = Label("FinishLevels", overPanel.transform, "all levels open").gameObject;
        over.finish_levels_txt.SetActive(false);
        over.line_tr = Ui<Image>("Line", overPanel.transform).GetComponent<RectTransform>();
        over.maska_tr = Ui<Image>("Mask", overPanel.transform);
        over.next_level_view = Ui<Image>("NextLevel", overPanel.transform);
        // There is one track sprite per level block, from track_0 to track_11.
        for (int i = 0; i < LevelBlocks; i++) over.listTracs.Add(Spr("track_" + i));
        Button("RestartGame", overPanel.transform, gui);
        Button("MapOpenCristal", overPanel.transform, over);

        GameObject continuePanel = Panel("ContinueGUI", canvas, false);
        ContinueGUI cont = gui.gui_continue = continuePanel.AddComponent<ContinueGUI>();
        cont.anim = Hiding(continuePanel);
        cont.line = Ui<Image>("Countdown", continuePanel.transform);
        cont.btn = Button("ActionBtn", continuePanel.transform, cont);
        Button("CloseMenuPanels", continuePanel.transform, gui);

        // Both popups start hidden.
        gui.Pop_1_revard = Popup("PopReward", canvas);
        gui.Pop_1_up = Popup("PopUp", canvas);

        // The clips carry only names; the AudioSource stub prints a clip's name when the volume is
        // above zero.
        SoundController sound = Add<SoundController>("SoundController", null);
        sound.source = sound.gameObject.AddComponent<AudioSource>();
        sound.explosion_clip = new AudioClip { name = "explosion" };
        sound.menu_show_clip = new AudioClip { name = "menu_show" };
        sound.gameover_clip = new AudioClip { name = "gameover" };
        sound.menu_click_clip = new AudioClip { name = "menu_click" };
        sound.cristal_up_clip = new AudioClip { name = "cristal_up" };
        sound.user_clip = new AudioClip { name = "user" };
        sound.skin_select_clip = new AudioClip { name = "skin_select" };
        sound.open_block_clip = new AudioClip { name = "open_block" };
        sound.txtshow_clip = new AudioClip { name = "txtshow" };

        GraphicsResources graphics = Add<GraphicsResources>("GraphicsResources", null);
        graphics.slow_bonus = Spr("slow_bonus");
        graphics.skin_bonus_1 = Spr("skin_bonus_1");
        graphics.skin_bonus_2 = Spr("skin_bonus_2");
        graphics.skin_bonus_3 = Spr("skin_bonus_3");
        graphics.color_slow_bonus = new Color(0.1f, 0.7f, 1f);

        // The background is a child of the camera, so it moves with it; Bg_2 sits 11.84 units
        // above Bg_1.
        BackgroundEffect background = Add<BackgroundEffect>("Background", camera.transform, 0, 0);
        background.bg_sprite_1 = Add<SpriteRenderer>("Bg_1", background.transform).gameObject;
        background.bg_sprite_2 = Add<SpriteRenderer>("Bg_2", background.transform, 0, 11.84f).gameObject;
        BackgoundColorChange colors = background.gameObject.AddComponent<BackgoundColorChange>();
        colors.Bg_1 = background.bg_sprite_1.GetComponent<SpriteRenderer>();
        colors.Bg_2 = background.bg_sprite_2.GetComponent<SpriteRenderer>();
        colors.Light_Bg = Add<SpriteRenderer>("Light", background.transform);
        // Three background colours are given; the alpha curve dips from 0 to -0.3 at 2 and returns
        // to 0 at 4.
        colors.ListColors = new List<Color> { new Color(0.2f, 0.1f, 0.4f), new Color(0.1f, 0.3f, 0.4f), new Color(0.4f, 0.1f, 0.2f) };
        colors.AlphaCurve = Curve(0, 0, 2, -0.3f, 4, 0);
        colors.ChangeColorTimer = 2f;
        colors.nextColorTimer = 3f;

        URLController urls = Add<URLController>("URLController", null);
        urls.application_id = "1";
        urls.os_type = "android";
        urls.accaunt_type = "google";

        Add<GoogleAdMobManager>("AdMob", null);
        Add<GoogleAnalyticsManager>("Analytics", null);
        Effects();
        // Engine.Start runs after every field above has been set.
        Engine.Start();
    }

    /// <summary>
    /// A popup starts hidden, with empty Title and Reward labels.
    /// </summary>
    static TitlePopController Popup(string name, Transform canvas)
    {
        GameObject panel = Panel(name, canvas, false);
        TitlePopController pop = panel.AddComponent<TitlePopController>();
        pop.title = Label("Title", panel.transform);
        pop.reward = Label("Reward", panel.transform);
        return pop;
    }

    /// <summary>One object for each effect script.</summary>
    static void Effects()
    {
        SkinEffect skin = Add<SkinEffect>("SkinEffect", null);
        skin.Element_Big = Add<SpriteRenderer>("Big", skin.transform);
        skin.Element_Middle = Add<SpriteRenderer>("Middle", skin.transform);
        skin.Element_Small = Add<SpriteRenderer>("Small", skin.transform);
        skin.Element_Circle = Add<SpriteRenderer>("EffectCircle", skin.transform);
        skin.Element_User = Add<SpriteRenderer>("User", skin.transform);
        // The start-scale fields share one curve, (0, -1) to (1.4, 0); the scale fields share
        // another that rises to 0.1 at 1 and returns to 0 at 2.
        skin.BigStartScale = skin.MiddleStartScale = skin.SmallStartScale = skin.CirlceStartScaleCurve = Curve(0, -1, 1.4f, 0);
        skin.BigScale = skin.MiddleScale = skin.SmallScale = skin.UserScale = skin.CirlceScaleCurve = Curve(0, 0, 1, 0.1f, 2, 0);
        skin.MiddleRotate = skin.SmallRotate = Curve(0, 2);
        skin.CirlceAlphaCurve = skin.CirlceAlphaCurve_2 = Curve(0, 0, 1, -0.5f);
        skin.CirlceEndAlphaCurve = skin.CirlceEndScaleCurve = Curve(0, -1, 1.3f, 0);

        AnimationStartLevel loader = Add<AnimationStartLevel>("Loader", null);
        // All eight dots are named LoaderDot, so a lookup by name reaches only the first.
        for (int i = 0; i < 8; i++) loader.listRenderer.Add(Add<SpriteRenderer>("LoaderDot", loader.transform));

        ArrowAlphaEffect arrow = Add<ArrowAlphaEffect>("Arrow", null);
        arrow.gameObject.AddComponent<SpriteRenderer>();
        arrow.moveCurveA = Curve(0, 0, 1, 1);

        Add<AutoDestroy>("AutoDestroy", null);

        FXEditor fx = Add<FXEditor>("FXEditor", null);
        fx.parent_ps = Add<ParticleSystem>("Particle", fx.transform);
        fx.parent_tr = Add<Transform>("Effect", fx.transform);
        // Three Part systems sit at local x 0, 1 and 2 with start lifetimes 1, 2 and 3, which
        // PrintScreen shows.
        for (int i = 0; i < 3; i++) Add<ParticleSystem>("Part", fx.parent_tr, i, 0).startLifetime = i + 1;
    }
}
