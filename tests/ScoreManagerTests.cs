/*
 * Checks scoring through RegisterClear. As the expected texts show, its flags after the line count
 * mark a T-spin, a mini and a perfect clear. Covered are back-to-back chains, combos, the
 * perfect-clear bonus, levels and gravity.
 */
using Tetris.Core;
using Xunit;

namespace Tetris.Tests;

public class ScoreManagerTests
{
    [Fact]
    public void DifficultClearsChainBackToBackUntilAPlainClearBreaksIt()
    {
        var score = new ScoreManager();
        score.RegisterClear(2, true, false, false);
        Assert.Equal(1200, score.Score);
        Assert.Equal("T-SPIN DOUBLE", score.LastActionText);

        // 800 × 1.5 plus a combo bonus of 50.
        score.RegisterClear(1, true, false, false);
        Assert.Equal(1250, score.LastActionScore);
        Assert.Equal("B2B T-SPIN SINGLE", score.LastActionText);

        // A plain single is not a difficult clear, so it breaks the back-to-back chain.
        score.RegisterClear(1, false, false, false);
        Assert.False(score.BackToBack);
    }

    [Fact]
    public void ComboEndsOnALockWithoutLinesButSurvivesALinelessTSpin()
    {
        var score = new ScoreManager();
        score.RegisterClear(1, false, false, false);
        score.RegisterClear(1, false, false, false);
        // A reset combo reads -1, as the last assert shows, so two clears in a row reach 1.
        Assert.Equal(1, score.Combo);

        score.RegisterClear(0, true, true, false);
        Assert.Equal(1, score.Combo);
        Assert.Equal("T-SPIN MINI", score.LastActionText);

        score.RegisterClear(0, false, false, false);
        Assert.Equal(-1, score.Combo);
    }

    [Fact]
    public void PerfectClearAddsItsBonus()
    {
        var score = new ScoreManager();
        score.RegisterClear(1, false, false, true);
        Assert.Equal(900, score.Score);
        Assert.Equal("PERFECT CLEAR! SINGLE", score.LastActionText);
    }

    [Fact]
    public void EveryTenLinesRaiseTheLevelAndGravityStopsAt25Ms()
    {
        var score = new ScoreManager();
        Assert.Equal(1f, score.GetGravityInterval(), 3);

        score.RegisterClear(4, false, false, false);
        score.RegisterClear(4, false, false, false);
        // Eight lines still leave level 1, and the tenth line raises it to 2.
        Assert.Equal(1, score.Level);
        score.RegisterClear(2, false, false, false);
        Assert.Equal(2, score.Level);

        score.Reset(20);
        // After Reset(20) the interval must be exactly 0.025 s, the 25 ms floor.
        Assert.Equal(0.025f, score.GetGravityInterval());
    }
}
