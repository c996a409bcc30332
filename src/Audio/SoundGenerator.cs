/*
 * Synthesizes every game sound as 16-bit mono PCM at 44.1 kHz and wraps it in WAV bytes.
 * GenerateSound maps each effect either to one of three shared builders (an enveloped tone, a
 * linear pitch sweep, or an averaged chord) or to a dedicated note sequence.
 * GenerateBackgroundMusicLoop builds the music from two parallel note tables. Each builder fills a
 * sample array by scaling a wave in the range −1 to 1 by an envelope and a fixed gain, then passes
 * the array to CreateWavHeader.
 */
using System;
using System.IO;
using System.Text;

namespace Tetris.Audio;

/// <summary>
/// One value per in-game event; AudioManager loads a sound for each value, so a new member needs
/// its own arm in GenerateSound or it gets the default beep.
/// </summary>
public enum SoundEffectType
{
    Move,
    Rotate,
    SoftDrop,
    HardDrop,
    Lock,
    Hold,
    LineClear1,
    LineClear2,
    LineClear3,
    TetrisClear,
    TSpin,
    LevelUp,
    GameOver,
    ButtonHover,
    ButtonClick,
    ModeComplete
}

public static class SoundGenerator
{
    /// <summary>
    /// Used for sample counts, the time of each sample and the WAV header, so changing it rescales
    /// every sound consistently.
    /// </summary>
    private const int SampleRate = 44100;

    private enum WaveType
    {
        Sine,
        Square,
        Triangle
    }

    public static byte[] GenerateSound(SoundEffectType type)
    {
        // GenerateTone takes frequency in Hz, length in seconds, wave shape, peak as a fraction of
        // 26000, then attack and release in seconds. In Move, the 0.005 attack plus the 0.035
        // release fill the whole 0.04 s, so it ramps up and straight back down. The default arm is
        // reached only for a value outside the declared members.
        return type switch
        {
            SoundEffectType.Move => GenerateTone(440f, 0.04f, WaveType.Square, 0.4f, 0.005f, 0.035f),
            SoundEffectType.Rotate => GenerateFrequencySweep(520f, 780f, 0.06f, WaveType.Triangle, 0.5f),
            SoundEffectType.SoftDrop => GenerateTone(220f, 0.03f, WaveType.Sine, 0.3f, 0.005f, 0.025f),
            SoundEffectType.HardDrop => GenerateHardDropSound(),
            SoundEffectType.Lock => GenerateTone(320f, 0.05f, WaveType.Square, 0.5f, 0.005f, 0.045f),
            SoundEffectType.Hold => GenerateChord(new[] { 587.33f, 880.00f }, 0.1f, WaveType.Sine, 0.5f),
            SoundEffectType.LineClear1 => GenerateChord(new[] { 523.25f, 659.25f }, 0.18f, WaveType.Triangle, 0.6f),
            SoundEffectType.LineClear2 => GenerateChord(new[] { 523.25f, 659.25f, 783.99f }, 0.25f, WaveType.Triangle, 0.6f),
            SoundEffectType.LineClear3 => GenerateChord(new[] { 523.25f, 659.25f, 783.99f, 1046.50f }, 0.35f, WaveType.Triangle, 0.7f),
            SoundEffectType.TetrisClear => GenerateTetrisFanfare(),
            SoundEffectType.TSpin => GenerateFrequencySweep(350f, 950f, 0.25f, WaveType.Sine, 0.7f),
            SoundEffectType.LevelUp => GenerateLevelUpSound(),
            SoundEffectType.GameOver => GenerateGameOverSound(),
            SoundEffectType.ButtonHover => GenerateTone(880f, 0.02f, WaveType.Sine, 0.25f, 0.002f, 0.018f),
            SoundEffectType.ButtonClick => GenerateTone(659.25f, 0.04f, WaveType.Triangle, 0.4f, 0.003f, 0.037f),
            SoundEffectType.ModeComplete => GenerateVictoryFanfare(),
            _ => GenerateTone(440f, 0.05f, WaveType.Sine, 0.3f, 0.01f, 0.04f)
        };
    }

    public static byte[] GenerateBackgroundMusicLoop()
    {
        float[] melodyBass = {
            164.81f, 164.81f, 220.00f, 220.00f,
            164.81f, 164.81f, 110.00f, 110.00f,
            220.00f, 220.00f, 146.83f, 146.83f,
            164.81f, 164.81f, 164.81f, 164.81f,
            220.00f, 220.00f, 110.00f, 110.00f,
            146.83f, 146.83f, 220.00f, 220.00f,
            174.61f, 174.61f, 164.81f, 164.81f,
            146.83f, 146.83f, 164.81f, 164.81f
        };

        float[] melodyTreble = {
            659.25f, 493.88f, 523.25f, 587.33f,
            523.25f, 493.88f, 440.00f, 440.00f,
            523.25f, 659.25f, 587.33f, 523.25f,
            493.88f, 523.25f, 587.33f, 659.25f,
            523.25f, 440.00f, 440.00f, 0.00f,
            587.33f, 698.46f, 880.00f, 783.99f,
            698.46f, 659.25f, 523.25f, 659.25f,
            587.33f, 523.25f, 493.88f, 493.88f
        };

        // Thirty-two notes of 0.22 s give a loop of about 7 seconds; the bass table is read with
        // the treble index, so it needs at least as many entries.
        float noteDurationSec = 0.22f;
        int totalNotes = melodyTreble.Length;
        int totalSamples = (int)(SampleRate * noteDurationSec * totalNotes);
        short[] pcm = new short[totalSamples];

        for (int n = 0; n < totalNotes; n++)
        {
            float freqTreble = melodyTreble[n];
            float freqBass = melodyBass[n];
            // Offsets and lengths are truncated separately, so a note's last sample can land past
            // totalSamples; the break below drops it.
            int sampleOffset = (int)(n * noteDurationSec * SampleRate);
            int noteSamples = (int)(noteDurationSec * SampleRate);

            for (int s = 0; s < noteSamples; s++)
            {
                int absoluteIdx = sampleOffset + s;
                if (absoluteIdx >= totalSamples) break;

                // Time restarts at zero for each note, so every note begins at phase zero.
                double time = s / (double)SampleRate;
                // Each note decays exponentially from 1 to about 0.03 (e^−3.5) by its end, which
                // separates repeated notes such as the paired bass notes.
                double envelope = Math.Exp(-((double)s / noteSamples) * 3.5);

                double trebleWave = 0;
                // A treble entry of 0 is a rest: the treble stays silent and only the bass sounds.
                if (freqTreble > 20f)
                {
                    // Mixes a pulse that is high for the first 40% of each cycle with a sine.
                    trebleWave = (((time * freqTreble) % 1.0) < 0.4 ? 1.0 : -1.0) * 0.45 +
                                Math.Sin(2.0 * Math.PI * freqTreble * time) * 0.35;
                }

                // Mixes a triangle, the same |frac·4−2|−1 shape SampleWave uses, with a sine.
                double bassWave = (Math.Abs((((time * freqBass) % 1.0) * 4.0) - 2.0) - 1.0) * 0.55 +
                                 Math.Sin(2.0 * Math.PI * freqBass * time) * 0.35;

                double value = ((trebleWave * 0.38) + (bassWave * 0.42)) * envelope;
                // The peak is at most (0.8·0.38 + 0.9·0.42)·16000 ≈ 10,900, so with these tables
                // the clamp is never reached.
                pcm[absoluteIdx] = (short)Math.Clamp(value * 16000, -32000, 32000);
            }
        }

        return CreateWavHeader(pcm);
    }

    private static byte[] GenerateHardDropSound()
    {
        float durationSec = 0.14f;
        int samples = (int)(SampleRate * durationSec);
        short[] pcm = new short[samples];
        double phase = 0;

        for (int i = 0; i < samples; i++)
        {
            double progress = i / (double)samples;

            // Drop frequency slides from 150Hz down to 38Hz
            double freq = 150.0 * (1.0 - progress * 0.75);
            // Quadratic decay from 1 to 0 gives a short thud.
            double envelope = Math.Pow(1.0 - progress, 2.0);

            // Sine wave with soft clipping. The phase is accumulated, so the pitch follows freq.
            phase += 2.0 * Math.PI * freq / SampleRate;
            double val = Math.Sin(phase);
            // Tanh of 1.8 times the sine flattens the wave tops, peaking near 0.95 instead of 1,
            // which thickens the low tone.
            val = Math.Tanh(val * 1.8);

            pcm[i] = (short)(val * envelope * 24000);
        }

        return CreateWavHeader(pcm);
    }

    private static byte[] GenerateTetrisFanfare()
    {
        float[] freqs = { 523.25f, 659.25f, 783.99f, 1046.50f };
        float noteDur = 0.10f;
        int totalSamples = (int)(SampleRate * noteDur * freqs.Length);
        short[] pcm = new short[totalSamples];

        for (int n = 0; n < freqs.Length; n++)
        {
            float freq = freqs[n];
            int offset = (int)(n * noteDur * SampleRate);
            int noteSamples = (int)(noteDur * SampleRate);

            for (int s = 0; s < noteSamples; s++)
            {
                int absIdx = offset + s;
                if (absIdx >= totalSamples) break;

                double time = s / (double)SampleRate;
                double progress = s / (double)noteSamples;
                // Each note's amplitude falls linearly from 1 to 0.4.
                double amp = 1.0 - (progress * 0.6);

                // The fundamental plus a tone at twice the frequency (4π·f·t) at half weight, so
                // the peak is at most 0.9 × 22000.
                double val = (Math.Sin(2.0 * Math.PI * freq * time) * 0.6 +
                              Math.Sin(4.0 * Math.PI * freq * time) * 0.3) * amp;

                pcm[absIdx] = (short)(val * 22000);
            }
        }

        return CreateWavHeader(pcm);
    }

    private static byte[] GenerateLevelUpSound()
    {
        float[] freqs = { 440.00f, 554.37f, 659.25f, 880.00f };
        float noteDur = 0.08f;
        int totalSamples = (int)(SampleRate * noteDur * freqs.Length);
        short[] pcm = new short[totalSamples];

        for (int n = 0; n < freqs.Length; n++)
        {
            float freq = freqs[n];
            int offset = (int)(n * noteDur * SampleRate);
            int noteSamples = (int)(noteDur * SampleRate);

            for (int s = 0; s < noteSamples; s++)
            {
                int absIdx = offset + s;
                if (absIdx >= totalSamples) break;

                double time = s / (double)SampleRate;
                // Each 0.08 s triangle note fades from 1 to 0.5.
                double envelope = 1.0 - ((double)s / noteSamples) * 0.5;

                double val = (Math.Abs(((time * freq) % 1.0) * 4.0 - 2.0) - 1.0) * envelope;
                pcm[absIdx] = (short)(val * 20000);
            }
        }

        return CreateWavHeader(pcm);
    }

    private static byte[] GenerateGameOverSound()
    {
        // Four falling sine notes of 0.22 s each; every note decays as (1 − progress)^1.5 to
        // silence.
        float[] freqs = { 311.13f, 261.63f, 196.00f, 130.81f };
        float noteDur = 0.22f;
        int totalSamples = (int)(SampleRate * noteDur * freqs.Length);
        short[] pcm = new short[totalSamples];

        for (int n = 0; n < freqs.Length; n++)
        {
            float freq = freqs[n];
            int offset = (int)(n * noteDur * SampleRate);
            int noteSamples = (int)(noteDur * SampleRate);

            for (int s = 0; s < noteSamples; s++)
            {
                int absIdx = offset + s;
                if (absIdx >= totalSamples) break;

                double time = s / (double)SampleRate;
                double progress = s / (double)noteSamples;
                double envelope = Math.Pow(1.0 - progress, 1.5);

                double val = Math.Sin(2.0 * Math.PI * freq * time) * envelope;
                pcm[absIdx] = (short)(val * 18000);
            }
        }

        return CreateWavHeader(pcm);
    }

    private static byte[] GenerateVictoryFanfare()
    {
        // Five rising sine notes of 0.12 s each; every note fades from 1 to 0.6.
        float[] freqs = { 440.00f, 554.37f, 659.25f, 880.00f, 1108.73f };
        float noteDur = 0.12f;
        int totalSamples = (int)(SampleRate * noteDur * freqs.Length);
        short[] pcm = new short[totalSamples];

        for (int n = 0; n < freqs.Length; n++)
        {
            float freq = freqs[n];
            int offset = (int)(n * noteDur * SampleRate);
            int noteSamples = (int)(noteDur * SampleRate);

            for (int s = 0; s < noteSamples; s++)
            {
                int absIdx = offset + s;
                if (absIdx >= totalSamples) break;

                double time = s / (double)SampleRate;
                double envelope = 1.0 - ((double)s / noteSamples) * 0.4;
                double val = Math.Sin(2.0 * Math.PI * freq * time) * envelope;

                pcm[absIdx] = (short)(val * 20000);
            }
        }

        return CreateWavHeader(pcm);
    }

    /// <summary>
    /// Holds one wave at a fixed pitch, with a linear ramp up from 0 over attackSec and a linear
    /// ramp down to 0 over the last releaseSec.
    /// </summary>
    private static byte[] GenerateTone(float frequency, float durationSec, WaveType waveType, float amplitude, float attackSec, float releaseSec)
    {
        int samples = (int)(SampleRate * durationSec);
        short[] pcm = new short[samples];
        int attackSamples = (int)(SampleRate * attackSec);
        int releaseSamples = (int)(SampleRate * releaseSec);

        for (int i = 0; i < samples; i++)
        {
            double time = i / (double)SampleRate;
            double envelope = 1.0;

            // The attack test comes first, so where attack and release overlap the attack ramp
            // wins; a zero-length attack or release makes its branch unreachable, so neither
            // division can be by zero.
            if (i < attackSamples)
            {
                envelope = (double)i / attackSamples;
            }
            else if (i >= samples - releaseSamples)
            {
                // At i = samples − releaseSamples this is 1.0, and it falls to 1/releaseSamples at
                // the last sample.
                envelope = (double)(samples - i) / releaseSamples;
            }

            double val = SampleWave(waveType, frequency, time);
            // With amplitude 0.4 the peak is 0.4 × 26000 = 10,400.
            pcm[i] = (short)(val * envelope * amplitude * 26000);
        }

        return CreateWavHeader(pcm);
    }

    /// <summary>
    /// Glides linearly from startFreq to endFreq while fading linearly to silence; for example,
    /// Rotate rises from 520 to 780 Hz over 0.06 s.
    /// </summary>
    private static byte[] GenerateFrequencySweep(float startFreq, float endFreq, float durationSec, WaveType waveType, float amplitude)
    {
        int samples = (int)(SampleRate * durationSec);
        short[] pcm = new short[samples];
        double phase = 0;

        for (int i = 0; i < samples; i++)
        {
            double progress = (double)i / samples;
            double frequency = startFreq + (endFreq - startFreq) * progress;
            // Phase builds up from the current frequency instead of being computed as frequency ×
            // time, which keeps the wave continuous as the pitch changes.
            phase += 2.0 * Math.PI * frequency / SampleRate;

            double envelope = 1.0 - progress;
            // Square and triangle are taken from the accumulated phase here, not from SampleWave,
            // whose formulas use time at a fixed frequency.
            double val = waveType switch
            {
                WaveType.Sine => Math.Sin(phase),
                WaveType.Square => (phase % (2.0 * Math.PI)) < Math.PI ? 1.0 : -1.0,
                WaveType.Triangle => Math.Abs((phase / (2.0 * Math.PI) % 1.0) * 4.0 - 2.0) - 1.0,
                _ => Math.Sin(phase)
            };

            pcm[i] = (short)(val * envelope * amplitude * 26000);
        }

        return CreateWavHeader(pcm);
    }

    /// <summary>
    /// Sums one wave per frequency and divides by the count, so any number of notes stays within −1
    /// to 1; for example, three triangles at their peak sum to 3 and average to 1.
    /// </summary>
    private static byte[] GenerateChord(float[] frequencies, float durationSec, WaveType waveType, float amplitude)
    {
        int samples = (int)(SampleRate * durationSec);
        short[] pcm = new short[samples];

        for (int i = 0; i < samples; i++)
        {
            double time = i / (double)SampleRate;
            double progress = (double)i / samples;
            // Falls from 1 to 0 a little faster than linear, for example about 0.44 at the
            // midpoint.
            double envelope = Math.Pow(1.0 - progress, 1.2);

            double sum = 0;
            foreach (float freq in frequencies)
            {
                sum += SampleWave(waveType, freq, time);
            }
            sum /= frequencies.Length; // Normalize

            pcm[i] = (short)(sum * envelope * amplitude * 26000);
        }

        return CreateWavHeader(pcm);
    }

    /// <summary>
    /// Gives wave shapes from −1 to 1 at a fixed frequency: Square is high for the first half of
    /// each cycle, and Triangle starts at 1, reaches −1 at mid-cycle and returns to 1.
    /// </summary>
    private static double SampleWave(WaveType waveType, float freq, double t)
    {
        return waveType switch
        {
            WaveType.Sine => Math.Sin(2.0 * Math.PI * freq * t),
            WaveType.Square => ((t * freq) % 1.0) < 0.5 ? 1.0 : -1.0,
            WaveType.Triangle => Math.Abs(((t * freq) % 1.0) * 4.0 - 2.0) - 1.0,
            _ => Math.Sin(2.0 * Math.PI * freq * t)
        };
    }

    /// <summary>
    /// Prepends the standard 44-byte RIFF/WAVE header for uncompressed 16-bit mono PCM;
    /// BinaryWriter writes little-endian, as WAV requires.
    /// </summary>
    private static byte[] CreateWavHeader(short[] pcmSamples)
    {
        using var ms = new MemoryStream();
        using var bw = new BinaryWriter(ms);

        // Two bytes per 16-bit sample; for example, 1,000 samples give 2,000 data bytes and a
        // 2,044-byte result.
        int dataSize = pcmSamples.Length * 2;
        bw.Write(Encoding.ASCII.GetBytes("RIFF"));
        // The RIFF size is the total length minus the 8 bytes of "RIFF" and this field: the 36
        // header bytes that follow plus the data.
        bw.Write(36 + dataSize);
        bw.Write(Encoding.ASCII.GetBytes("WAVE"));
        bw.Write(Encoding.ASCII.GetBytes("fmt "));
        // A fmt chunk length of 16 is the plain PCM layout.
        bw.Write(16);
        bw.Write((short)1); // PCM format
        bw.Write((short)1); // Mono
        bw.Write(SampleRate);
        // Byte rate is sample rate × 1 channel × 2 bytes; the next two fields are block align (2
        // bytes per frame) and bits per sample.
        bw.Write(SampleRate * 2);
        bw.Write((short)2);
        bw.Write((short)16);
        bw.Write(Encoding.ASCII.GetBytes("data"));
        bw.Write(dataSize);

        for (int i = 0; i < pcmSamples.Length; i++)
        {
            bw.Write(pcmSamples[i]);
        }

        return ms.ToArray();
    }
}
