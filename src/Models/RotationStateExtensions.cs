namespace Tetris.Models;

/// <summary>
/// Steps through the four states in their numeric order, which is clockwise, wrapping at both ends.
/// </summary>
public static class RotationStateExtensions
{
    public static RotationState RotateClockwise(this RotationState state) => (RotationState)(((int)state + 1) % 4);

    public static RotationState RotateCounterClockwise(this RotationState state) => (RotationState)(((int)state + 3) % 4);
}
