/*
 * Round-trips the high-score and settings files through their load and save paths, covering a
 * start with no file and recovery from malformed JSON.
 */
using System;
using System.IO;
using Tetris.Core;
using Xunit;

namespace Tetris.Tests;

/// <summary>
/// Both files live beside the test assembly, where the program keeps them beside itself.
/// </summary>
public class PersistenceTests
{
    [Fact]
    public void ASprintRecordSurvivesARestartAndOnlyAFasterFinishReplacesIt()
    {
        // Without a file there are no records, so 75.3 must count as a record and the slower 80
        // must not.
        File.Delete(Path.Combine(AppContext.BaseDirectory, "highscore.json"));
        var scores = HighScoreManager.Load();

        Assert.True(scores.UpdateSprint(75.3f));
        Assert.False(scores.UpdateSprint(80f));
        Assert.True(scores.UpdateUltra(5000));

        // A second Load must read both values back, so the updates must have written the file.
        var reloaded = HighScoreManager.Load();
        Assert.Equal(75.3f, reloaded.Sprint40BestTime);
        Assert.Equal(5000, reloaded.Ultra2MinHighScore);
    }

    [Fact]
    public void SettingsAreSavedAndAMalformedFileFallsBackToDefaults()
    {
        string path = Path.Combine(AppContext.BaseDirectory, "settings.json");
        var settings = new GameSettings { IsMuted = true, MusicVolume = 0.2f };
        settings.Save();
        var loaded = GameSettings.Load();
        Assert.True(loaded.IsMuted);
        Assert.Equal(0.2f, loaded.MusicVolume);

        File.WriteAllText(path, "{ not json");
        // The malformed file must load as defaults and leave default settings written in indented
        // JSON.
        Assert.False(GameSettings.Load().IsMuted);
        Assert.Contains("\"IsMuted\": false", File.ReadAllText(path));
    }
}
