/*
 * The four piece orientations, numbered 0 to 3 in clockwise order.
 */
namespace Tetris.Models;

public enum RotationState
{
    Spawn = 0,
    Right = 1,
    Two = 2,
    Left = 3
}
