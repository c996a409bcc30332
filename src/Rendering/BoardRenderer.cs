/*
 * Draws the in-game screen each frame: the board, then a left card (hold, mode, level, lines,
 * time), then a right card (next queue, score, record, combo), with particles and floating text
 * last. The order of the draw calls sets the layering, so later items appear on top. Only the
 * board, its blocks and its frame move with the screen-shake offset; the cards stay at fixed
 * positions. Board row r is drawn at (r - BufferRows) * CellSize below the board top, so rows
 * below BufferRows are never shown. While lines are clearing, those rows flash, and the ghost and
 * active piece are not drawn.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Numerics;
using Raylib_cs;
using Tetris.Core;
using Tetris.Models;
using Tetris.UI;

namespace Tetris.Rendering;

public sealed class BoardRenderer
{
    /// <summary>
    /// Layout: the left card spans x 260..460 and the board x 490..790, and the right card starts
    /// at 820. This leaves a 30 px gap on each side of the board, and all three areas start at y
    /// 60.
    /// </summary>
    public const int CellSize = 30;
    public const int BoardLeftX = 490;
    public const int BoardTopY = 60;
    public const int BoardWidth = CellSize * Board.Width;   // 300
    public const int BoardHeight = CellSize * Board.VisibleHeight; // 600

    private const int SideCardWidth = 200;
    private const int LeftCardX = 260;
    private const int RightCardX = 820;
    private const int CardY = 60;
    private const int CardHeight = 600;

    /// <summary>
    /// pauseButton and mainMenuButton are optional; when either is null, that button is not drawn.
    /// clearingLines holds absolute board rows, and lineClearAnimTimer drives their flashing.
    /// </summary>
    public void RenderGame(
        Board board,
        Tetromino? activePiece,
        TetrominoType holdPiece,
        bool canHold,
        IReadOnlyList<TetrominoType> nextQueue,
        ScoreManager score,
        HighScoreManager highScores,
        GameMode mode,
        float gameTime,
        GameSettings settings,
        ParticleSystem particles,
        FloatingTextSystem floatingText,
        Vector2 screenShakeOffset,
        IReadOnlyList<int>? clearingLines,
        float lineClearAnimTimer,
        Button? pauseButton = null,
        Button? mainMenuButton = null)
    {
        // The shake vector is truncated to whole pixels. Only the board elements use these shifted
        // coordinates.
        int boardShakeX = BoardLeftX + (int)screenShakeOffset.X;
        int boardShakeY = BoardTopY + (int)screenShakeOffset.Y;

        // 1. Glowing base tint layer behind board
        Raylib.DrawRectangle(boardShakeX - 6, boardShakeY - 6, BoardWidth + 12, BoardHeight + 12, ColorPalette.BoardGlow);
        // The glow rectangle is 6 px larger on each side, so after the background covers its
        // center, only a 6 px glowing rim shows.
        Raylib.DrawRectangle(boardShakeX, boardShakeY, BoardWidth, BoardHeight, ColorPalette.BoardBackground);

        // 2. Grid lines
        for (int r = 1; r < Board.VisibleHeight; r++)
        {
            // The loops start at 1, so only the inner lines are drawn; the outer edges are left to
            // the border frame drawn later.
            Raylib.DrawLine(boardShakeX, boardShakeY + (r * CellSize), boardShakeX + BoardWidth, boardShakeY + (r * CellSize), ColorPalette.BoardGridLines);
        }
        for (int c = 1; c < Board.Width; c++)
        {
            Raylib.DrawLine(boardShakeX + (c * CellSize), boardShakeY, boardShakeX + (c * CellSize), boardShakeY + BoardHeight, ColorPalette.BoardGridLines);
        }

        // 3. Render locked blocks on board (visible rows 2..21)
        for (int r = Board.BufferRows; r < Board.TotalHeight; r++)
        {
            // Row BufferRows lands on the board's top edge, and each following row sits 30 px
            // lower.
            int screenY = boardShakeY + (r - Board.BufferRows) * CellSize;
            // Contains scans the list once per visible row.
            bool clearing = clearingLines != null && clearingLines.Contains(r);
            
            for (int c = 0; c < Board.Width; c++)
            {
                TetrominoType t = board[r, c];
                if (t != TetrominoType.None)
                {
                    int cx = boardShakeX + (c * CellSize);
                    if (clearing)
                    {
                        // The sine is mapped to 0..1 and completes one cycle every 2π/30 ≈ 0.21 s.
                        // It exceeds 0.3 whenever sin > -0.4, which is about 63% of each cycle,
                        // and the block shows white during that time.
                        float flashSin = MathF.Sin(lineClearAnimTimer * 30f) * 0.5f + 0.5f;
                        BlockRenderer.DrawBlock(cx, screenY, CellSize, t, 1f, flashSin > 0.3f);
                    }
                    else
                    {
                        BlockRenderer.DrawBlock(cx, screenY, CellSize, t);
                    }
                }
            }
        }

        // 4. Ghost piece
        if (activePiece != null && settings.GhostPieceEnabled)
        {
            // Any line clear in progress hides the ghost, so no projection appears over flashing
            // rows.
            if (clearingLines == null || clearingLines.Count == 0)
            {
                // The ghost uses the active piece's current rotation at the landing position from
                // the board. It is drawn before the active piece, so where the two overlap, the
                // active piece covers it.
                Position gp = board.GetGhostPosition(activePiece);
                var blocks = activePiece.GetBlockPositions(gp, activePiece.Rotation);
                foreach (var b in blocks)
                {
                    // Cells in the hidden buffer rows, or at or below TotalHeight, are skipped, so
                    // a piece that is partly above the board draws only its visible cells.
                    if (b.Row >= Board.BufferRows && b.Row < Board.TotalHeight)
                    {
                        int cx = boardShakeX + (b.Col * CellSize);
                        int cy = boardShakeY + ((b.Row - Board.BufferRows) * CellSize);
                        BlockRenderer.DrawGhostBlock(cx, cy, CellSize, activePiece.Type);
                    }
                }
            }
        }

        // 5. Active piece
        if (activePiece != null)
        {
            if (clearingLines == null || clearingLines.Count == 0)
            {
                var blocks = activePiece.GetCurrentBlockPositions();
                foreach (var b in blocks)
                {
                    if (b.Row >= Board.BufferRows && b.Row < Board.TotalHeight)
                    {
                        int cx = boardShakeX + (b.Col * CellSize);
                        int cy = boardShakeY + ((b.Row - Board.BufferRows) * CellSize);
                        BlockRenderer.DrawBlock(cx, cy, CellSize, activePiece.Type);
                    }
                }
            }
        }

        // 6. Border frame
        Raylib.DrawRectangleLinesEx(new Rectangle(boardShakeX - 2, boardShakeY - 2, BoardWidth + 4, BoardHeight + 4), 2.0f, ColorPalette.BoardBorder);

        // 7. Left Card: Hold / Stats
        RenderLeftCard(LeftCardX, CardY, SideCardWidth, CardHeight, holdPiece, canHold, score, mode, gameTime, pauseButton, mainMenuButton);

        // 8. Right Card: Next / High Scores
        RenderRightCard(RightCardX, CardY, SideCardWidth, CardHeight, nextQueue, score, highScores, mode);

        // 9. Particles & floating text
        particles.Draw();
        // Particles and floating text come last so they sit above both cards. They do not receive
        // the shake offset here.
        floatingText.Draw();
    }

    /// <summary>
    /// Every element is placed at a fixed pixel offset from the card's top-left corner. The running
    /// gy moves down section by section.
    /// </summary>
    private void RenderLeftCard(int x, int y, int width, int height, TetrominoType hold, bool canHold, ScoreManager score, GameMode mode, float gameTime, Button? pauseBtn, Button? menuBtn)
    {
        Raylib.DrawRectangle(x, y, width, height, ColorPalette.CardBackground);
        Raylib.DrawRectangleLines(x, y, width, height, ColorPalette.CardBorder);
        Raylib.DrawRectangle(x, y, width, 36, ColorPalette.CardHeader);

        Raylib.DrawText("HOLD", x + 72, y + 9, 18, ColorPalette.TextPrimary);

        int holdBoxX = x + 20;
        int holdBoxY = y + 50;
        int holdBoxSize = 160;
        Raylib.DrawRectangle(holdBoxX, holdBoxY, holdBoxSize, 110, new Color(10, 14, 26, 180));
        // When holding is not allowed, the hold box border turns reddish.
        Raylib.DrawRectangleLines(holdBoxX, holdBoxY, holdBoxSize, 110, canHold ? ColorPalette.CardBorder : new Color(120, 60, 60, 180));

        if (hold != TetrominoType.None)
        {
            // The preview is centered in the 160x110 box, at x+100 and y+105, with 24 px blocks.
            // It is drawn at 0.45 alpha when holding is not allowed.
            DrawTetrominoPreview(hold, holdBoxX + holdBoxSize / 2, holdBoxY + 55, 24, canHold ? 1.0f : 0.45f);
        }

        int gy = y + 185;
        Raylib.DrawText("GAME MODE", x + 20, gy, 14, ColorPalette.TextSecondary);
        gy += 20;
        // Any mode other than the two named ones is shown as MARATHON.
        string modeName = mode switch
        {
            GameMode.Sprint40 => "SPRINT 40L",
            GameMode.Ultra2Min => "ULTRA 2 MIN",
            _ => "MARATHON"
        };
        Raylib.DrawText(modeName, x + 20, gy, 18, ColorPalette.TextAccent);
        gy += 45;

        Raylib.DrawText("LEVEL", x + 20, gy, 14, ColorPalette.TextSecondary);
        gy += 20;
        Raylib.DrawText(score.Level.ToString(), x + 20, gy, 26, ColorPalette.TextPrimary);
        gy += 50;

        Raylib.DrawText("LINES", x + 20, gy, 14, ColorPalette.TextSecondary);
        gy += 20;
        string linesStr = mode == GameMode.Sprint40 ? $"{score.Lines} / 40" : score.Lines.ToString();
        Raylib.DrawText(linesStr, x + 20, gy, 24, ColorPalette.TextPrimary);
        gy += 50;

        Raylib.DrawText("TIME", x + 20, gy, 14, ColorPalette.TextSecondary);
        gy += 20;
        // Ultra counts down from 120 s and stops at 0; other modes count up. For example, an Ultra
        // gameTime of 44.5 gives 75.5, and that reads 01:15.50.
        float displayTime = mode == GameMode.Ultra2Min ? Math.Max(0, 120f - gameTime) : gameTime;
        int m = (int)displayTime / 60;
        int s = (int)displayTime % 60;
        int ms = (int)((displayTime - (int)displayTime) * 100);
        Raylib.DrawText($"{m:00}:{s:00}.{ms:00}", x + 20, gy, 20, ColorPalette.TextAccent);

        // A divider and the control hints sit at fixed offsets 430 px and more below the card top.
        Raylib.DrawLine(x + 15, y + 430, x + width - 15, y + 430, ColorPalette.CardBorder);
        Raylib.DrawText("Space: Drop | C: Hold", x + 20, y + 444, 11, ColorPalette.TextSecondary);
        Raylib.DrawText("Esc / P: Quick Pause", x + 20, y + 462, 11, ColorPalette.TextSecondary);

        // The buttons keep their own positions, so this call only draws them in their current
        // state.
        pauseBtn?.Draw();
        menuBtn?.Draw();
    }

    private void RenderRightCard(int x, int y, int width, int height, IReadOnlyList<TetrominoType> nextQueue, ScoreManager score, HighScoreManager highScores, GameMode mode)
    {
        Raylib.DrawRectangle(x, y, width, height, ColorPalette.CardBackground);
        Raylib.DrawRectangleLines(x, y, width, height, ColorPalette.CardBorder);
        Raylib.DrawRectangle(x, y, width, 36, ColorPalette.CardHeader);

        Raylib.DrawText("NEXT", x + 75, y + 9, 18, ColorPalette.TextPrimary);

        int boxStartY = y + 50;
        // Up to four previews are drawn, 72 px apart, centered at y+82, +154, +226 and +298. A
        // shorter queue draws fewer previews, and an empty one draws none.
        int previewCount = Math.Min(4, nextQueue.Count);
        for (int i = 0; i < previewCount; i++)
        {
            TetrominoType type = nextQueue[i];
            int preY = boxStartY + i * 72;
            DrawTetrominoPreview(type, x + width / 2, preY + 32, 20, 1.0f);
        }

        int gy = y + 360;
        Raylib.DrawText("SCORE", x + 20, gy, 14, ColorPalette.TextSecondary);
        gy += 22;
        // "N0" adds digit-group separators according to the current culture's number format.
        Raylib.DrawText(score.Score.ToString("N0"), x + 20, gy, 24, ColorPalette.TextPrimary);
        gy += 45;

        Raylib.DrawText("BEST RECORD", x + 20, gy, 14, ColorPalette.TextSecondary);
        gy += 22;
        string recordStr = mode switch
        {
            GameMode.Sprint40 => highScores.Sprint40BestTime > 0 ? $"{highScores.Sprint40BestTime:0.00}s" : "--",
            GameMode.Ultra2Min => highScores.Ultra2MinHighScore.ToString("N0"),
            _ => highScores.MarathonHighScore.ToString("N0")
        };
        Raylib.DrawText(recordStr, x + 20, gy, 20, ColorPalette.TextGold);
        gy += 50;

        // The combo line appears only when the combo is above 0. In that case it pushes the B2B
        // badge down 26 px.
        if (score.Combo > 0)
        {
            Raylib.DrawText($"COMBO x{score.Combo}!", x + 20, gy, 18, ColorPalette.TextAccent);
            gy += 26;
        }
        if (score.BackToBack)
        {
            Raylib.DrawRectangle(x + 20, gy, 120, 24, new Color(255, 140, 0, 160));
            Raylib.DrawText("B2B ACTIVE", x + 28, gy + 5, 13, ColorPalette.TextPrimary);
        }
    }

    /// <summary>
    /// Takes the spawn-rotation shape, finds its bounding box and places it so the box, not the
    /// shape's local origin, is centered on (centerX, centerY).
    /// </summary>
    private static void DrawTetrominoPreview(TetrominoType type, int centerX, int centerY, int blockSize, float alpha)
    {
        Tetromino preview = new Tetromino(type);
        Position[] blocks = preview.GetLocalShape(RotationState.Spawn);

        // The sentinels make the first cell set all four bounds.
        int minRow = int.MaxValue, maxRow = int.MinValue;
        int minCol = int.MaxValue, maxCol = int.MinValue;

        foreach (var b in blocks)
        {
            if (b.Row < minRow) minRow = b.Row;
            if (b.Row > maxRow) maxRow = b.Row;
            if (b.Col < minCol) minCol = b.Col;
            if (b.Col > maxCol) maxCol = b.Col;
        }

        float totalWidth = (maxCol - minCol + 1) * blockSize;
        float totalHeight = (maxRow - minRow + 1) * blockSize;

        // Subtracting minCol and minRow cancels the local offset. For example, a shape filling row
        // 1, columns 0..3 with 20 px blocks has an 80x20 box, so startY = centerY - 10 - 20 and
        // the row is drawn at centerY - 10.
        float startX = centerX - totalWidth / 2f - minCol * blockSize;
        float startY = centerY - totalHeight / 2f - minRow * blockSize;

        foreach (var b in blocks)
        {
            // Positions are truncated to whole pixels after centering.
            int px = (int)(startX + b.Col * blockSize);
            int py = (int)(startY + b.Row * blockSize);
            BlockRenderer.DrawBlock(px, py, blockSize, type, alpha);
        }
    }
}
