namespace Tetris.Models;

/// <summary>
/// A board cell or offset as (Row, Col): rows grow downward, columns run 0..9. A record struct, so
/// positions compare by value and a copy's Row can be changed before it is written back.
/// </summary>
public record struct Position(int Row, int Col)
{
    public static readonly Position Zero = new(0, 0);

    public static Position operator +(Position a, Position b) => new(a.Row + b.Row, a.Col + b.Col);
}
