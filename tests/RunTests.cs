/*
 * Checks the climbing run: holding the piece moves the camera and the score, releasing pauses, and
 * the track lays level blocks ten units apart. It also checks that blocks are turned only when
 * they allow it, and that a crash leads either to a continue offer or to game over. Each test
 * starts the game through Play and then sends typed commands such as down, move, wait, up and
 * click. Laid returns the active blocks sorted by height. CrashAfter presses, climbs for a set
 * time, then moves the finger into the right wall, so a run ends at a chosen moment.
 */
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>Jobs 2, 3, 6, 7 and 8: the climb, the endless track, the crash, the continue and the restart.</summary>
public class RunTests
{
    /// <summary>
    /// Command y values are relative to this camera height, because Play.Finger subtracts it before
    /// sending a move.
    /// </summary>
    static float CameraY => Camera.main.transform.position.y;

    /// <summary>
    /// The bool test on b drops objects that have no LevelBlock, and activeSelf skips blocks that
    /// are currently inactive.
    /// </summary>
    static LevelBlock[] Laid() =>
        Engine.Objects.Select(g => g.GetComponent<LevelBlock>()).Where(b => b && b.gameObject.activeSelf).OrderBy(b => b.GetPosBlock()).ToArray();

    /// <summary>
    /// Presses the piece (at -1 in the view, or 0 after a continue), climbs for the given time, then
    /// moves the finger into the right wall at the piece's height.
    /// </summary>
    static void CrashAfter(float seconds, int pieceY = -1)
    {
        // pieceY is the piece's height in the view: -1 at the start, and 0 after a continue. x 2
        // puts the finger in the right wall, and the last wait lets the crash register.
        Play.Run("down 0 " + pieceY, "wait " + seconds, "move 2 " + pieceY, "wait 0.1");
    }

    [Fact]
    public void PressingClimbsAndReleasingPauses()
    {
        Play.Start();
        Play.Press();
        Play.Run("wait 2");
        Assert.True(Core.GetInstance().isTake);
        // After two seconds the camera is near 4, which is about two units a second at zero
        // acceleration. The piece stays exactly one unit below the camera.
        Assert.InRange(CameraY, 3.9f, 4.1f);
        Assert.InRange(StaticUserData.score, 3, 4);
        Assert.Equal(CameraY - 1, Generator.GetInstance().GetUser().GetPosUser().y, 3);
        Assert.Equal("hide", Play.Gui.gui_play.right_panel_anim.state);
        Play.Run("up", "wait 1");
        Assert.False(Core.GetInstance().isTake);
        Assert.Equal("show", Play.Gui.gui_play.right_panel_anim.state);
        // After release the camera drifts only slightly further, ending between 4 and 4.2.
        Assert.InRange(CameraY, 4f, 4.2f);
    }

    [Fact]
    public void SpeedGrowsOnlyPastHeightTen()
    {
        Play.Start();
        Play.Press();
        Play.Run("wait 4.5");
        // At about two units a second, 4.5 seconds keeps the camera under height ten, so
        // acceleration is still exactly 0.
        Assert.Equal(0, Core.GetInstance().acceleration);
        Play.Run("wait 10");
        Assert.InRange(Core.GetInstance().acceleration, 0.08f, 0.1f);
    }

    [Fact]
    public void PieceFollowsTheFingerUnlessJerkedMoreThanOneUnitUp()
    {
        Play.Start();
        Play.Press();
        Play.Run("move 0.3 -0.2");
        Assert.Equal(0.3f, Generator.GetInstance().GetUser().GetPosUser().x, 3);
        // Going from -0.2 to 0.9 is a jump of 1.1 units up, more than one, so it counts as a crash
        // instead of a move.
        Play.Run("move 0.3 0.9");
        Assert.Equal(GUIManager.GameMode.GAMEOVER, Play.Gui.game_mode);
        Assert.True(Play.Gui.gui_gameover.gameObject.activeSelf);
    }

    [Fact]
    public void ClimbingLaysANewBlockOnTopAndReturnsTheLowest()
    {
        Play.Start();
        Play.Press();
        Play.Run("wait 20");
        LevelBlock[] laid = Laid();
        // Twenty seconds climb about 40 units, yet only three blocks are active, spaced ten apart
        // around the camera. The lower ones are deactivated as new ones are laid, while nine
        // LevelBlock objects exist in all.
        Assert.Equal(3, laid.Length);
        Assert.Equal(laid[0].GetPosBlock() + 10, laid[1].GetPosBlock());
        Assert.Equal(laid[1].GetPosBlock() + 10, laid[2].GetPosBlock());
        Assert.InRange(CameraY, laid[0].GetPosBlock(), laid[2].GetPosBlock());
        Assert.DoesNotContain(laid, b => b.isStartBlock);
        Assert.Equal(9, Engine.Objects.Count(g => g.GetComponent<LevelBlock>()));
    }

    [Fact]
    public void OnlyBlocksThatAllowItAreMirroredOrReflected()
    {
        Play.Start();
        Play.Press();
        int turned = 0;
        for (int i = 0; i < 30; i++)
        {
            Play.Run("wait 1");
            foreach (LevelBlock b in Laid())
            {
                Quaternion r = b.transform.localRotation;
                // A 180-degree turn about z gives z squared near 1 and counts as mirrored, a turn
                // about y counts as reflected, and a turn about x counts as both. The 0.5
                // threshold separates a full turn from none.
                bool mirrored = r.z * r.z > 0.5f || r.x * r.x > 0.5f, reflected = r.y * r.y > 0.5f || r.x * r.x > 0.5f;
                Assert.True(b.isMirror || !mirrored);
                Assert.True(b.isReflect || !reflected);
                if (mirrored || reflected)
                {
                    turned++;
                    float ledgeX = b.transform.FindChild("Ledge").position.x;
                    // In an unturned block the Ledge child sits at positive x. A single mirror or
                    // reflection moves it to negative x, and both together bring it back to
                    // positive x.
                    Assert.True(mirrored != reflected ? ledgeX < 0 : ledgeX > 0);
                }
            }
        }
        // Thirty seconds of blocks must include at least one turned block, or the checks above
        // would never have been exercised.
        Assert.True(turned > 0);
    }

    [Fact]
    public void CrashInTheStartBlockShowsGameOverWithBestAndTotal()
    {
        Play.Start();
        // A crash after 1.5 seconds is still inside the start block, where no continue is offered.
        CrashAfter(1.5f);
        Assert.False(Play.Gui.gui_continue.gameObject.activeSelf);
        Assert.True(Play.Gui.gui_gameover.gameObject.activeSelf);
        Assert.False(Generator.GetInstance().GetUser().tr == null);
        // After a single game both best and total equal the score just reached, and that score
        // must already be saved.
        Assert.Equal(StaticUserData.score + " m", Play.Gui.gui_gameover.best_score_txt.text);
        Assert.Equal(StaticUserData.score + " m", Play.Gui.gui_gameover.total_score_txt.text);
        Assert.Contains("score\t" + StaticUserData.score, System.IO.File.ReadAllLines(Play.Prefs));
        Assert.Contains("sound: explosion", Play.Printed());
    }

    [Fact]
    public void CrashPastTheStartBlockOffersOneContinueAGame()
    {
        Play.Start();
        // Ten crystals are enough for one continue. The next test shows it costs ten, since 12
        // leaves 2.
        StaticUserData.cristals = 10;
        CrashAfter(4);
        Assert.Equal(GUIManager.GameMode.CONTINUE, Play.Gui.game_mode);
        Assert.False(Play.Gui.gui_gameover.gameObject.activeSelf);
        Play.Run("click ActionBtn", "wait 1");
        // After a continue the piece sits at 0 in the view, so the second crash presses there. A
        // second crash in the same game skips the continue and goes straight to game over.
        CrashAfter(4, 0);
        Assert.Equal(GUIManager.GameMode.GAMEOVER, Play.Gui.game_mode);
    }

    [Fact]
    public void ContinueRespawnsAtTheBottomOfTheCrashedBlockWithThePreviousBelow()
    {
        Play.Start();
        StaticUserData.cristals = 12;
        CrashAfter(4);
        // A crash after four seconds happens in the block laid at height 10. Its id is recorded to
        // find it again after the continue.
        int crashed = Laid().First(b => b.GetPosBlock() == 10).id_block;
        Play.Run("click ActionBtn", "wait 1");
        Assert.Equal(2, StaticUserData.cristals);
        Assert.False(Play.Gui.gui_continue.gameObject.activeSelf);
        // The continue rebuilds the track with the start block at -10, the crashed block moved
        // down to 0 and two blocks above it. The piece and the camera are placed at -5, the bottom
        // of the crashed block.
        Assert.Equal(new[] { -10f, 0, 10, 20 }, Laid().Select(b => b.GetPosBlock()));
        Assert.True(Laid()[0].isStartBlock);
        Assert.Equal(crashed, Laid()[1].id_block);
        Assert.Equal(-5, Generator.GetInstance().GetUser().GetPosUser().y);
        Assert.Equal(-5, CameraY);
        Play.Run("down 0 0", "wait 1");
        Assert.True(Core.GetInstance().isTake);
    }

    [Fact]
    public void ContinueFromHighInTheBlockRespawnsAtItsTop()
    {
        Play.Start();
        StaticUserData.cristals = 10;
        Play.Press();
        Play.Run("wait 4");
        // Dragging up to 13.5 and into the wall crashes high in the block. The continue then
        // places the piece at 4.3, near the top of the rebuilt block, instead of at -5.
        Play.DragTo(2, 13.5f);
        Play.Run("wait 0.1", "click ActionBtn", "wait 1");
        Assert.Equal(4.3f, Generator.GetInstance().GetUser().GetPosUser().y, 3);
    }

    [Fact]
    public void TooFewCristalsOpenTheShopAndTheCountdownEndsInGameOver()
    {
        Play.Start();
        CrashAfter(4);
        // With no crystals, the continue button opens the crystal tab of the shop.
        Play.Run("click ActionBtn");
        Assert.True(Play.Gui.gui_store.tab_cristals.activeInHierarchy);
        // After the shop has been visited, ten seconds pass and the mode is still CONTINUE. Only
        // closing the panels ends the game.
        Play.Run("click CloseShop", "wait 10");
        Assert.Equal(GUIManager.GameMode.CONTINUE, Play.Gui.game_mode);
        Play.Run("click CloseMenuPanels");
        Assert.Equal(GUIManager.GameMode.GAMEOVER, Play.Gui.game_mode);
        Assert.False(Play.Gui.gui_continue.gameObject.activeSelf);
    }

    [Fact]
    public void CountdownRunsOutIntoGameOverAndAHiddenOneStops()
    {
        Play.Start();
        CrashAfter(4);
        // The first game is ended by closing the panels and restarting, so only the second game's
        // countdown is timed.
        Play.Run("click CloseMenuPanels", "click RestartGame", "wait 0.5");
        CrashAfter(4);
        Play.Run("wait 5");
        Assert.Equal(GUIManager.GameMode.CONTINUE, Play.Gui.game_mode);
        // This clears the buffer, so the count below covers only the last three seconds. Exactly
        // one gameover sound shows that the first game's hidden countdown did not also fire.
        Play.Printed();
        Play.Run("wait 3");
        Assert.Equal(GUIManager.GameMode.GAMEOVER, Play.Gui.game_mode);
        Assert.Single(Play.Printed().Split('\n'), l => l == "sound: gameover");
    }

    [Fact]
    public void RestartStartsAgainFromTheStartBlock()
    {
        Play.Start();
        CrashAfter(4);
        Play.Run("click CloseMenuPanels", "click RestartGame", "wait 1");
        Assert.Equal(0, StaticUserData.score);
        Assert.Equal(0, CameraY);
        // Restart lays blocks at 0, 10 and 20 with the start block lowest. The later CONTINUE
        // shows the one-continue limit starts again with each new game.
        Assert.Equal(new[] { 0f, 10, 20 }, Laid().Select(b => b.GetPosBlock()));
        Assert.True(Laid()[0].isStartBlock);
        Assert.Equal(new Vector3(0, -1, 0), Generator.GetInstance().GetUser().GetPosUser());
        Assert.False(Play.Gui.gui_gameover.gameObject.activeSelf);
        CrashAfter(4);
        Assert.Equal(GUIManager.GameMode.CONTINUE, Play.Gui.game_mode);
    }
}
