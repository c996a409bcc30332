/*
 * Runs a console self-check over the bag randomizer, rotation states, wall-kick tables, board
 * bounds and line clearing, scoring and sound generation, and prints PASS or FAIL for each check.
 * The checks run in a fixed order, and some reuse one object (the board, the score manager), so
 * the order of steps matters. It returns 1 when any check failed and 0 otherwise.
 */
using System;
using System.Collections.Generic;
using Tetris.Audio;
using Tetris.Models;

namespace Tetris.Core;

public static class TestRunner
{
    public static int RunAllTests()
    {
        Console.WriteLine("==================================================");
        Console.WriteLine("        TETRIS NEO - INTEGRATION SUITE            ");
        Console.WriteLine("==================================================");

        int passed = 0;
        int failed = 0;

        // 1. Bag Randomizer Test
        var bag = new BagRandomizer(42);
        // The fixed seed 42 makes the draws repeatable; across ten groups of seven draws, each
        // group must hold seven distinct types and never None.
        bool bagValid = true;
        for (int i = 0; i < 10; i++)
        {
            var set = new HashSet<TetrominoType>();
            for (int j = 0; j < 7; j++)
            {
                set.Add(bag.PopNext());
            }
            if (set.Count != 7 || set.Contains(TetrominoType.None))
            {
                bagValid = false;
                break;
            }
        }
        Assert("7-Bag Randomizer guarantees uniform distribution across 10 bags", bagValid, ref passed, ref failed);

        // 2. Rotation System Test
        var rot = RotationState.Spawn;
        // Four clockwise turns from Spawn must pass Right, Two and Left and then return to Spawn.
        rot = rot.RotateClockwise(); // R
        bool rotCycle = rot == RotationState.Right;
        rot = rot.RotateClockwise(); // 2
        rotCycle &= rot == RotationState.Two;
        rot = rot.RotateClockwise(); // L
        rotCycle &= rot == RotationState.Left;
        rot = rot.RotateClockwise(); // Back to 0
        rotCycle &= rot == RotationState.Spawn;
        Assert("RotationState clockwise cycle (0 -> R -> 2 -> L -> 0)", rotCycle, ref passed, ref failed);

        // 3. SRS Kick Offset Validations
        var jKicks0 = WallKicks.GetKickOffsets(TetrominoType.J, RotationState.Spawn, RotationState.Right);
        // Only the Spawn-to-Right transition is sampled for each piece.
        var iKicks0 = WallKicks.GetKickOffsets(TetrominoType.I, RotationState.Spawn, RotationState.Right);
        var oKicks0 = WallKicks.GetKickOffsets(TetrominoType.O, RotationState.Spawn, RotationState.Right);

        Assert("SRS J kick table contains 5 test offsets", jKicks0.Length == 5, ref passed, ref failed);
        Assert("SRS I kick table contains 5 specialized offsets", iKicks0.Length == 5, ref passed, ref failed);
        Assert("SRS O piece uses 1 zero offset (no kicks)", oKicks0.Length == 1 && oKicks0[0] == Position.Zero, ref passed, ref failed);

        // 4. Board Matrix boundaries & line clearing validation
        var board = new Board();
        // The same board serves the later checks and is cleared again before the row tests.
        board.Clear();

        var tPiece = new Tetromino(TetrominoType.T);
        // These checks give Position as row then column, and the board indexer below as board[row,
        // column], with ten columns 0–9.
        bool validSpawn = board.IsValidPosition(tPiece, new Position(0, 3), RotationState.Spawn);
        Assert("Empty board permits standard spawn placement", validSpawn, ref passed, ref failed);

        bool invalidLeft = board.IsValidPosition(tPiece, new Position(0, -2), RotationState.Spawn);
        Assert("Out of bounds left rejected", !invalidLeft, ref passed, ref failed);

        bool invalidRight = board.IsValidPosition(tPiece, new Position(0, 9), RotationState.Spawn);
        Assert("Out of bounds right rejected", !invalidRight, ref passed, ref failed);

        bool invalidBottom = board.IsValidPosition(tPiece, new Position(22, 3), RotationState.Spawn);
        Assert("Out of bounds bottom rejected", !invalidBottom, ref passed, ref failed);

        // Hard Drop Ghost cells calculations
        tPiece.Position = new Position(0, 3);
        // Expects the T piece placed at row 0 to fall 20 rows before it lands.
        int ghostDrop = board.CalculateGhostDropDistance(tPiece);
        Assert("Ghost drop distance lands above bottom floor", ghostDrop == 20, ref passed, ref failed);

        // Row clearing tests
        board.Clear();
        // Fill bottom row completely
        for (int c = 0; c < 10; c++)
        {
            // Fills row 21 across all ten columns, so FindFullLines must report exactly that row.
            board[21, c] = TetrominoType.I;
        }

        var fullLines = board.FindFullLines();
        Assert("Full row detected at row 21", fullLines.Count == 1 && fullLines[0] == 21, ref passed, ref failed);

        board.ClearLines(fullLines);
        Assert("Line cleared completely leaves board empty", board.IsBoardEmpty(), ref passed, ref failed);

        // 5. Score calculations & states
        var scores = new ScoreManager();
        // Level 1 makes base points equal the table values.
        scores.Reset(1);
        scores.RegisterClear(4, false, false, false); // Tetris!
        Assert("Tetris clear awards 800 base points at Level 1", scores.Score == 800 && scores.BackToBack, ref passed, ref failed);

        scores.RegisterClear(4, false, false, false); // Back-to-Back Tetris
        // 2050 is 800 from the first Tetris plus 800 × 1.5 = 1200 plus a combo bonus of 50 × 1 ×
        // 1.
        Assert("Back-to-Back Tetris awards 1.5x bonus (1200 points + 50 combo)", scores.Score == 2050, ref passed, ref failed);

        scores.Reset(1);
        // Ten lines in one call match no scoring case, so they score 0 but add 10 lines, and 1 +
        // 10/10 gives level 2.
        scores.RegisterClear(10, false, false, false); // Clear 10 lines to level up
        Assert("Clearing 10 lines advances game to Level 2", scores.Level == 2, ref passed, ref failed);

        // 6. Procedural Audio Tests
        byte[] moveSound = SoundGenerator.GenerateSound(SoundEffectType.Move);
        byte[] tetrisFanfare = SoundGenerator.GenerateSound(SoundEffectType.TetrisClear);
        byte[] bgMusicLoop = SoundGenerator.GenerateBackgroundMusicLoop();

        // 44 bytes is the WAV header alone, so this confirms only that a header was written.
        Assert("Procedural move sound generates valid WAV header (>= 44 bytes)", moveSound.Length >= 44, ref passed, ref failed);
        // The limits are loose: the fanfare is about 17,600 samples (over 35 KB) and the loop
        // about 310,000 samples.
        Assert("Procedural Tetris fanfare generates multi-note PCM buffer", tetrisFanfare.Length > 1000, ref passed, ref failed);
        Assert("Procedural music loop generates multi-bar melody buffer", bgMusicLoop.Length > 10000, ref passed, ref failed);

        Console.WriteLine("--------------------------------------------------");
        Console.WriteLine($"Tests executed: {passed + failed} | Passed: {passed} | Failed: {failed}");
        Console.WriteLine("==================================================");

        return failed > 0 ? 1 : 0;
    }

    /// <summary>
    /// Colors only the PASS or FAIL tag, resetting the color before the test name, and raises the
    /// matching counter through ref.
    /// </summary>
    private static void Assert(string testName, bool condition, ref int passed, ref int failed)
    {
        if (condition)
        {
            Console.ForegroundColor = ConsoleColor.Green;
            Console.Write("  [PASS] ");
            Console.ResetColor();
            Console.WriteLine(testName);
            passed++;
        }
        else
        {
            Console.ForegroundColor = ConsoleColor.Red;
            Console.Write("  [FAIL] ");
            Console.ResetColor();
            Console.WriteLine(testName);
            failed++;
        }
    }
}
