namespace Tetris.Models;

/// <summary>
/// A falling piece. A new piece stands at the spawn, (0, 3) in its Spawn rotation, so it can be
/// played straight away, whether it comes from the bag or from hold.
/// </summary>
public sealed class Tetromino
{
    public static readonly Position SpawnPosition = new(0, 3);

    public TetrominoType Type { get; }
    public Position Position { get; set; } = SpawnPosition;
    public RotationState Rotation { get; set; } = RotationState.Spawn;

    /// <summary>
    /// Read by the T-spin check: only a piece whose last successful move was a rotation can spin.
    /// </summary>
    public bool LastMoveWasRotation { get; set; }

    /// <summary>
    /// True when the last rotation fitted only with the fifth kick, which turns a mini T-spin full.
    /// </summary>
    public bool LastRotationUsedSpecialKick { get; set; }

    public Tetromino(TetrominoType type)
    {
        Type = type;
    }

    /// <summary>
    /// The four cells inside the piece's box: 4x4 for I, 3x3 for the others. Each turn rotates the
    /// spawn shape a quarter clockwise inside the box, (row, col) to (col, size - 1 - row), which
    /// gives the SRS shapes; O keeps its shape in every rotation.
    /// </summary>
    public Position[] GetLocalShape(RotationState rotation)
    {
        Position[] cells = Type switch
        {
            TetrominoType.I => new Position[] { new(1, 0), new(1, 1), new(1, 2), new(1, 3) },
            TetrominoType.J => new Position[] { new(0, 0), new(1, 0), new(1, 1), new(1, 2) },
            TetrominoType.L => new Position[] { new(0, 2), new(1, 0), new(1, 1), new(1, 2) },
            TetrominoType.O => new Position[] { new(0, 1), new(0, 2), new(1, 1), new(1, 2) },
            TetrominoType.S => new Position[] { new(0, 1), new(0, 2), new(1, 0), new(1, 1) },
            TetrominoType.T => new Position[] { new(0, 1), new(1, 0), new(1, 1), new(1, 2) },
            TetrominoType.Z => new Position[] { new(0, 0), new(0, 1), new(1, 1), new(1, 2) },
            _ => new Position[0]
        };
        if (Type == TetrominoType.O) return cells;

        int size = Type == TetrominoType.I ? 4 : 3;
        for (int turn = 0; turn < (int)rotation; turn++)
        {
            for (int i = 0; i < cells.Length; i++)
            {
                cells[i] = new Position(cells[i].Col, size - 1 - cells[i].Row);
            }
        }
        return cells;
    }

    /// <summary>
    /// Board cells the piece would fill with its box's top-left corner at position.
    /// </summary>
    public Position[] GetBlockPositions(Position position, RotationState rotation)
    {
        Position[] cells = GetLocalShape(rotation);
        for (int i = 0; i < cells.Length; i++)
        {
            cells[i] += position;
        }
        return cells;
    }

    public Position[] GetCurrentBlockPositions() => GetBlockPositions(Position, Rotation);
}
