/*
 * Checks that the preview matches the deal across a bag boundary, and that Reset discards a partly
 * used bag.
 */
using System.Collections.Generic;
using System.Linq;
using Tetris.Core;
using Tetris.Models;
using Xunit;

namespace Tetris.Tests;

public class BagRandomizerTests
{
    [Fact]
    public void NextShowsWhatIsDealtAcrossABagBoundary()
    {
        var bag = new BagRandomizer(7);
        for (int i = 0; i < 5; i++)
        {
            bag.PopNext();
        }

        // Five pops leave two pieces of the first bag queued, so peeking four deals a second bag
        // and shows two pieces from each.
        var shown = bag.PeekUpcoming(4).ToList();
        var dealt = new List<TetrominoType>();
        for (int i = 0; i < 4; i++)
        {
            dealt.Add(bag.PopNext());
        }

        Assert.Equal(shown, dealt);
    }

    [Fact]
    public void ResetStartsAFreshBag()
    {
        var bag = new BagRandomizer(3);
        bag.PopNext();
        bag.PopNext();
        bag.Reset();

        // After the reset, seven pops are exactly one new bag, so every type appears once.
        var dealt = Enumerable.Range(0, 7).Select(_ => bag.PopNext()).ToHashSet();
        Assert.Equal(7, dealt.Count);
        Assert.DoesNotContain(TetrominoType.None, dealt);
    }
}
