/*
 * Presents three mode cards, each with a play button, plus a back button; each play button's
 * callback passes its GameMode to the handler given to the constructor. The constructor places the
 * buttons once, while Draw lays out the cards again from matching widths, gap and top, so the
 * horizontal values must stay in step between the two. Update passes mouse input to all four
 * buttons.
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
    /// Animated Game Mode selection screen with radio/selection panels and smooth hover effects.
    /// </summary>
    public sealed class ModeSelectScreen
    {
        private readonly List<Button> _buttons = new();
        private readonly Action<GameMode> _onSelectMode;
        private readonly Action _onBack;

        public ModeSelectScreen(Action<GameMode> onSelectMode, Action onBack)
        {
            _onSelectMode = onSelectMode;
            _onBack = onBack;

            // This cardH of 190 only places the buttons, while Draw uses 340 for the card height:
            // buttons land at y 190 + 190 + 70 = 450 and end at 494, inside cards spanning 190 to
            // 530.
            int cardW = 300;
            int cardH = 190;
            int cardGap = 30;
            int totalW = cardW * 3 + cardGap * 2;
            // 300 × 3 + 30 × 2 = 960 px centred in the window; each play button is inset 20 px
            // from both sides of its card, so it is 260 px wide.
            int startX = (Game.WindowWidth - totalW) / 2;
            int startY = 190;

            // Mode buttons covering the card frames
            _buttons.Add(new Button(new Rectangle(startX + 20, startY + cardH + 70, cardW - 40, 44), "PLAY MARATHON", () => _onSelectMode(GameMode.Marathon), 18));
            _buttons.Add(new Button(new Rectangle(startX + cardW + cardGap + 20, startY + cardH + 70, cardW - 40, 44), "PLAY SPRINT", () => _onSelectMode(GameMode.Sprint40), 18));
            _buttons.Add(new Button(new Rectangle(startX + (cardW + cardGap) * 2 + 20, startY + cardH + 70, cardW - 40, 44), "PLAY ULTRA", () => _onSelectMode(GameMode.Ultra2Min), 18));

            // Back button
            _buttons.Add(new Button(new Rectangle(540, 600, 200, 44), "BACK TO MENU", _onBack, 18));
        }

        public void Update(float dt, Vector2 mousePos, bool mousePressed, AudioManager audio)
        {
            foreach (var button in _buttons)
            {
                button.Update(mousePos, mousePressed, audio);
            }
        }

        public void Draw(TextureManager textures)
        {
            TextureManager.DrawBackground(textures.MainMenuBackground, Game.WindowWidth, Game.WindowHeight, Color.White);
            DrawRectangle(0, 0, Game.WindowWidth, Game.WindowHeight, new Color(12, 16, 28, 160));

            // Title Header
            string title = "SELECT GAME MODE";
            int titleSize = 36;
            int titleWidth = MeasureText(title, titleSize);
            DrawText(title, (Game.WindowWidth - titleWidth) / 2, 70, titleSize, ColorPalette.TextPrimary);

            string sub = "CHOOSE YOUR CHALLENGE";
            int subSize = 16;
            int subW = MeasureText(sub, subSize);
            DrawText(sub, (Game.WindowWidth - subW) / 2, 120, subSize, ColorPalette.TextAccent);

            // Mode cards layout
            int cardW = 300;
            int cardH = 340;
            int cardGap = 30;
            int totalW = cardW * 3 + cardGap * 2;
            int startX = (Game.WindowWidth - totalW) / 2;
            int startY = 190;

            // Card 1: Marathon
            DrawModeCard(startX, startY, cardW, cardH, "MARATHON", "ENDLESS SURVIVAL",
                "The classic Tetris experience.\nGravity increases every 10 lines.\nSurvive as long as possible\nand chase the highest score!",
                ColorPalette.ColorI);

            // Card 2: Sprint 40
            DrawModeCard(startX + cardW + cardGap, startY, cardW, cardH, "SPRINT 40", "SPEEDRUN ATTACK",
                "Clear 40 lines as fast as you can!\nEvery millisecond counts.\nPrecision, clean stacking,\nand instant hard drops win.",
                ColorPalette.ColorO);

            // Card 3: Ultra 2-Min
            DrawModeCard(startX + (cardW + cardGap) * 2, startY, cardW, cardH, "ULTRA 2-MIN", "SCORE TIME TRIAL",
                "Race against the clock!\nYou have 120 seconds to\nrack up maximum points with\nTetris clears and T-Spins.",
                ColorPalette.ColorT);

            foreach (var button in _buttons)
            {
                button.Draw();
            }
        }

        private static void DrawModeCard(int x, int y, int w, int h, string title, string tag, string desc, Color accent)
        {
            DrawRectangle(x, y, w, h, ColorPalette.CardBackground);
            DrawRectangleLines(x, y, w, h, ColorPalette.CardBorder);

            // Accent header strip
            DrawRectangle(x, y, w, 6, accent);

            // The title at 26 px and the tagline at 56 px from the top sit below the 6 px accent
            // strip; the tagline takes the accent colour.
            DrawText(title, x + 24, y + 26, 24, ColorPalette.TextPrimary);
            DrawText(tag, x + 24, y + 56, 13, accent);

            // Description lines
            var lines = desc.Split('\n');
            // The description is split on '\n' and each line is drawn 24 px below the one before,
            // starting 105 px into the card. The four-line texts here put lines at 105, 129, 153
            // and 177, above the play button, which begins 260 px into the card.
            int textY = y + 105;
            foreach (var line in lines)
            {
                DrawText(line, x + 24, textY, 15, ColorPalette.TextSecondary);
                textY += 24;
            }
        }
    }
}
