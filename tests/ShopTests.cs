/*
 * Checks the level map, the skin shop, billing and saved progress, mostly from the game over
 * screen after a crash in the start block. Map progress runs from 0 to 85 and is bought with
 * crystals, usually 10 crystals for 17 points, and less near the end. Reaching 85 opens the next
 * level and sets progress back to 0. Saved reads a key straight from the tab-separated prefs file,
 * so asserts see what was actually written. Loaded counts the instances of a numbered level block.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>Jobs 9, 10, 11, 12 and 15: the level map, the skin shop, billing and the saved progress.</summary>
public class ShopTests
{
    /// <summary>
    /// Returns the value from the first line whose key matches, or null when no line has that key.
    /// </summary>
    static string Saved(string key) =>
        File.ReadAllLines(Play.Prefs).Select(l => l.Split('\t')).FirstOrDefault(p => p[0] == key)?[1];

    static GameOverGUI Over => Play.Gui.gui_gameover;
    static StoreGUI Store => Play.Gui.gui_store;

    /// <summary>
    /// Counts clones by name in Engine.Objects, whether they are active or not.
    /// </summary>
    static int Loaded(int block) => Engine.Objects.Count(g => g.name == "level_block_" + block + "(Clone)");

    [Fact]
    public void CristalsUncoverTheMapAndTooFewOpenTheCristalShop()
    {
        Play.Start(Play.PrefsWith("gold\t15"));
        Play.CrashInStartBlock();
        // With 15 crystals and no progress the price is 10 and the mask covers the whole map. One
        // click takes 10 crystals and adds 17, and after the fill the mask is 1 - 17/100 = 0.83.
        Assert.Equal("10", Over.cristal_price_txt.text);
        Assert.Equal(1f, Over.maska_tr.fillAmount);
        Play.Run("click MapOpenCristal", "wait 2");
        Assert.Equal(5, StaticUserData.cristals);
        Assert.Equal(17, StaticUserData.progress_open_block);
        Assert.Equal(0.83f, Over.maska_tr.fillAmount, 3);
        Assert.Equal("17", Saved("level_opened_progress"));
        // A second click with 5 crystals changes nothing and opens the shop on the crystal tab.
        Play.Run("click MapOpenCristal", "wait 0.1");
        Assert.Equal(17, StaticUserData.progress_open_block);
        Assert.True(Store.gameObject.activeSelf);
        Assert.True(Store.tab_cristals.activeSelf);
    }

    [Fact]
    public void BuyingASkinChargesItsPriceAndSelectingItDressesThePiece()
    {
        Play.Start();
        StaticUserData.cristals = 60;
        // The first BuySkin on a closed skin buys it: 60 minus 50 leaves 10, skin 3 becomes 1 and
        // skin 0 stays selected as 2. The second BuySkin on the owned skin selects it, swapping
        // those statuses without charging again.
        Play.Run("click OpenShop false", "click BuySkin circle_3_50");
        Assert.Equal(10, StaticUserData.cristals);
        Assert.True(Store.listSkins[3].isOpen);
        Assert.Equal("2,0,0,1," + string.Concat(Enumerable.Repeat("0,", 20)), Saved("LevelsComplete"));
        Play.Run("click BuySkin circle_3_50");
        Assert.Equal(10, StaticUserData.cristals);
        Assert.Equal("circle_3", Generator.GetInstance().GetUser().spr.sprite.name);
        Assert.Equal("circle_3_50", Generator.GetInstance().current_user_skin.id_skin);
        Assert.StartsWith("1,0,0,2,", Saved("LevelsComplete"));
    }

    [Fact]
    public void ASkinWithoutATrailStillPausesAndClimbs()
    {
        // before runs after the scene is built and before the first frames, so the default skin
        // has no trail from the start.
        Play.Start(before: () => Store.listSkins[0].shleif_effect = null);
        Play.Press();
        Play.Run("wait 1");
        Assert.True(Core.GetInstance().isTake);
        Assert.True(Camera.main.transform.position.y > 1);
    }

    [Fact]
    public void CristalPackAddsItsCristalsOnlyWhenPaid()
    {
        Play.Start();
        // Without pays the purchase is answered as not paid and nothing is added. Once paid, the
        // pack's 600 crystals are added, saved under gold, and the purchase is removed from the
        // inventory.
        Play.Run("click OpenShop true", "click BuyCristals 600", "wait 0.1");
        Assert.Contains("purchase answered: pay_600 not paid", Play.Printed());
        Assert.Equal(0, StaticUserData.cristals);
        AndroidInAppPurchaseManager.Instance.pays = true;
        Play.Run("click BuyCristals 600", "wait 0.1");
        Assert.Contains("purchase answered: pay_600 paid", Play.Printed());
        Assert.Equal(600, StaticUserData.cristals);
        Assert.Equal("600", Saved("gold"));
        Assert.Empty(AndroidInAppPurchaseManager.Instance.Inventory.Purchases);
    }

    [Fact]
    public void RemoveAdsIsSavedOnlyWhenPaid()
    {
        Play.Start();
        Play.Run("click AdsClick", "wait 0.1");
        // An unpaid remove-ads click writes no Ads key at all.
        Assert.Null(Saved("Ads"));
        AndroidInAppPurchaseManager.Instance.pays = true;
        Play.Run("click AdsClick", "wait 0.1");
        Assert.Equal(1, PlayerPrefs.GetInt("Ads", 0));
        Assert.Equal("1", Saved("Ads"));
    }

    [Fact]
    public void ProgressSurvivesASecondStart()
    {
        // A short run, two map clicks from 68 and a skin bought and selected change the state. The
        // second Start with the same file must restore all of it: crystals, scores, level 1 open,
        // progress 17 and skin 3 worn.
        string prefs = Play.PrefsWith("gold\t80", "level_opened_progress\t68");
        Play.Start(prefs);
        Play.Press();
        Play.Run("wait 2", "move 2 -1", "wait 0.1");
        int best = StaticUserData.best_score;
        Assert.InRange(best, 2, 5);
        Play.Run("click MapOpenCristal", "wait 2", "click MapOpenCristal", "wait 2");
        Play.Run("click OpenShop false", "click BuySkin circle_3_50", "click BuySkin circle_3_50");
        int cristals = StaticUserData.cristals;
        Play.Start(prefs);
        Assert.Equal(cristals, StaticUserData.cristals);
        Assert.Equal(best, StaticUserData.best_score);
        // After a single game the total score equals the best score.
        Assert.Equal(best, StaticUserData.total_score);
        Assert.Equal(1, StaticUserData.donate_level);
        Assert.Equal(17, StaticUserData.progress_open_block);
        // Opening level 1 adds one level_block_9 to the track at start.
        Assert.Equal(1, Loaded(9));
        Assert.True(Store.listSkins[3].isOpen);
        Assert.Equal("circle_3", Generator.GetInstance().GetUser().spr.sprite.name);
    }

    [Fact]
    public void At85TheNextLevelBlockJoinsTheTrackAndIsSaved()
    {
        Play.Start(Play.PrefsWith("gold\t10", "level_opened_progress\t68"));
        // Progress 68 plus one 17-point step reaches 85, which opens level 1, loads level_block_9
        // but not level_block_10, sets progress to 0 and saves level_opened as 1.
        Assert.Equal(0, Loaded(9));
        Play.CrashInStartBlock();
        Play.Run("click MapOpenCristal", "wait 2");
        Assert.Equal(1, Loaded(9));
        Assert.Equal(0, Loaded(10));
        Assert.Equal(1, StaticUserData.donate_level);
        Assert.Equal(0, StaticUserData.progress_open_block);
        Assert.Equal("1", Saved("level_opened"));
        Assert.True(Over.new_segment_txt.activeSelf);
    }

    [Fact]
    public void DistanceClimbedAddsToTheMapProgress()
    {
        Play.Start();
        Play.Press();
        Play.Run("wait 20", "move 2 -1", "wait 0.1", "click CloseMenuPanels");
        // The map progress gained from a run is 25 minus the metres short of 100 times 25 over
        // 100, with integer division. Example: a score of 60 gives 25 - 40*25/100 = 25 - 10 = 15.
        int gained = 25 - (100 - StaticUserData.score) * 25 / 100;
        Assert.InRange(gained, 8, 12);
        Assert.Equal(gained, StaticUserData.progress_open_block);
        Play.Run("wait 2");
        // After the two-second fill the mask shows 1 - gained/100.
        Assert.Equal(1 - gained / 100f, Over.maska_tr.fillAmount, 2);
    }

    [Fact]
    public void PriceFallsNearTheEndAndTheLastStepStopsAt85()
    {
        Play.Start(Play.PrefsWith("gold\t4", "level_opened_progress\t75"));
        Play.CrashInStartBlock();
        // At 75 the price drops to 4, which is exactly what is held. The step stops at 85 instead
        // of 75 + 17 = 92.
        Assert.Equal("4", Over.cristal_price_txt.text);
        Play.Run("click MapOpenCristal");
        Assert.Equal(0, StaticUserData.cristals);
        Assert.Equal(85, StaticUserData.progress_open_block);
        Assert.Equal("85", Saved("level_opened_progress"));
    }

    [Fact]
    public void ClicksWithinHalfASecondOfTheLastAreIgnored()
    {
        Play.Start(Play.PrefsWith("gold\t30"));
        Play.CrashInStartBlock();
        // The click 0.4 seconds after the first is ignored, leaving 20. The one 0.6 seconds after
        // it counts, leaving 10, and progress is 17 + 17 = 34.
        Play.Run("click MapOpenCristal", "wait 0.4", "click MapOpenCristal");
        Assert.Equal(20, StaticUserData.cristals);
        Play.Run("wait 0.2", "click MapOpenCristal");
        Assert.Equal(10, StaticUserData.cristals);
        Assert.Equal(34, StaticUserData.progress_open_block);
    }

    [Fact]
    public void SavedMapProgressIsClampedTo0To85AtStart()
    {
        // Out-of-range saved progress is clamped at start and written back, so 90 becomes 85 and
        // -3 becomes 0.
        Play.Start(Play.PrefsWith("level_opened_progress\t90"));
        Assert.Equal(85, StaticUserData.progress_open_block);
        Assert.Equal("85", Saved("level_opened_progress"));
        Play.Start(Play.PrefsWith("level_opened_progress\t-3"));
        Assert.Equal(0, StaticUserData.progress_open_block);
        Assert.Equal("0", Saved("level_opened_progress"));
    }

    [Fact]
    public void WhenAllMapsAreOpenThePriceIsZeroAndClicksDoNothing()
    {
        // With level_opened at 3 all maps are open: 12 LevelBlock objects exist, the price is 0,
        // the finish text shows and clicks change nothing.
        Play.Start(Play.PrefsWith("gold\t50", "level_opened\t3"));
        Assert.Equal(12, Engine.Objects.Count(g => g.GetComponent<LevelBlock>()));
        Play.CrashInStartBlock();
        Assert.Equal("0", Over.cristal_price_txt.text);
        Assert.True(Over.finish_levels_txt.activeSelf);
        Play.Run("click MapOpenCristal", "wait 2");
        Assert.Equal(50, StaticUserData.cristals);
        Assert.Equal(3, StaticUserData.donate_level);

        // From level 2 at 68, one click reaches 85 and opens level 3. The next click costs
        // nothing, so 20 crystals drop only to 10.
        Play.Start(Play.PrefsWith("gold\t20", "level_opened\t2", "level_opened_progress\t68"));
        Play.CrashInStartBlock();
        Play.Run("click MapOpenCristal", "wait 2", "click MapOpenCristal", "wait 2");
        Assert.Equal(3, StaticUserData.donate_level);
        Assert.Equal(10, StaticUserData.cristals);
    }

    [Fact]
    public void ShopOpensOnEitherTabAndClosesWhenItsAnimationEnds()
    {
        Play.Start();
        Play.Run("click OpenShop false");
        Assert.True(Store.tab_skins.activeSelf);
        Assert.False(Store.tab_cristals.activeSelf);
        // The shop stays active until its close animation ends: still active after 0.2 seconds,
        // inactive after 0.4. OpenShop true picks the crystal tab, and false picks the skin tab.
        Play.Run("click CloseShop", "wait 0.2");
        Assert.True(Store.gameObject.activeSelf);
        Play.Run("wait 0.2");
        Assert.False(Store.gameObject.activeSelf);
        Play.Run("click OpenShop true");
        Assert.True(Store.tab_cristals.activeSelf);
        Assert.False(Store.tab_skins.activeSelf);
    }

    [Fact]
    public void TooFewCristalsForASkinOpenTheCristalTab()
    {
        Play.Start();
        // 49 is one short of the 50 price, so nothing is charged or opened and the crystal tab
        // comes up.
        StaticUserData.cristals = 49;
        Play.Run("click OpenShop false", "click BuySkin circle_3_50");
        Assert.Equal(49, StaticUserData.cristals);
        Assert.False(Store.listSkins[3].isOpen);
        Assert.True(Store.tab_cristals.activeSelf);
    }

    [Fact]
    public void AutoAndDistanceSkinsCannotBeBought()
    {
        Play.Start();
        StaticUserData.cristals = 500;
        // Even with 500 crystals, the clicks on circle_1_x and circle_7_d charge nothing, open
        // neither skin and leave the skin tab showing.
        Play.Run("click OpenShop false", "click BuySkin circle_1_x", "click BuySkin circle_7_d");
        Assert.Equal(500, StaticUserData.cristals);
        Assert.False(Store.listSkins[1].isOpen);
        Assert.False(Store.listSkins[7].isOpen);
        Assert.True(Store.tab_skins.activeSelf);
    }

    [Fact]
    public void OwnedRemoveAdsIsAppliedAtStart()
    {
        // A pay_0 purchase already in the inventory at start is applied as remove-ads and saved.
        Play.Start(before: () => AndroidInAppPurchaseManager.Instance.Inventory.Purchases.Add(new GooglePurchaseTemplate { SKU = "pay_0" }));
        Assert.Equal(1, PlayerPrefs.GetInt("Ads", 0));
        Assert.Equal("1", Saved("Ads"));
    }

    [Fact]
    public void OwnedCristalPackIsConsumedAtStart()
    {
        // A pay_600 purchase already owned at start is consumed, adding 600 crystals and leaving
        // the inventory empty.
        Play.Start(before: () => AndroidInAppPurchaseManager.Instance.Inventory.Purchases.Add(new GooglePurchaseTemplate { SKU = "pay_600" }));
        Assert.Equal(600, StaticUserData.cristals);
        Assert.Empty(AndroidInAppPurchaseManager.Instance.Inventory.Purchases);
    }
}
