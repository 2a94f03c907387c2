/*
 * Covers the services around the game: interstitial and banner ads, remove-ads purchases, the
 * promo banner and its links, the leaderboard and analytics. It also covers sound switches, the
 * scrolling background, piece and skin-effect animations, button feedback, popups, the effect
 * editor and quitting. Most checks read what is printed to the console through Play.Printed. That
 * call also clears the buffer, so a test calls it once to throw away earlier output before the
 * step it measures. Restart clicks the restart button and waits a second, and Tile finds an active
 * object by name.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// Jobs 13, 14 and 16 to 23: ads, sound, promo banner, leaderboard, analytics, background,
/// animations, interface effects, effect editing and quit.
/// </summary>
public class ServiceTests
{
    static void Restart() => Play.Run("click RestartGame", "wait 1");

    static Transform Tile(string name) => Play.Find<Transform>(name);

    [Fact]
    public void InterstitialShowsOnEverySecondGameOver()
    {
        Play.Start();
        var shown = new bool[4];
        // Restart runs as the loop's step after each crash, so the four games are played one after
        // another. The expected pattern is an interstitial on the second and fourth game over
        // only.
        for (int i = 0; i < 4; i++, Restart())
        {
            // Throws away output from start or the previous restart, so each game's check sees
            // only its own lines.
            Play.Printed();
            Play.CrashInStartBlock();
            shown[i] = Play.Printed().Contains("ad shown: interstitial");
        }
        Assert.Equal(new[] { false, true, false, true }, shown);
    }

    [Fact]
    public void NoInterstitialWhenAdsAreRemovedBeforeStart()
    {
        // Ads set to 1 in the prefs before start turns interstitials off for the whole session.
        Play.Start(Play.PrefsWith("Ads\t1"));
        Play.CrashInStartBlock();
        Restart();
        Play.CrashInStartBlock();
        Assert.DoesNotContain("ad shown", Play.Printed());
    }

    [Fact]
    public void BuyingRemoveAdsStopsTheNextInterstitial()
    {
        Play.Start();
        Play.CrashInStartBlock();
        // With pays set, the billing answers purchases as paid, so the remove-ads click on the
        // game over screen takes effect before the next game.
        AndroidInAppPurchaseManager.Instance.pays = true;
        Play.Run("click AdsClick", "wait 0.1");
        Restart();
        Play.CrashInStartBlock();
        Assert.DoesNotContain("ad shown", Play.Printed());
    }

    [Fact]
    public void BannerIsCreatedHiddenShownMovedAndDestroyed()
    {
        Play.Start();
        var ads = GoogleAdMobManager.GetInstance();
        // Banner id 1 is kept when the banner is created again at 5,6. IsAdsOpened follows hide,
        // show and destroy.
        ads.CreateBannerCustomPos(10, 20);
        Assert.Contains("ad shown: banner 1 at 10,20", Play.Printed());
        Assert.True(ads.IsAdsOpened());
        ads.BannerHide();
        Assert.False(ads.IsAdsOpened());
        ads.BannerShow();
        Assert.True(ads.IsAdsOpened());
        ads.CreateBannerCustomPos(5, 6);
        Assert.Contains("ad shown: banner 1 at 5,6", Play.Printed());
        ads.BannerDestrouy();
        Assert.False(ads.IsAdsOpened());
    }

    [Fact]
    public void PromoBannerShowsAServedIconAndOpensItsLinks()
    {
        Play.Start();
        // Two banner entries are loaded at start. The third space-separated word of the printed
        // ClickToAds line names the icon that was served.
        Assert.Equal(2, URLController.GetInstance().listBunnerDatas.Count);
        Play.Run("screen");
        string icon = Play.Printed().Split('\n').Single(l => l.StartsWith("ClickToAds:")).Split(' ')[2];
        Assert.Contains(icon, new[] { "64x64", "32x32" });
        Play.Run("click ClickToAds 0", "click MoreGameClick", "click LikeClick");
        string printed = Play.Printed();
        // The opened link depends on which icon was served, so icon and link must come from the
        // same entry.
        Assert.Contains("open url: market://details?id=com.example.banner_" + (icon == "64x64" ? "a" : "b"), printed);
        Assert.Contains("open url: market://search?q=pub:Example Team", printed);
        // The Like click must log its analytics event on the line just before it opens the store
        // link.
        Assert.Contains("analytics: event Menu/Like_btn/click" + Environment.NewLine + "open url: market://details?id=", printed);
    }

    [Fact]
    public void LeaderboardConnectsThenShowsAndTakesScores()
    {
        Play.Start();
        // The first press only starts connecting. The board appears after one more frame, and
        // later presses show it at once.
        Play.Run("click ConncetButtonPress");
        Assert.DoesNotContain("board shown", Play.Printed());
        Play.Run("wait 0.02");
        Assert.Contains("board shown: leaderboard_best_scores", Play.Printed());
        Play.Run("click ConncetButtonPress");
        Assert.Contains("board shown: leaderboard_best_scores", Play.Printed());
        Play.Run("call Leaderboard submitScore 120", "click ConncetButtonPress");
        // After a submit of 120, one press prints the submission, the click sound and the board
        // with that score, in that order.
        Assert.Contains("score submitted: leaderboard_best_scores 120\nsound: menu_click\nboard shown: leaderboard_best_scores 120", Play.Printed());
    }

    [Fact]
    public void TwoPressesBeforeConnectingShowTheBoardOnce()
    {
        Play.Start();
        // Two presses made while still connecting must lead to the board being shown only once.
        Play.Run("click ConncetButtonPress", "click ConncetButtonPress", "wait 0.1");
        Assert.Single(Play.Printed().Split('\n'), l => l.StartsWith("board shown"));
    }

    [Fact]
    public void AnalyticsTracksTheStartAndTheGamesEvents()
    {
        Play.Start();
        // Startup must log these three analytics lines, in this order, before any other analytics
        // line.
        Assert.Equal(new[] { "analytics: tracking started", "analytics: timing App Started 0", "analytics: key SCREEN=MAIN" },
            Play.Printed().Split('\n').Where(l => l.StartsWith("analytics")).Take(3));
        Play.Press();
        // The crash comes after 5.5 seconds, past the start block. Eight seconds with no input let
        // the continue close itself, which logs Show, Autoclose and the best score.
        Play.Run("wait 5.5", "move 2 -1", "wait 8");
        string printed = Play.Printed();
        Assert.Contains("analytics: event ContinueGUI/Show/", printed);
        Assert.Contains("analytics: event ContinueGUI/Autoclose/", printed);
        Assert.Contains("analytics: event BestScore/Score/" + StaticUserData.best_score, printed);
    }

    [Fact]
    public void SoundSwitchesMuteTheEffectsAndRememberIt()
    {
        string prefs = Path.GetTempFileName();
        Play.Start(prefs);
        Play.Press();
        // The click sound plays before the mute takes effect. The volume then drops to 0, is saved
        // as AudioVolume 0, and the next press makes no sound.
        Play.Run("up", "click SoundClick");
        Assert.Contains("sound: user", Play.Printed());
        Assert.Equal(0, AudioListener.volume);
        Assert.Equal("sound_off", Play.Find<Image>("SoundClick").sprite.name);
        Assert.Contains("AudioVolume\t0", File.ReadAllLines(prefs));
        Play.Press();
        Assert.DoesNotContain("sound:", Play.Printed());

        // A second start with the same prefs restores the mute from the file, and the menu's own
        // switch unmutes it again.
        Play.Start(prefs);
        Assert.Equal(0, AudioListener.volume);
        Assert.Equal("sound_off", Play.Find<Image>("SoundSwitch").sprite.name);
        Play.Run("click SoundSwitch");
        Assert.Equal(1, AudioListener.volume);
        Assert.Equal("sound_on", Play.Find<Image>("SoundSwitch").sprite.name);
        Play.Press();
        Assert.Contains("sound: user", Play.Printed());
    }

    [Fact]
    public void BackgroundScrollsWhileMovingAndItsColourChanges()
    {
        Play.Start();
        Play.Press();
        Play.Run("wait 1");
        // After one second of climbing Bg_1 has moved down about half a unit, and Bg_2 sits 11.84
        // above it (11.34 minus -0.5). While the piece is released, the tiles stay still.
        Assert.InRange(Tile("Bg_1").localPosition.y, -0.52f, -0.48f);
        Assert.InRange(Tile("Bg_2").localPosition.y, 11.32f, 11.36f);
        Play.Run("up", "wait 1");
        Assert.InRange(Tile("Bg_1").localPosition.y, -0.52f, -0.48f);
        Play.Run("wait 3.5");
        // Later the tint must match one of three colours, within a total channel difference of
        // 0.05, and both tiles must share it.
        Color bg = Play.Find<SpriteRenderer>("Bg_1").color;
        Assert.Contains(new[] { new Color(0.2f, 0.1f, 0.4f), new Color(0.1f, 0.3f, 0.4f), new Color(0.4f, 0.1f, 0.2f) },
            c => Mathf.Abs(c.r - bg.r) + Mathf.Abs(c.g - bg.g) + Mathf.Abs(c.b - bg.b) < 0.05f);
        Assert.Equal(bg, Play.Find<SpriteRenderer>("Bg_2").color);
    }

    [Fact]
    public void BackgroundTileRecyclesAboveTheOther()
    {
        Play.Start();
        Play.Press();
        Play.Run("wait 24");
        // After 24 seconds Bg_1 has scrolled down and been moved back up by the 11.84 spacing, so
        // it now sits above Bg_2.
        Assert.InRange(Tile("Bg_1").localPosition.y, 11.5f, 11.84f);
        Assert.InRange(Tile("Bg_2").localPosition.y, -0.3f, 0f);
    }

    [Fact]
    public void BackgroundStopsAtACrashAndResetsOnRestart()
    {
        Play.Start();
        Play.CrashInStartBlock();
        // The crash stops the scrolling, so the offset is unchanged half a second later. Restart
        // puts the tiles back at 0 and 11.84.
        float y = Tile("Bg_1").localPosition.y;
        Assert.True(y < 0);
        Play.Run("wait 0.5");
        Assert.Equal(y, Tile("Bg_1").localPosition.y);
        Restart();
        Assert.Equal(0, Tile("Bg_1").localPosition.y);
        Assert.Equal(11.84f, Tile("Bg_2").localPosition.y);
    }

    [Fact]
    public void PieceAnimationsGoFromStartToIdleAndToFinishOnPress()
    {
        Play.Start();
        UserPoint user = Generator.GetInstance().GetUser();
        // The start animation ends within 0.2 seconds and the idle one takes over at scale 1. A
        // press then runs the finish animation, which ends at scale 0.6 and is disabled by 0.6
        // seconds.
        Assert.True(user.user_anim_start.enabled);
        Assert.False(user.user_anim_idle.enabled);
        Play.Run("wait 0.2");
        Assert.False(user.user_anim_start.enabled);
        Assert.True(user.user_anim_idle.enabled);
        Assert.Equal(1f, user.user_anim_start.transform.localScale.x);
        Play.Press();
        Play.Run("wait 0.6");
        Assert.False(user.user_anim_idle.enabled);
        Assert.False(user.user_anim_finish.enabled);
        Assert.Equal(0.6f, user.user_anim_finish.transform.localScale.x, 2);
    }

    [Fact]
    public void PressDuringTheStartAnimationGoesStraightToFinish()
    {
        Play.Start();
        UserPoint user = Generator.GetInstance().GetUser();
        Play.Press();
        // A press during the start animation skips idle and runs finish at once.
        Assert.False(user.user_anim_start.enabled);
        Assert.True(user.user_anim_finish.enabled);
        Play.Run("wait 0.5");
        Assert.False(user.user_anim_idle.enabled);
        Assert.False(user.user_anim_finish.enabled);
    }

    [Fact]
    public void SkinEffectScalesThroughStartStayAndEnd()
    {
        Play.Start();
        var fx = Play.Find<SkinEffect>("SkinEffect");
        // Element_Big grows to about half scale in 0.7 seconds. The user element then holds near
        // 1.05 to 1.1 and the circle stays half transparent. EndUserEffect shrinks Big to near 0
        // and fades the circle out within 1.4 seconds.
        Play.Run("call SkinEffect StartUserEffect", "wait 0.7");
        Assert.InRange(fx.Element_Big.transform.localScale.x, 0.45f, 0.55f);
        Play.Run("wait 1.5");
        Assert.InRange(fx.Element_User.transform.localScale.x, 1.05f, 1.1f);
        Assert.InRange(fx.Element_Circle.color.a, 0.5f, 0.7f);
        Play.Run("call SkinEffect EndUserEffect", "wait 1.4");
        Assert.InRange(fx.Element_Big.transform.localScale.x, 0f, 0.05f);
        Assert.True(fx.Element_Circle.color.a <= 0);
    }

    [Fact]
    public void ButtonShrinksWhilePressedAndClicksOnRelease()
    {
        Play.Start();
        var button = Play.Find<ButtonSize>("OpenShop");
        // The handlers are called directly with a fresh event. Pointer down scales the button to
        // 0.9, and pointer up restores it to 1 and plays the menu click as its only output.
        button.OnPointerDown(new PointerEventData());
        Assert.Equal(new Vector3(0.9f, 0.9f, 0.9f), button.transform.localScale);
        Play.Printed();
        button.OnPointerUp(new PointerEventData());
        Assert.Equal(Vector3.one, button.transform.localScale);
        Assert.Equal("sound: menu_click", Play.Printed().Trim());
    }

    static void ShowDistancePopup(int metres)
    {
        // The score is set one metre below the mark and the piece climbs for 0.6 seconds, so 100
        // metres is crossed and the reward popup opens.
        StaticUserData.score = metres - 1;
        Play.Run("wait 0.6");
    }

    [Fact]
    public void PopupHidesAfterFourSeconds()
    {
        Play.Start();
        Play.Press();
        ShowDistancePopup(100);
        Play.Run("wait 3.7");
        // The popup is still up after 3.7 seconds and gone by 4.1, which places its timeout close
        // to four seconds.
        Assert.True(Play.Gui.Pop_1_revard.gameObject.activeSelf);
        Play.Run("wait 0.4");
        Assert.False(Play.Gui.Pop_1_revard.gameObject.activeSelf);
    }

    [Fact]
    public void AutoDestroyRemovesItsObjectAtTheEndOfTheFrame()
    {
        Play.Start();
        GameObject go = Play.Find<Transform>("AutoDestroy").gameObject;
        // AnimFinish defers destruction: the object still exists right after the call and is gone
        // after the next frame.
        Play.Run("call AutoDestroy AnimFinish");
        Assert.True(go);
        Play.Run("wait 0.02");
        Assert.False(go);
    }

    [Fact]
    public void ArrowFadesAlongItsCurve()
    {
        Play.Start();
        var arrow = Play.Find<SpriteRenderer>("Arrow");
        // The arrow's alpha follows its curve from 0.5 at start to 0.8 after 0.3 seconds.
        Assert.Equal(0.5f, arrow.color.a, 2);
        Play.Run("wait 0.3");
        Assert.Equal(0.8f, arrow.color.a, 2);
    }

    [Fact]
    public void LoaderMovesItsLitDotAboutEveryTenthOfASecond()
    {
        Play.Start();
        var dots = Play.Find<AnimationStartLevel>("Loader").listRenderer;
        // The lit dot is the one with full alpha. Polling every 0.02 seconds for one second, each
        // change must step to the next of the eight dots, with the index wrapping modulo 8, so 7
        // moves to 0.
        int Lit() => dots.FindIndex(d => d.color.a == 1);
        int lit = Lit(), moves = 0;
        for (int f = 0; f < 50; f++)
        {
            Play.Run("wait 0.02");
            if (Lit() != lit) { Assert.Equal((lit + 1) % 8, Lit()); lit = Lit(); moves++; }
        }
        // Eight to ten moves in one second means roughly one every tenth of a second. Behind the
        // lit dot the alphas fall 1, 0.8, 0.6, 0.3, 0, and adding 8 keeps the index (lit + 8 - i)
        // % 8 from going negative.
        Assert.InRange(moves, 8, 10);
        Assert.Equal(new[] { 1f, 0.8f, 0.6f, 0.3f, 0f }, Enumerable.Range(0, 5).Select(i => dots[(lit + 8 - i) % 8].color.a));
    }

    [Fact]
    public void FXEditorRebuildsTheEffectFromItsParticleSystem()
    {
        Play.Start();
        var fx = Play.Find<FXEditor>("FXEditor");
        for (int toggle = 0; toggle < 2; toggle++)
        {
            // Setting isTest triggers a rebuild and the flag is reset. This is done twice to show
            // a rebuild replaces the earlier clones, leaving Part and two clones with lifetimes 1,
            // 2 and 3 placed at x 0, 1 and 2.
            Play.Run("set FXEditor isTest true", "wait 0.1");
            Assert.False(fx.isTest);
            var parts = Enumerable.Range(0, fx.parent_tr.childCount).Select(i => fx.parent_tr.GetChild(i)).ToList();
            Assert.Equal(new[] { "Part", "Particle(Clone)", "Particle(Clone)" }, parts.Select(p => p.name));
            Assert.Equal(new[] { 1f, 2f, 3f }, parts.Select(p => p.GetComponent<ParticleSystem>().startLifetime));
            Assert.Equal(new[] { 0f, 1f, 2f }, parts.Select(p => p.localPosition.x));
        }
    }

    [Fact]
    public void EscapeQuits()
    {
        Play.Start();
        // Escape must print quit and set Engine.quit.
        Play.Run("key Escape");
        Assert.Contains("quit", Play.Printed());
        Assert.True(Engine.quit);
    }
}
