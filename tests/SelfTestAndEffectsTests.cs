/*
 * Checks that the built-in self test passes, that every generated sound has consistent WAV sizes,
 * and that shake rises and dies away.
 */
using System;
using System.Numerics;
using Tetris.Audio;
using Tetris.Core;
using Tetris.Rendering;
using Xunit;

namespace Tetris.Tests;

public class SelfTestAndEffectsTests
{
    [Fact]
    public void TheBuiltInSelfTestPasses()
    {
        Assert.Equal(0, TestRunner.RunAllTests());
    }

    [Fact]
    public void EverySoundIsAWellFormedWave()
    {
        foreach (SoundEffectType type in Enum.GetValues<SoundEffectType>())
        {
            byte[] wav = SoundGenerator.GenerateSound(type);
            // In a 44-byte-header WAV, bytes 4..7 hold the length minus 8 and bytes 40..43 hold
            // the data size.
            Assert.Equal(wav.Length - 8, BitConverter.ToInt32(wav, 4));
            Assert.Equal(wav.Length - 44, BitConverter.ToInt32(wav, 40));
        }
    }

    [Fact]
    public void ShakeGrowsWithTraumaAndDiesAway()
    {
        var shake = new ScreenShake();
        Assert.Equal(Vector2.Zero, shake.GetOffset());

        // Trauma is clamped to 1, so the offset reaches up to 14 px; one second decays it by 1.5,
        // back to 0.
        shake.AddTrauma(5f);
        Assert.NotEqual(Vector2.Zero, shake.GetOffset());

        shake.Update(1f);
        Assert.Equal(Vector2.Zero, shake.GetOffset());
    }
}
