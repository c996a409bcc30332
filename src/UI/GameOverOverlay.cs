/*
 * Shows the end-of-run panel over the current frame: a dimmed backdrop, a result title, an
 * optional record banner, four stat rows and three navigation buttons. The constructor places the
 * buttons once, and Draw computes the same 420 by 480 panel again, so both must change together to
 * keep the buttons inside the panel. Update passes mouse input to the buttons, whose callbacks
 * come from the caller; Draw only reads the score, time and flags it is given.
 */
using System;
using System.Collections.Generic;
using System.Numerics;
using Raylib_cs;
using static Raylib_cs.Raylib;
using Tetris.Core;
using Tetris.Rendering;
using Tetris.Audio;

namespace Tetris.UI
{
    /// <summary>
    /// High-impact post-game overlay displaying run metrics, BEST RUN indicators,
    /// and interactive Play Again / MAIN MENU navigations.
    /// </summary>
    public sealed class GameOverOverlay
    {
        private readonly List<Button> _buttons = new();

        public GameOverOverlay(Action onRetry, Action onModes, Action onMainMenu)
        {
            int panelW = 420;
            int panelH = 480;
            int px = (Game.WindowWidth - panelW) / 2;
            int py = (Game.WindowHeight - panelH) / 2;

            int btnW = 320;
            int btnH = 44;
            // Buttons start 310 px into the panel and step by 44 + 14 = 58 px, so their tops are
            // at 310, 368 and 426; the last ends at 470, inside the 480 px panel.
            int btnYStart = py + 310;
            int spacing = 14;
            // Centres the 320 px buttons: (420 − 320) / 2 = 50, so they span px+50 to px+370, the
            // same edges DrawStatRow uses.
            int bx = px + (panelW - btnW) / 2;

            _buttons.Add(new Button(new Rectangle(bx, btnYStart, btnW, btnH), "PLAY AGAIN", onRetry, 18));
            _buttons.Add(new Button(new Rectangle(bx, btnYStart + (btnH + spacing), btnW, btnH), "CHANGE MODE", onModes, 18));
            _buttons.Add(new Button(new Rectangle(bx, btnYStart + (btnH + spacing) * 2, btnW, btnH), "MAIN MENU", onMainMenu, 18));
        }

        public void Update(float dt, Vector2 mousePos, bool mousePressed, AudioManager audio)
        {
            // The three rectangles do not overlap, so one press fires at most one callback.
            foreach (var button in _buttons)
            {
                button.Update(mousePos, mousePressed, audio);
            }
        }

        public void Draw(ScoreManager score, GameMode mode, float gameTime, bool isNewRecord, bool completedSuccessfully)
        {
            // Darken background
            DrawRectangle(0, 0, Game.WindowWidth, Game.WindowHeight, new Color(10, 14, 25, 215));

            int panelW = 420;
            int panelH = 480;
            int px = (Game.WindowWidth - panelW) / 2;
            int py = (Game.WindowHeight - panelH) / 2;

            DrawRectangle(px, py, panelW, panelH, ColorPalette.CardBackground);

            // Only completedSuccessfully picks the colours: a gold title and piece-O border on
            // success, red for both otherwise.
            Color borderCol = completedSuccessfully ? ColorPalette.ColorO : new Color(240, 60, 80, 255);
            DrawRectangleLinesEx(new Rectangle(px, py, panelW, panelH), 2f, borderCol);

            // Header Title
            string title = completedSuccessfully ? "SPRINT COMPLETE!" : "GAME OVER";
            int titleSize = 30;
            int titleWidth = MeasureText(title, titleSize);
            Color titleCol = completedSuccessfully ? ColorPalette.TextGold : new Color(255, 70, 90, 255);
            DrawText(title, px + (panelW - titleWidth) / 2, py + 30, titleSize, titleCol);

            int startYStats = py + 75;

            // BEST RUN Indicator
            if (isNewRecord)
            {
                string recordText = "★  NEW PERSONAL BEST RECORD!  ★";
                int recSize = 14;
                int recWidth = MeasureText(recordText, recSize);
                DrawText(recordText, px + (panelW - recWidth) / 2, startYStats, recSize, ColorPalette.TextGold);
            }
            else
            {
                // Without the banner the stat rows move up 15 px and begin at py+95 instead of
                // py+110.
                startYStats -= 15; // Compact layout
            }

            startYStats += 35;

            // Stats rows
            DrawStatRow(px + 50, startYStats, "Final Score:", score.Score.ToString("N0"), ColorPalette.TextPrimary);

            startYStats += 35;
            DrawStatRow(px + 50, startYStats, "Lines Cleared:", score.Lines.ToString(), ColorPalette.TextPrimary);

            startYStats += 35;
            DrawStatRow(px + 50, startYStats, "Level Reached:", score.Level.ToString(), ColorPalette.TextPrimary);

            startYStats += 35;
            // Example: gameTime 75.456 gives min 1, sec 15 and centiseconds (int)(0.456 × 100) =
            // 45, shown as "01:15.45"; the hundredths are truncated, not rounded.
            int min = (int)gameTime / 60;
            int sec = (int)gameTime % 60;
            int cs = (int)((gameTime - (int)gameTime) * 100);
            string timeStr = $"{min:00}:{sec:00}.{cs:00}";
            DrawStatRow(px + 50, startYStats, "Time Elapsed:", timeStr, ColorPalette.TextAccent);

            // Draw interactive menu buttons
            foreach (var button in _buttons)
            {
                button.Draw();
            }
        }

        /// <summary>
        /// The label is drawn at x; the value is right-aligned to x + 320, which is px+370 when x
        /// is px+50, level with the buttons' right edge.
        /// </summary>
        private static void DrawStatRow(int x, int y, string label, string value, Color valCol)
        {
            DrawText(label, x, y, 16, ColorPalette.TextSecondary);
            int w = MeasureText(value, 18);
            DrawText(value, x + 320 - w, y, 18, valCol);
        }
    }
}
