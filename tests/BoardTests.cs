/*
 * Exercises board and piece geometry on small hand-built positions: line clearing, spawn shapes
 * and turns, the ghost drop and lock, the spawn check, wall kicks and the three-corner T-spin
 * rule. Each test sets cells through the indexer, then asserts exact cells or positions traced
 * from the shapes and kick tables.
 */
using Tetris.Core;
using Tetris.Models;
using Xunit;

namespace Tetris.Tests;

public class BoardTests
{
    [Fact]
    public void FullRowsClearAndTheRowsAboveDropByTheRowsClearedBelowThem()
    {
        var board = new Board();
        for (int col = 0; col < Board.Width; col++)
        {
            board[18, col] = TetrominoType.I;
            board[20, col] = TetrominoType.I;
        }
        board[17, 1] = TetrominoType.L;
        board[19, 2] = TetrominoType.S;
        board[21, 3] = TetrominoType.Z;

        var full = board.FindFullLines();
        Assert.Equal(new[] { 18, 20 }, full);
        board.ClearLines(full);

        // Z has no cleared row below it and stays. S has row 20 below it and drops one. L has rows
        // 18 and 20 below it and drops two, into 19, which leaves 17 empty.
        Assert.Equal(TetrominoType.Z, board[21, 3]);
        Assert.Equal(TetrominoType.S, board[20, 2]);
        Assert.Equal(TetrominoType.L, board[19, 1]);
        Assert.Equal(TetrominoType.None, board[17, 1]);
        Assert.Empty(board.FindFullLines());
    }

    [Fact]
    public void PiecesSpawnAtTheTopAndTurnThroughTheSrsShapes()
    {
        var t = new Tetromino(TetrominoType.T);
        Assert.Equal(new Position[] { new(0, 4), new(1, 3), new(1, 4), new(1, 5) }, t.GetCurrentBlockPositions());

        var i = new Tetromino(TetrominoType.I);
        // One clockwise turn moves the I's row 1 into column 2 of its 4x4 box, which is board
        // column 5 at spawn column 3.
        Assert.Equal(new Position[] { new(0, 5), new(1, 5), new(2, 5), new(3, 5) },
            i.GetBlockPositions(i.Position, RotationState.Spawn.RotateClockwise()));
        Assert.Equal(RotationState.Left, RotationState.Spawn.RotateCounterClockwise());

        var o = new Tetromino(TetrominoType.O);
        Assert.Equal(o.GetLocalShape(RotationState.Spawn), o.GetLocalShape(RotationState.Two));
    }

    [Fact]
    public void HardDropLandsOnTheStackWhereTheGhostShows()
    {
        var board = new Board();
        board[15, 4] = TetrominoType.I;
        var t = new Tetromino(TetrominoType.T);

        // The T's lowest cell in column 4 is row 1, so it can fall 13 rows before (14, 4) would
        // meet the block at 15; columns 3 and 5 would allow more.
        Assert.Equal(13, board.CalculateGhostDropDistance(t));
        t.Position = board.GetGhostPosition(t);
        board.LockTetromino(t);

        Assert.Equal(new Position(13, 3), t.Position);
        Assert.Equal(TetrominoType.T, board[14, 3]);
        Assert.Equal(TetrominoType.T, board[13, 4]);
        Assert.False(board.IsBoardEmpty());
    }

    [Fact]
    public void ABlockedSpawnCannotBePlaced()
    {
        var board = new Board();
        var piece = new Tetromino(TetrominoType.T);
        Assert.True(board.CanPlace(piece));

        board[1, 4] = TetrominoType.O;
        Assert.False(board.CanPlace(piece));
    }

    [Theory]
    [InlineData(RotationState.Right, -1, RotationState.Two, 0)]
    [InlineData(RotationState.Left, 8, RotationState.Two, 7)]
    public void ATTurnedAgainstAWallIsKickedIntoPlace(RotationState from, int col, RotationState to, int expectedCol)
    {
        var board = new Board();
        // At column -1 the Right T's empty box column hangs past the wall, and Two needs all three
        // columns, so kick (0, 1) fits first. Left to Two is counter-clockwise, so the negated
        // tests put (0, -1) first after (0, 0).
        var piece = new Tetromino(TetrominoType.T) { Position = new Position(10, col), Rotation = from };
        Assert.True(board.CanPlace(piece));

        // The same search Game.TryRotate makes: the first kick that fits wins.
        foreach (Position kick in WallKicks.GetKickOffsets(piece.Type, from, to))
        {
            if (board.IsValidPosition(piece, piece.Position + kick, to))
            {
                piece.Position += kick;
                piece.Rotation = to;
                break;
            }
        }

        Assert.Equal(to, piece.Rotation);
        Assert.Equal(new Position(10, expectedCol), piece.Position);
    }

    [Fact]
    public void TSpinsFollowTheThreeCornerRule()
    {
        var board = new Board();
        // A T pointing down into a pocket: both front corners and one back corner filled.
        board[21, 3] = TetrominoType.I;
        board[21, 5] = TetrominoType.I;
        board[19, 3] = TetrominoType.I;
        var pocket = new Tetromino(TetrominoType.T) { Position = new Position(19, 3), Rotation = RotationState.Two, LastMoveWasRotation = true };
        // The centre is (20, 4) and three corners are filled. For Two the front pair is indices 2
        // and 3, bottom-right and bottom-left, and both are filled, so the spin is full.
        Assert.True(board.CheckTSpin(pocket, out bool isMini));
        Assert.False(isMini);

        pocket.LastMoveWasRotation = false;
        Assert.False(board.CheckTSpin(pocket, out _));

        // A T pointing right against the left wall: the wall fills both back corners.
        var wall = new Board();
        wall[12, 1] = TetrominoType.I;
        var atWall = new Tetromino(TetrominoType.T) { Position = new Position(10, -1), Rotation = RotationState.Right, LastMoveWasRotation = true };
        // The centre is (11, 0). The wall and (12, 1) fill three corners, but the front pair for
        // Right includes the empty top-right corner, so the spin is a mini.
        Assert.True(wall.CheckTSpin(atWall, out isMini));
        Assert.True(isMini);

        atWall.LastRotationUsedSpecialKick = true;
        Assert.True(wall.CheckTSpin(atWall, out isMini));
        Assert.False(isMini);

        wall[12, 1] = TetrominoType.None;
        // With (12, 1) empty, only the two wall corners count, which is fewer than three.
        Assert.False(wall.CheckTSpin(atWall, out _));
    }
}
