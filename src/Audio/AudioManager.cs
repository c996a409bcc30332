/*
 * Owns the raylib audio device and every sound the game plays, all built in memory by
 * SoundGenerator rather than read from files. The constructor opens the device, turns each
 * effect's WAV bytes into a Sound, and builds one background-music Sound. The game then calls
 * Update each frame to keep the music going, PlaySound for effects, ApplyVolumes after settings
 * change, and Dispose to release everything. When the device is not ready, the playback and volume
 * calls do nothing, so the game runs silently.
 */
using System;
using System.Collections.Generic;
using Raylib_cs;
using Tetris.Core;

namespace Tetris.Audio;

public sealed class AudioManager : IDisposable
{
    /// <summary>
    /// Shared settings object that is read on every call, so volume and mute changes take effect
    /// without rebuilding this manager.
    /// </summary>
    private readonly GameSettings _settings;
    /// <summary>
    /// Holds only effects whose wave and sound both loaded as valid; for a missing key, PlaySound
    /// does nothing.
    /// </summary>
    private readonly Dictionary<SoundEffectType, Sound> _sounds = new();
    /// <summary>
    /// Null when the music loop failed to build; every music call checks HasValue first.
    /// </summary>
    private Sound? _bgMusic;

    /// <summary>
    /// False when the device threw or was not ready; then nothing is loaded and every raylib call
    /// below is skipped.
    /// </summary>
    private bool _isAudioAvailable;
    private bool _isDisposed;

    public AudioManager(GameSettings settings)
    {
        _settings = settings;
        InitializeAudio();
    }

    private void InitializeAudio()
    {
        // A device that throws or is not ready leaves audio off instead of stopping the game.
        try
        {
            Raylib.InitAudioDevice();
            _isAudioAvailable = Raylib.IsAudioDeviceReady();
        }
        catch
        {
            _isAudioAvailable = false;
        }

        if (!_isAudioAvailable) return;

        // Generate and pre-load all sound effects into memory buffers
        foreach (SoundEffectType type in Enum.GetValues<SoundEffectType>())
        {
            // Each effect has its own try, so one failed sound does not stop the rest from
            // loading.
            try
            {
                byte[] data = SoundGenerator.GenerateSound(type);
                // The ".wav" hint tells raylib to parse the bytes as WAV, which is the format
                // CreateWavHeader produces.
                Wave wave = Raylib.LoadWaveFromMemory(".wav", data);
                if (Raylib.IsWaveValid(wave))
                {
                    Sound sound = Raylib.LoadSoundFromWave(wave);
                    Raylib.UnloadWave(wave);
                    if (Raylib.IsSoundValid(sound))
                    {
                        _sounds[type] = sound;
                    }
                }
            }
            catch
            {
                // Silent failover on load failures
            }
        }

        // Generate and load background music loop
        try
        {
            byte[] bgMusicData = SoundGenerator.GenerateBackgroundMusicLoop();
            Wave bgMusicWave = Raylib.LoadWaveFromMemory(".wav", bgMusicData);
            if (Raylib.IsWaveValid(bgMusicWave))
            {
                Sound bgSound = Raylib.LoadSoundFromWave(bgMusicWave);
                Raylib.UnloadWave(bgMusicWave);
                if (Raylib.IsSoundValid(bgSound))
                {
                    _bgMusic = bgSound;
                }
            }
        }
        catch
        {
            // Silent failover
        }

        // Sets the saved volume and mute state on the freshly loaded sounds.
        ApplyVolumes();
    }

    public void Update()
    {
        if (!_isAudioAvailable || _settings.IsMuted || !_bgMusic.HasValue) return;

        // Start background music loop if not already playing
        if (!Raylib.IsSoundPlaying(_bgMusic.Value) && _settings.MusicVolume > 0.01f)
        {
            // A Sound plays once, so starting it again whenever it has stopped makes it loop; the
            // MusicVolume check leaves music off while that setting is 0.01 or below.
            Raylib.PlaySound(_bgMusic.Value);
        }
    }

    public void PlaySound(SoundEffectType type)
    {
        if (!_isAudioAvailable || _settings.IsMuted || _settings.SfxVolume <= 0.01f) return;

        if (_sounds.TryGetValue(type, out var sound))
        {
            // Volume is set on every play from the current settings, so slider changes reach
            // effects even without ApplyVolumes; for example, master 0.8 × sfx 0.5 plays at 0.4.
            float volume = _settings.MasterVolume * _settings.SfxVolume;
            Raylib.SetSoundVolume(sound, volume);
            Raylib.PlaySound(sound);
        }
    }

    public void ApplyVolumes()
    {
        if (!_isAudioAvailable) return;

        // Muting forces both products to zero but keeps the stored volumes for when the game is
        // unmuted.
        float sfxVolume = _settings.IsMuted ? 0f : _settings.MasterVolume * _settings.SfxVolume;
        float musicVolume = _settings.IsMuted ? 0f : _settings.MasterVolume * _settings.MusicVolume;

        foreach (Sound sound in _sounds.Values)
        {
            Raylib.SetSoundVolume(sound, sfxVolume);
        }

        if (_bgMusic.HasValue)
        {
            Raylib.SetSoundVolume(_bgMusic.Value, musicVolume);
            // Music whose effective volume is 0.01 or less is stopped outright; for example,
            // master 0.5 × music 0.02 gives 0.01 and stops it.
            if (musicVolume <= 0.01f && Raylib.IsSoundPlaying(_bgMusic.Value))
            {
                Raylib.StopSound(_bgMusic.Value);
            }
        }
    }

    public void ToggleMute()
    {
        _settings.IsMuted = !_settings.IsMuted;
        ApplyVolumes();
        _settings.Save();
    }

    public void StopMusic()
    {
        if (_isAudioAvailable && _bgMusic.HasValue && Raylib.IsSoundPlaying(_bgMusic.Value))
        {
            Raylib.StopSound(_bgMusic.Value);
        }
    }

    public void Dispose()
    {
        // The flag turns any second call into a no-op, so sounds are unloaded and the device
        // closed only once.
        if (_isDisposed) return;
        _isDisposed = true;

        if (_isAudioAvailable)
        {
            StopMusic();
            foreach (Sound sound in _sounds.Values)
            {
                Raylib.UnloadSound(sound);
            }
            _sounds.Clear();

            if (_bgMusic.HasValue)
            {
                Raylib.UnloadSound(_bgMusic.Value);
                _bgMusic = null;
            }

            // Runs after every sound is stopped and unloaded.
            Raylib.CloseAudioDevice();
        }
    }
}
