/*
 * The seven piece kinds; None is zero, the enum's default value.
 */
namespace Tetris.Models;

public enum TetrominoType
{
    None = 0,
    I = 1,
    J = 2,
    L = 3,
    O = 4,
    S = 5,
    T = 6,
    Z = 7
}
