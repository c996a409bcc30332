using System;
using System.Numerics;

namespace Tetris.Rendering;

/// <summary>
/// Trauma-based shake: events add trauma (kept within 0..1), which decays over time. The offset
/// grows with the square of trauma, so small knocks barely move the board and big clears jolt it.
/// </summary>
public sealed class ScreenShake
{
    private const float MaxOffsetPixels = 14f;
    private const float DecayPerSecond = 1.5f;

    private readonly Random _random = new();
    private float _trauma;

    public void AddTrauma(float amount)
    {
        _trauma = Math.Clamp(_trauma + amount, 0f, 1f);
    }

    public void Update(float dt)
    {
        _trauma = Math.Max(0f, _trauma - DecayPerSecond * dt);
    }

    /// <summary>
    /// A fresh random offset each call, zero at rest.
    /// </summary>
    public Vector2 GetOffset()
    {
        float magnitude = MaxOffsetPixels * _trauma * _trauma;
        return new Vector2(
            (float)(_random.NextDouble() * 2 - 1) * magnitude,
            (float)(_random.NextDouble() * 2 - 1) * magnitude);
    }
}
