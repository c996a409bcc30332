using System;
using System.Collections.Generic;
using System.Numerics;
using Raylib_cs;

namespace Tetris.Rendering;

/// <summary>
/// Short-lived square sparks in window pixels. Each particle falls under gravity, fades with its
/// remaining life and is removed when its life ends or it leaves the screen.
/// </summary>
public sealed class ParticleSystem
{
    /// <summary>
    /// A struct, so Update changes a copy and writes it back into the list.
    /// </summary>
    private struct Particle
    {
        public Vector2 Position;
        public Vector2 Velocity;
        public Color Color;
        public float Size;
        public float Life;
        public float MaxLife;
    }

    private const float Gravity = 420f;
    /// <summary>
    /// Particles may drift this far past an edge before they count as off screen.
    /// </summary>
    private const float OffscreenMargin = 40f;

    private static readonly Color[] CelebrationColors =
    {
        ColorPalette.ColorI, ColorPalette.ColorJ, ColorPalette.ColorL, ColorPalette.ColorO,
        ColorPalette.ColorS, ColorPalette.ColorT, ColorPalette.ColorZ
    };

    private readonly List<Particle> _particles;
    private readonly Random _random = new();

    /// <summary>
    /// Sized for the window; the list starts with room for one particle per 2,000 px².
    /// </summary>
    public ParticleSystem(int width, int height)
    {
        _particles = new List<Particle>(width * height / 2000);
    }

    /// <summary>
    /// Six sparks per cell along the bottom edge of a hard-dropped piece, from leftX to rightX at
    /// bottomY, thrown up and out to the sides.
    /// </summary>
    public void SpawnHardDropSparks(float leftX, float rightX, float bottomY, Color color)
    {
        int count = (int)((rightX - leftX) / BoardRenderer.CellSize) * 6;
        for (int i = 0; i < count; i++)
        {
            var position = new Vector2(Range(leftX, rightX), bottomY);
            var velocity = new Vector2(Range(-140f, 140f), Range(-260f, -60f));
            Add(position, velocity, color, Range(2f, 4f), Range(0.25f, 0.5f));
        }
    }

    /// <summary>
    /// A burst along a cleared row whose vertical centre is y, from x to x + width.
    /// </summary>
    public void SpawnLineClearExplosion(float x, float y, float width, Color color)
    {
        for (int i = 0; i < 40; i++)
        {
            var position = new Vector2(Range(x, x + width), y + Range(-12f, 12f));
            float angle = Range(0f, MathF.Tau);
            float speed = Range(80f, 320f);
            var velocity = new Vector2(MathF.Cos(angle) * speed, MathF.Sin(angle) * speed);
            Add(position, velocity, i % 3 == 0 ? Color.White : color, Range(3f, 6f), Range(0.4f, 0.9f));
        }
    }

    /// <summary>
    /// Level-up fireworks: several round bursts in piece colours across the upper part of the
    /// screen.
    /// </summary>
    public void SpawnCelebration(int width, int height)
    {
        for (int burst = 0; burst < 6; burst++)
        {
            var center = new Vector2(Range(width * 0.1f, width * 0.9f), Range(height * 0.1f, height * 0.5f));
            Color color = CelebrationColors[_random.Next(CelebrationColors.Length)];
            for (int i = 0; i < 36; i++)
            {
                float angle = MathF.Tau * i / 36f;
                float speed = Range(140f, 280f);
                var velocity = new Vector2(MathF.Cos(angle) * speed, MathF.Sin(angle) * speed);
                Add(center, velocity, color, Range(3f, 5f), Range(0.9f, 1.6f));
            }
        }
    }

    public void Update(float dt, int width, int height)
    {
        // Iterating backwards lets RemoveAt run without skipping the following particle.
        for (int i = _particles.Count - 1; i >= 0; i--)
        {
            var particle = _particles[i];
            particle.Life -= dt;
            particle.Velocity.Y += Gravity * dt;
            particle.Position += particle.Velocity * dt;

            bool offscreen = particle.Position.X < -OffscreenMargin || particle.Position.X > width + OffscreenMargin
                || particle.Position.Y < -OffscreenMargin || particle.Position.Y > height + OffscreenMargin;
            if (particle.Life <= 0f || offscreen)
            {
                _particles.RemoveAt(i);
                continue;
            }
            _particles[i] = particle;
        }
    }

    public void Draw()
    {
        foreach (var particle in _particles)
        {
            byte alpha = (byte)(255 * Math.Clamp(particle.Life / particle.MaxLife, 0f, 1f));
            var color = new Color(particle.Color.R, particle.Color.G, particle.Color.B, alpha);
            var size = new Vector2(particle.Size, particle.Size);
            Raylib.DrawRectangleV(particle.Position - size / 2f, size, color);
        }
    }

    public void Clear()
    {
        _particles.Clear();
    }

    private void Add(Vector2 position, Vector2 velocity, Color color, float size, float life)
    {
        _particles.Add(new Particle
        {
            Position = position,
            Velocity = velocity,
            Color = color,
            Size = size,
            Life = life,
            MaxLife = life
        });
    }

    private float Range(float min, float max)
    {
        return min + (float)_random.NextDouble() * (max - min);
    }
}
