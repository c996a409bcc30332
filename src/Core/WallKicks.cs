using System;
using Tetris.Models;

namespace Tetris.Core;

/// <summary>
/// SRS wall-kick tests, already turned into (row, col) offsets with rows growing downward. Only
/// clockwise turns are tabled; a counter-clockwise turn from B to A tries the same tests as the
/// clockwise turn from A to B, negated.
/// </summary>
public static class WallKicks
{
    private static readonly Position[] NoKick = { Position.Zero };

    /// <summary>
    /// J, L, S, T and Z, indexed by the state turned from: 0→R, R→2, 2→L, L→0.
    /// </summary>
    private static readonly Position[][] JlstzClockwise =
    {
        new Position[] { new(0, 0), new(0, -1), new(-1, -1), new(2, 0), new(2, -1) },
        new Position[] { new(0, 0), new(0, 1), new(1, 1), new(-2, 0), new(-2, 1) },
        new Position[] { new(0, 0), new(0, 1), new(-1, 1), new(2, 0), new(2, 1) },
        new Position[] { new(0, 0), new(0, -1), new(1, -1), new(-2, 0), new(-2, -1) }
    };

    private static readonly Position[][] IClockwise =
    {
        new Position[] { new(0, 0), new(0, -2), new(0, 1), new(1, -2), new(-2, 1) },
        new Position[] { new(0, 0), new(0, -1), new(0, 2), new(-2, -1), new(1, 2) },
        new Position[] { new(0, 0), new(0, 2), new(0, -1), new(-1, 2), new(2, -1) },
        new Position[] { new(0, 0), new(0, 1), new(0, -2), new(2, 1), new(-1, -2) }
    };

    /// <summary>
    /// Tests for a quarter turn from one state to the next, in the order they are tried; the first
    /// is always (0, 0). O never kicks.
    /// </summary>
    public static Position[] GetKickOffsets(TetrominoType type, RotationState from, RotationState to)
    {
        if (type == TetrominoType.O) return NoKick;

        Position[][] table = type == TetrominoType.I ? IClockwise : JlstzClockwise;
        if (from.RotateClockwise() == to) return table[(int)from];

        return Array.ConvertAll(table[(int)to], kick => new Position(-kick.Row, -kick.Col));
    }
}
