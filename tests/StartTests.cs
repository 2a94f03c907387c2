/*
 * Checks that starting play lays three active blocks, at positions 0, 10 and 20 out of nine, with
 * the user piece at its start and not taken.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class StartTests
{
    [Fact]
    public void StartLaysThreeBlocksAndPausesThePieceAtTheStart()
    {
        Play.Start();
        // Unity's bool conversion in Where drops objects with no LevelBlock component.
        var blocks = Engine.Objects.Select(g => g.GetComponent<LevelBlock>()).Where(b => b).ToList();
        Assert.Equal(9, blocks.Count);
        // Sorting by position puts the lowest block first, so laid[0] is the one at 0.
        var laid = blocks.Where(b => b.gameObject.activeSelf).OrderBy(b => b.GetPosBlock()).ToList();
        Assert.Equal(new[] { 0f, 10f, 20f }, laid.Select(b => b.GetPosBlock()));
        Assert.True(laid[0].isStartBlock);
        Assert.Equal(new Vector3(0, -1, 0), Generator.GetInstance().GetUser().GetPosUser());
        Assert.False(Core.GetInstance().isTake);
    }
}
