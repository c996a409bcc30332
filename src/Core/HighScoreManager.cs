using System;
using System.IO;
using System.Text.Json;

namespace Tetris.Core;

/// <summary>
/// Per-mode records, using the same JSON load and save pattern as GameSettings.
/// </summary>
public sealed class HighScoreManager
{
    private static readonly string FilePath = Path.Combine(AppContext.BaseDirectory, "highscore.json");

    // Endless Marathon Mode High Scores
    public long MarathonHighScore { get; set; } = 0;
    public int MarathonBestLines { get; set; } = 0;
    /// <summary>
    /// Starts at 1 because every game starts at level 1.
    /// </summary>
    public int MarathonBestLevel { get; set; } = 1;

    // 40 Lines Sprint Mode Lowest Time
    public float Sprint40BestTime { get; set; } = 0f;

    // 2 Minutes Ultra Mode High Score
    public long Ultra2MinHighScore { get; set; } = 0;

    public static HighScoreManager Load()
    {
        try
        {
            if (File.Exists(FilePath))
            {
                string json = File.ReadAllText(FilePath);
                var scores = JsonSerializer.Deserialize<HighScoreManager>(json);
                if (scores != null)
                {
                    return scores;
                }
            }
        }
        catch
        {
            // Fallback
        }

        var defaults = new HighScoreManager();
        defaults.Save();
        return defaults;
    }

    public void Save()
    {
        try
        {
            var options = new JsonSerializerOptions { WriteIndented = true };
            string json = JsonSerializer.Serialize(this, options);
            File.WriteAllText(FilePath, json);
        }
        catch
        {
            // Ignore write failures
        }
    }

    /// <summary>
    /// Updates Marathon scores if beaten. Returns true if a new absolute high score was recorded.
    /// </summary>
    public bool UpdateMarathon(long score, int lines, int level)
    {
        bool isNewScore = false;
        bool isImproved = false;
        if (score > MarathonHighScore)
        {
            MarathonHighScore = score;
            isNewScore = true;
        }
        if (lines > MarathonBestLines)
        {
            MarathonBestLines = lines;
            isImproved = true;
        }
        if (level > MarathonBestLevel)
        {
            MarathonBestLevel = level;
            isImproved = true;
        }

        if (isNewScore || isImproved)
        {
            Save();
        }
        return isNewScore;
    }

    /// <summary>
    /// Updates Sprint 40 record if under time limit. Returns true if new record.
    /// </summary>
    public bool UpdateSprint(float timeSeconds)
    {
        bool isNewRecord = false;
        // For example, from an unset 0 a 75.3 s finish becomes the record. A later 80 s finish
        // does not.
        if (Sprint40BestTime <= 0f || timeSeconds < Sprint40BestTime)
        {
            Sprint40BestTime = timeSeconds;
            isNewRecord = true;
            Save();
        }
        return isNewRecord;
    }

    /// <summary>
    /// Updates Ultra 2 Minute record if higher score. Returns true if new record.
    /// </summary>
    public bool UpdateUltra(long score)
    {
        bool isNewRecord = false;
        if (score > Ultra2MinHighScore)
        {
            Ultra2MinHighScore = score;
            isNewRecord = true;
            Save();
        }
        return isNewRecord;
    }
}
