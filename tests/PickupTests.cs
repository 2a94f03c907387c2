/*
 * Drives the game through Play to check pickups on the track, the distance bonus and the skins
 * unlocked by distance records, asserting on statics, GUI text, printed output and the prefs file.
 * Each test calls Play.Start first, which resets the statics and points saving at a fresh or given
 * prefs file, and then usually Play.Press so the piece is held before any climbing or dragging.
 * The helpers find the active level block at a given height, respawn its crystal until a wanted
 * pickup appears, and drag the piece onto a pickup. Two more build a skin-status save line and set
 * the score just below a distance mark, so that one short wait crosses the mark.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>Jobs 4 and 5: pickups, distance bonuses and records.</summary>
public class PickupTests
{
    /// <summary>
    /// Blocks are matched by exact float equality on GetPosBlock, so callers must pass a height a
    /// block really sits at, such as 0 or 20. First throws if no active block is there.
    /// </summary>
    static LevelBlock BlockAt(float y) =>
        Engine.Objects.Select(g => g.GetComponent<LevelBlock>()).First(b => b && b.gameObject.activeSelf && b.GetPosBlock() == y);

    /// <summary>Respawns a block's crystal until it comes out with the given name.</summary>
    static GameObject RespawnUntil(string name, float blockY = 0)
    {
        // The check relies on the newly respawned pickup being the last entry in Engine.Objects.
        // The 5000-try bound makes a pickup that never comes out end in a test failure rather than
        // an endless loop.
        for (int i = 0; i < 5000; i++)
        {
            BlockAt(blockY).RespawnCristals();
            if (Engine.Objects.Last().name == name) return Engine.Objects.Last();
        }
        throw new Xunit.Sdk.XunitException("no " + name + " came out");
    }

    /// <summary>
    /// Drags from wherever the piece is now to the pickup's world position, then waits a tenth of a
    /// second so the game runs frames before the caller asserts.
    /// </summary>
    static void PickUp(GameObject pickup)
    {
        Vector3 at = pickup.transform.position;
        Play.DragTo(at.x, at.y);
        Play.Run("wait 0.1");
    }

    [Fact]
    public void CristalAddsOneAndIsSavedAtOnce()
    {
        Play.Start();
        // Takes a crystal that is active and below height 5, so the drag from the piece's start at
        // -1 stays short.
        GameObject cristal = Engine.Objects.First(g => g.name == "cristal(Clone)" && g.activeInHierarchy && g.transform.position.y < 5);
        Play.Press();
        PickUp(cristal);
        // Unity's bool conversion is false for a destroyed object, so this asserts the crystal was
        // removed when picked up.
        Assert.False(cristal);
        Assert.Equal(1, StaticUserData.cristals);
        Assert.Equal("1", Play.Gui.gui_play.gui_play_scistals.text);
        // The new count must already be in the prefs file under the key gold right after pickup,
        // with no extra wait or save step.
        Assert.Contains("gold\t1", File.ReadAllLines(Play.Prefs));
    }

    [Fact]
    public void SlowBonusLowersTheSpeedAndSaysSo()
    {
        Play.Start();
        Play.Press();
        // The piece climbs for 5.5 seconds so that a block is laid at height 20, which
        // RespawnUntil then rerolls.
        Play.Run("wait 5.5");
        GameObject slow = RespawnUntil("slow", 20);
        Assert.Equal("slow_bonus", slow.GetComponent<SpriteRenderer>().sprite.name);
        // Acceleration is pinned to 1 before the pickup so the expected result is fixed: after the
        // slow bonus it must lie between 0.85 and 0.86.
        Core.GetInstance().acceleration = 1;
        PickUp(slow);
        Assert.False(slow);
        Assert.InRange(Core.GetInstance().acceleration, 0.85f, 0.86f);
        Assert.Equal("Speed slowed", Play.Gui.Pop_1_up.title.text);
        // A slow bonus must not also count as a crystal.
        Assert.Equal(0, StaticUserData.cristals);
    }

    [Fact]
    public void SkinBonusOpensItsSkin()
    {
        Play.Start();
        // The reroll happens before pressing, on the block at height 0 (the default blockY).
        GameObject bonus = RespawnUntil("circle_1_x");
        Assert.Equal("skin_bonus_1", bonus.GetComponent<SpriteRenderer>().sprite.name);
        Play.Press();
        PickUp(bonus);
        Assert.True(Play.Gui.gui_store.listSkins[1].isOpen);
        Assert.Equal("Congratulations", Play.Gui.Pop_1_up.title.text);
        // Status 1 marks an owned skin that is not selected; after a skin is selected its status
        // is 2, as the Skins helper and the shop tests also use.
        Assert.Equal(1, SaveGameManager.s_SaveGameManager.listDumpLevels[1]);
    }

    [Fact]
    public void SkinBonusOffersTheSkinForTheDistanceAndNoneOnceOpen()
    {
        Play.Start();
        StoreGUI store = Play.Gui.gui_store;
        // The offered skin depends on the score (200 gives circle_15_x, 400 gives circle_20_x),
        // and an already opened skin is no longer offered, so the lookup returns null.
        StaticUserData.score = 200;
        Assert.Equal("circle_15_x", store.GetItemSkinAtFindPrice().id_skin);
        StaticUserData.score = 400;
        Assert.Equal("circle_20_x", store.GetItemSkinAtFindPrice().id_skin);
        store.listSkins[20].Open();
        Assert.Null(store.GetItemSkinAtFindPrice());
    }

    [Fact]
    public void HundredMetresGiveTenBonusCristals()
    {
        Play.Start();
        Play.Press();
        Play.Run("wait 60", "screen");
        // A score between 101 and 130 means only the 100-metre mark was crossed, so exactly one
        // bonus of 10 crystals is expected.
        Assert.InRange(StaticUserData.score, 101, 130);
        Assert.Equal(10, StaticUserData.cristals);
        Assert.Equal("bonus 10", Play.Gui.Pop_1_revard.reward.text);
    }

    static string Skins(params (int index, int status)[] set)
    {
        // Status 0 is the default for every skin not named in the set. Every status gets a
        // trailing comma. Example: Skins((0,2),(1,1)) gives LevelsComplete, a tab, then 2,1, and
        // 22 more 0 entries, each followed by a comma.
        int[] statuses = new int[24];
        foreach (var (index, status) in set) statuses[index] = status;
        return "LevelsComplete\t" + string.Join("", statuses.Select(s => s + ","));
    }

    static void ClimbTo(int metres)
    {
        // The score is set one metre below the mark, and the piece keeps climbing for 0.6 seconds,
        // so the mark is crossed in real frames and the game's own threshold checks run.
        StaticUserData.score = metres - 1;
        Play.Run("wait 0.6");
    }

    [Theory]
    [InlineData(false)]
    [InlineData(true)]
    public void Record250OpensSkin16OnceWhetherOrNotSkin1IsOwned(bool ownsSkin1)
    {
        // Skin 0 is selected in both cases. The true case also owns skin 1, to show that the
        // 250-metre unlock does not depend on it.
        Play.Start(Play.PrefsWith(ownsSkin1 ? Skins((0, 2), (1, 1)) : Skins((0, 2))));
        Play.Press();
        ClimbTo(250);
        Assert.True(Play.Gui.gui_store.listSkins[16].isOpen);
        Assert.Equal("New record 250m", Play.Gui.Pop_1_up.title.text);
        Assert.Contains("OpenSkins", Play.Printed());
        // Printed clears the buffer, so the last assert sees only output from the second climb.
        // Reaching 250 again after a reset to 0 must not print OpenSkins again.
        StaticUserData.score = 0;
        ClimbTo(250);
        Assert.DoesNotContain("OpenSkins", Play.Printed());
    }

    [Fact]
    public void RecordsAt450And650OpenSkins12And7()
    {
        Play.Start();
        Play.Press();
        ClimbTo(450);
        Assert.True(Play.Gui.gui_store.listSkins[12].isOpen);
        ClimbTo(650);
        Assert.True(Play.Gui.gui_store.listSkins[7].isOpen);
        // Expected saved statuses: skin 0 selected (2), skins 7 and 12 opened (1), and all the
        // others still closed (0).
        Assert.Equal(new[] { 2, 0, 0, 0, 0, 0, 0, 1, 0, 0, 0, 0, 1 }, SaveGameManager.s_SaveGameManager.listDumpLevels.Take(13));
    }

    [Fact]
    public void SelectedSkinSurvivesARestartAndThe250Record()
    {
        // Skin 16 is already owned and selected, so reaching 250 must not announce a record. The
        // same prefs file is then reused for a second start, to check that the selection survives
        // with id circle_16_d and sprite circle_16.
        string prefs = Play.PrefsWith(Skins((0, 1), (16, 2)));
        Play.Start(prefs);
        Play.Press();
        ClimbTo(250);
        Assert.DoesNotContain("New record", Play.Gui.Pop_1_up.title.text);
        Play.Start(prefs);
        Assert.Equal("circle_16_d", Generator.GetInstance().current_user_skin.id_skin);
        Assert.Equal("circle_16", Generator.GetInstance().GetUser().spr.sprite.name);
    }
}
