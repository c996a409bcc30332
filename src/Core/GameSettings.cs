/*
 * Holds the user's audio, visual and handling options as public properties with defaults,
 * persisted as indented JSON in `settings.json` next to the executable. `Load` returns the file's
 * values when the file exists and deserializes to a non-null object. Otherwise it builds a default
 * instance and writes it to disk. Read and write errors are swallowed, so a broken file just
 * yields defaults.
 */
using System;
using System.IO;
using System.Text.Json;

namespace Tetris.Core;

public sealed class GameSettings
{
    private static readonly string SettingsFilePath = Path.Combine(AppContext.BaseDirectory, "settings.json");

    // Audio
    public bool IsMuted { get; set; } = false;
    public float MasterVolume { get; set; } = 0.8f;
    public float MusicVolume { get; set; } = 0.6f;
    public float SfxVolume { get; set; } = 0.8f;

    // Visuals & Handling
    public bool GhostPieceEnabled { get; set; } = true;
    public bool ScreenShakeEnabled { get; set; } = true;
    public bool ParticlesEnabled { get; set; } = true;
    
    // DAS & ARR in milliseconds
    public float DasMs { get; set; } = 133f; // ~8 frames at 60fps
    public float ArrMs { get; set; } = 33f;  // ~2 frames at 60fps

    public static GameSettings Load()
    {
        try
        {
            if (File.Exists(SettingsFilePath))
            {
                string json = File.ReadAllText(SettingsFilePath);
                var settings = JsonSerializer.Deserialize<GameSettings>(json);
                if (settings != null)
                {
                    return settings;
                }
            }
        }
        catch
        {
            // Fallback to default settings if loading or parsing fails
        }

        var defaults = new GameSettings();
        // Writing the defaults means the next launch finds a file to read; if the write fails, the
        // defaults are still returned.
        defaults.Save();
        return defaults;
    }

    public void Save()
    {
        try
        {
            var options = new JsonSerializerOptions { WriteIndented = true };
            string json = JsonSerializer.Serialize(this, options);
            File.WriteAllText(SettingsFilePath, json);
        }
        catch
        {
            // Ignore write failures
        }
    }
}
