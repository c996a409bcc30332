using System;
using System.Collections.Generic;
using Tetris.Models;

namespace Tetris.Core;

/// <summary>
/// The 10x22 grid of locked cells. Rows 0 and 1 are hidden buffer rows above the visible rows
/// 2..21, so a piece can spawn and turn above the stack.
/// </summary>
public sealed class Board
{
    public const int Width = 10;
    public const int VisibleHeight = 20;
    public const int BufferRows = 2;
    public const int TotalHeight = VisibleHeight + BufferRows;

    private readonly TetrominoType[,] _cells = new TetrominoType[TotalHeight, Width];

    public TetrominoType this[int row, int col]
    {
        get => _cells[row, col];
        set => _cells[row, col] = value;
    }

    public void Clear()
    {
        Array.Clear(_cells);
    }

    /// <summary>
    /// True when every cell of the piece at that position and rotation is inside the grid and
    /// empty.
    /// </summary>
    public bool IsValidPosition(Tetromino piece, Position position, RotationState rotation)
    {
        foreach (Position cell in piece.GetBlockPositions(position, rotation))
        {
            if (IsBlocked(cell.Row, cell.Col))
            {
                return false;
            }
        }
        return true;
    }

    /// <summary>
    /// The spawn check: a new piece that cannot stand where it is ends the game.
    /// </summary>
    public bool CanPlace(Tetromino piece)
    {
        return IsValidPosition(piece, piece.Position, piece.Rotation);
    }

    public int CalculateGhostDropDistance(Tetromino piece)
    {
        int distance = 0;
        while (IsValidPosition(piece, piece.Position + new Position(distance + 1, 0), piece.Rotation))
        {
            distance++;
        }
        return distance;
    }

    public Position GetGhostPosition(Tetromino piece)
    {
        return piece.Position + new Position(CalculateGhostDropDistance(piece), 0);
    }

    public void LockTetromino(Tetromino piece)
    {
        foreach (Position cell in piece.GetCurrentBlockPositions())
        {
            _cells[cell.Row, cell.Col] = piece.Type;
        }
    }

    /// <summary>
    /// Full rows from top to bottom.
    /// </summary>
    public List<int> FindFullLines()
    {
        var fullLines = new List<int>();
        for (int row = 0; row < TotalHeight; row++)
        {
            bool full = true;
            for (int col = 0; col < Width && full; col++)
            {
                full = _cells[row, col] != TetrominoType.None;
            }
            if (full)
            {
                fullLines.Add(row);
            }
        }
        return fullLines;
    }

    /// <summary>
    /// Removes the rows and moves every row above them down to close the gaps, working from the
    /// bottom so no row is overwritten before it is copied; the rows left at the top are emptied.
    /// </summary>
    public void ClearLines(List<int> rows)
    {
        int target = TotalHeight - 1;
        for (int row = TotalHeight - 1; row >= 0; row--)
        {
            if (rows.Contains(row)) continue;
            for (int col = 0; col < Width; col++)
            {
                _cells[target, col] = _cells[row, col];
            }
            target--;
        }
        for (; target >= 0; target--)
        {
            for (int col = 0; col < Width; col++)
            {
                _cells[target, col] = TetrominoType.None;
            }
        }
    }

    public bool IsBoardEmpty()
    {
        foreach (TetrominoType cell in _cells)
        {
            if (cell != TetrominoType.None) return false;
        }
        return true;
    }

    /// <summary>
    /// Three-corner rule: a T whose last move was a rotation spins when at least three of the four
    /// cells diagonal to its centre are filled, walls and floor counting as filled. It is a full
    /// T-spin when both corners on the side the T points to are filled, or when the rotation
    /// needed the fifth kick; otherwise it is a mini.
    /// </summary>
    public bool CheckTSpin(Tetromino piece, out bool isMini)
    {
        isMini = false;
        if (piece.Type != TetrominoType.T || !piece.LastMoveWasRotation) return false;

        // The centre is (1, 1) of the T's box in every rotation. Corners run clockwise from top
        // left, so the two the T points to are at indices rotation and rotation + 1.
        int centerRow = piece.Position.Row + 1;
        int centerCol = piece.Position.Col + 1;
        bool[] corners =
        {
            IsBlocked(centerRow - 1, centerCol - 1),
            IsBlocked(centerRow - 1, centerCol + 1),
            IsBlocked(centerRow + 1, centerCol + 1),
            IsBlocked(centerRow + 1, centerCol - 1)
        };

        int filled = 0;
        foreach (bool corner in corners)
        {
            if (corner) filled++;
        }
        if (filled < 3) return false;

        int front = (int)piece.Rotation;
        bool frontFilled = corners[front] && corners[(front + 1) % 4];
        isMini = !frontFilled && !piece.LastRotationUsedSpecialKick;
        return true;
    }

    /// <summary>
    /// Cells outside the grid count as blocked, so walls and floor stop pieces and fill T corners.
    /// </summary>
    private bool IsBlocked(int row, int col)
    {
        return row < 0 || row >= TotalHeight || col < 0 || col >= Width || _cells[row, col] != TetrominoType.None;
    }
}
