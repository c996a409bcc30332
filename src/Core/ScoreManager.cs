/*
 * Keeps the running score, cleared lines, level, combo chain and back-to-back flag for one game.
 * Reset starts a game, and the drop methods add per-cell points. RegisterClear handles each lock,
 * including locks with no lines, since such a lock ends the combo. The level set here feeds both
 * point values and GetGravityInterval, which gives the seconds between automatic drops.
 */
using System;

namespace Tetris.Core;

public sealed class ScoreManager
{
    public long Score { get; private set; } = 0;
    public int Lines { get; private set; } = 0;
    public int Level { get; private set; } = 1;
    /// <summary>
    /// −1 means no chain: the first clear makes it 0 with no bonus, and each further consecutive
    /// clear adds 50 × Combo × Level.
    /// </summary>
    public int Combo { get; private set; } = -1;
    public bool BackToBack { get; private set; } = false;
    public string LastActionText { get; private set; } = string.Empty;
    public int LastActionScore { get; private set; } = 0;

    public void Reset(int startingLevel = 1)
    {
        Score = 0;
        Lines = 0;
        // A starting level below 1, such as 0, becomes 1.
        Level = Math.Max(1, startingLevel);
        Combo = -1;
        BackToBack = false;
        LastActionText = string.Empty;
        LastActionScore = 0;
    }

    public void AddSoftDropPoints(int cells)
    {
        Score += cells;
    }

    public void AddHardDropPoints(int cells)
    {
        // Hard drops earn 2 points per cell, soft drops 1.
        Score += cells * 2;
    }

    public void RegisterClear(int linesCleared, bool isTSpin, bool isTSpinMini, bool isPerfectClear)
    {
        int basePoints = 0;
        string actionName = string.Empty;
        bool isDifficultClear = false;

        // Base points scale with Level, so a TRIPLE at level 3 is 500 × 3 = 1500; a count with no
        // case, such as a T-spin of 4 lines or a plain clear of 5, leaves 0 points and an empty
        // name.
        if (isTSpin)
        {
            if (isTSpinMini)
            {
                switch (linesCleared)
                {
                    case 0: basePoints = 100 * Level; actionName = "T-SPIN MINI"; break;
                    case 1: basePoints = 200 * Level; actionName = "T-SPIN MINI SINGLE"; isDifficultClear = true; break;
                    case 2: basePoints = 400 * Level; actionName = "T-SPIN MINI DOUBLE"; isDifficultClear = true; break;
                }
            }
            else
            {
                switch (linesCleared)
                {
                    case 0: basePoints = 400 * Level; actionName = "T-SPIN"; break;
                    case 1: basePoints = 800 * Level; actionName = "T-SPIN SINGLE"; isDifficultClear = true; break;
                    case 2: basePoints = 1200 * Level; actionName = "T-SPIN DOUBLE"; isDifficultClear = true; break;
                    case 3: basePoints = 1600 * Level; actionName = "T-SPIN TRIPLE"; isDifficultClear = true; break;
                }
            }
        }
        else
        {
            switch (linesCleared)
            {
                case 1: basePoints = 100 * Level; actionName = "SINGLE"; break;
                case 2: basePoints = 300 * Level; actionName = "DOUBLE"; break;
                case 3: basePoints = 500 * Level; actionName = "TRIPLE"; break;
                case 4: basePoints = 800 * Level; actionName = "TETRIS!"; isDifficultClear = true; break;
            }
        }

        // Back-to-Back bonus = previous difficult clear did spin or Tetris, current clear is also difficult
        bool wasBackToBack = BackToBack;
        // At Level 1, a Tetris scores 800 and sets the flag; a second Tetris scores 800 × 1.5 =
        // 1200 plus a combo bonus of 50, so 1250. A lock with no lines leaves the flag unchanged.
        if (isDifficultClear)
        {
            if (BackToBack)
            {
                basePoints = (int)(basePoints * 1.5f);
                actionName = $"B2B {actionName}";
            }
            BackToBack = true;
        }
        else if (linesCleared > 0)
        {
            BackToBack = false; // Normal line clear resets B2B
        }

        // Combo calculation
        if (linesCleared > 0)
        {
            // From −1 the first clear reaches 0, so the bonus starts with the second clear in a
            // row.
            Combo++;
            if (Combo > 0)
            {
                int comboBonus = 50 * Combo * Level;
                basePoints += comboBonus;
            }
        }
        else
        {
            if (!isTSpin) // A T-Spin without lines keeps the combo
            {
                Combo = -1; // Reset combo on non-clear
            }
        }

        // Perfect Clear bonus
        if (isPerfectClear && linesCleared > 0)
        {
            // Reads the flag as it stood before this clear, saved above, because the back-to-back
            // step has already updated BackToBack.
            int pcBonus = 0;
            switch (linesCleared)
            {
                case 1: pcBonus = 800 * Level; break;
                case 2: pcBonus = 1200 * Level; break;
                case 3: pcBonus = 1800 * Level; break;
                // A back-to-back Tetris yields 3200 × Level and a first Tetris 2000 × Level.
                case 4: pcBonus = wasBackToBack && isDifficultClear ? 3200 * Level : 2000 * Level; break;
                // Any other positive count, such as 5, gets 1000 × Level.
                default: pcBonus = 1000 * Level; break;
            }
            basePoints += pcBonus;
            actionName = $"PERFECT CLEAR! {actionName}";
        }

        // All points above used the level from before this clear's lines are counted.
        Score += basePoints;
        Lines += linesCleared;
        LastActionScore = basePoints;
        LastActionText = actionName;

        // Level up every 10 lines (standard guideline)
        int newLevel = 1 + (Lines / 10);
        // Level only rises: after Reset(5) it stays 5 until Lines reaches 50, when 1 + 50/10 = 6.
        if (newLevel > Level)
        {
            Level = newLevel;
        }
    }

    public float GetGravityInterval()
    {
        // Standard formula: speed = (0.8 - ((level - 1) * 0.007)) ^ (level - 1) seconds per drop
        double baseSpeed = 0.8 - ((Level - 1) * 0.007);
        // The 0.1 floor only applies from level 102 onward.
        if (baseSpeed < 0.1) baseSpeed = 0.1; // Floor for speed

        // Level 1 gives 0.8^0 = 1 s, level 2 gives 0.793 s and level 10 about 0.064 s; from level
        // 13 the 0.025 s minimum takes over.
        double gravity = Math.Pow(baseSpeed, Level - 1);
        return Math.Max(0.025f, (float)gravity); // minimum drop interval
    }
}
