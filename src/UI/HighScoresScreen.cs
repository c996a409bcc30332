/*
 * Draws the records screen: a background image under a dark overlay, a title, three equal cards
 * for the marathon, sprint and ultra records, and a back button. Draw reads the figures from the
 * HighScoreManager it is given on each call, and Update only passes mouse input to the back
 * button, whose callback comes from the caller.
 */
using System;
using System.Numerics;
using Raylib_cs;
using static Raylib_cs.Raylib;
using Tetris.Core;
using Tetris.Rendering;
using Tetris.Audio;

namespace Tetris.UI
{
    /// <summary>
    /// Displays persisted highest scores, max lines cleared, and Sprint times.
    /// </summary>
    public sealed class HighScoresScreen
    {
        private readonly Button _backButton;

        public HighScoresScreen(Action onBack)
        {
            // The rectangle uses fixed pixel coordinates and is not derived from Game.WindowWidth.
            _backButton = new Button(new Rectangle(530, 620, 220, 46), "BACK TO MENU", onBack, 18);
        }

        public void Update(float dt, Vector2 mousePos, bool mousePressed, AudioManager audio)
        {
            _backButton.Update(mousePos, mousePressed, audio);
        }

        public void Draw(TextureManager textures, HighScoreManager highScores)
        {
            TextureManager.DrawBackground(textures.MainMenuBackground, Game.WindowWidth, Game.WindowHeight, Color.White);
            DrawRectangle(0, 0, Game.WindowWidth, Game.WindowHeight, new Color(12, 16, 28, 170));

            // Title Header
            string title = "HALL OF FAME & RECORDS";
            int titleSize = 34;
            int titleWidth = MeasureText(title, titleSize);
            DrawText(title, (Game.WindowWidth - titleWidth) / 2, 60, titleSize, ColorPalette.TextPrimary);

            // Cards layout
            int cardW = 320;
            int cardH = 420;
            int cardY = 140;
            int gap = 30;
            // Three 320 px cards and two 30 px gaps take 1020 px, and startX centres that block in
            // the window.
            int totalW = cardW * 3 + gap * 2;
            int startX = (Game.WindowWidth - totalW) / 2;

            // Marathon Card
            DrawRecordCard(startX, cardY, cardW, cardH, "MARATHON", ColorPalette.ColorI,
                new[] {
                    ("HIGH SCORE", highScores.MarathonHighScore.ToString("N0")),
                    ("MAX LINES", highScores.MarathonBestLines.ToString()),
                    ("PEAK LEVEL", highScores.MarathonBestLevel.ToString())
                });

            // Sprint Card
            string timeStr = highScores.Sprint40BestTime > 0 ? $"{highScores.Sprint40BestTime:0.00}s" : "--";
            // timeStr shows "--" when the stored sprint time is zero or less; otherwise it has two
            // decimals, so 52.3 becomes "52.30s".
            DrawRecordCard(startX + cardW + gap, cardY, cardW, cardH, "SPRINT 40L", ColorPalette.ColorO,
                new[] {
                    ("BEST TIME", timeStr),
                    ("TARGET", "40 Lines Cleared"),
                    ("GOAL", "Sub 60.00s Speedrun")
                });

            // Ultra Card
            DrawRecordCard(startX + (cardW + gap) * 2, cardY, cardW, cardH, "ULTRA 2-MIN", ColorPalette.ColorT,
                new[] {
                    ("HIGH SCORE", highScores.Ultra2MinHighScore.ToString("N0")),
                    ("TIME LIMIT", "120 Seconds"),
                    ("STRATEGY", "B2B Tetris & T-Spins")
                });

            _backButton.Draw();
        }

        private static void DrawRecordCard(int x, int y, int w, int h, string title, Color accent, (string, string)[] stats)
        {
            DrawRectangle(x, y, w, h, ColorPalette.CardBackground);
            DrawRectangleLines(x, y, w, h, ColorPalette.CardBorder);

            // Accent header strip
            DrawRectangle(x, y, w, 6, accent);

            DrawText(title, x + 24, y + 30, 24, ColorPalette.TextPrimary);

            int statY = y + 90;
            // Each stat takes 84 px: the label at statY, the value 24 px lower in a larger font,
            // then 60 px before the next label. Three stats starting at y+90 put the labels at
            // y+90, y+174 and y+258, well inside the 420 px card.
            foreach (var (name, value) in stats)
            {
                DrawText(name, x + 24, statY, 14, ColorPalette.TextSecondary);
                statY += 24;
                DrawText(value, x + 24, statY, 26, ColorPalette.TextGold);
                statY += 60;
            }
        }
    }
}
