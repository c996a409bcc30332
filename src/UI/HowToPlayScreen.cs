/*
 * Renders a help page that does not change: a tinted background, a panel with key bindings in the
 * left column and rule notes in the right column, and a back button. All text is written into this
 * code and nothing reads the game's actual bindings or rules, so the two must be kept in line by
 * hand. Update only passes mouse input to the back button.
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
    /// Instructions, key mapping references, and scoring guides screen.
    /// </summary>
    public sealed class HowToPlayScreen
    {
        private readonly Button _backButton;

        public HowToPlayScreen(Action onBack)
        {
            // The button sits at y 630, below the panel, which ends at 95 + 510 = 605.
            _backButton = new Button(new Rectangle(530, 630, 220, 46), "BACK TO MENU", onBack, 18);
        }

        public void Update(float dt, Vector2 mousePos, bool mousePressed, AudioManager audio)
        {
            _backButton.Update(mousePos, mousePressed, audio);
        }

        public void Draw(TextureManager textures)
        {
            TextureManager.DrawBackground(textures.HowToPlayBackground, Game.WindowWidth, Game.WindowHeight, new Color(200, 215, 255, 255));
            DrawRectangle(0, 0, Game.WindowWidth, Game.WindowHeight, new Color(12, 16, 28, 215));

            // Title Header
            string title = "HOW TO PLAY";
            int titleSize = 34;
            int titleWidth = MeasureText(title, titleSize);
            DrawText(title, (Game.WindowWidth - titleWidth) / 2, 40, titleSize, ColorPalette.TextPrimary);

            // Main Panel Frame
            int panelX = 140;
            int panelY = 95;
            int panelW = 1000;
            int panelH = 510;
            DrawRectangle(panelX, panelY, panelW, panelH, ColorPalette.CardBackground);
            DrawRectangleLines(panelX, panelY, panelW, panelH, ColorPalette.CardBorder);

            // Controls section
            int x = panelX + 40;
            // Both columns put their heading at panelY + 30 and the first row 32 px lower, at y
            // 157.
            int y = panelY + 30;
            DrawText("CORE CONTROLS", x, y, 20, ColorPalette.TextAccent);
            y += 32;

            // Key rows step 36 px, so the eight rows start at 157 and the last at 409; each keycap
            // box is 26 px tall, leaving 10 px between boxes.
            DrawKeyMapping(x, y, "Left / Right (or A / D)", "Move Tetromino horizontally (DAS/ARR auto-repeat)");
            y += 36;
            DrawKeyMapping(x, y, "Down (or S)", "Soft Drop (accelerate gravity, +1 pt/cell)");
            y += 36;
            DrawKeyMapping(x, y, "Spacebar", "Hard Drop (instant placement & lock, +2 pt/cell)");
            y += 36;
            DrawKeyMapping(x, y, "Up / W / X", "Rotate 90 degrees Clockwise (SRS kicks)");
            y += 36;
            DrawKeyMapping(x, y, "Z / Left Control", "Rotate 90 degrees Counter-Clockwise");
            y += 36;
            DrawKeyMapping(x, y, "C / Left Shift", "Hold Piece (store piece, 1 swap per drop)");
            y += 36;
            DrawKeyMapping(x, y, "Escape / P", "Pause / Resume Game");
            y += 36;
            DrawKeyMapping(x, y, "R", "Quick Restart Game");

            // Rules & Scoring Section
            y = panelY + 30;
            // The right column begins 530 px into the panel, at x 670, which leaves 490 px for the
            // left column's keycaps and descriptions.
            x = panelX + 530;
            DrawText("RULES & SCORING", x, y, 20, ColorPalette.TextAccent);
            y += 32;

            // Info rows step 46 px: the body line sits 20 px under its header and the rest is
            // spacing. Six rows starting at 157 put the last body line at 407.
            DrawInfoRow(x, y, "Super Rotation System (SRS):", "Pieces kick off walls and blocks smoothly when rotating near obstacles.");
            y += 46;
            DrawInfoRow(x, y, "7-Bag Randomizer:", "Guarantees all 7 pieces appear per cycle. No long droughts!");
            y += 46;
            DrawInfoRow(x, y, "Lock Delay:", "0.5s grace period when touching a surface before locking.");
            y += 46;
            DrawInfoRow(x, y, "Back-to-Back Bonus (B2B):", "Consecutive Tetris (4-line) or T-Spin clears award a +50% score bonus!");
            y += 46;
            DrawInfoRow(x, y, "Combos:", "Successive line clears increment combos for compounding bonus points.");
            y += 46;
            DrawInfoRow(x, y, "T-Spins:", "Rotate a T piece into tight 3-corner pockets for massive points!");

            _backButton.Draw();
        }

        /// <summary>
        /// The key label is drawn inside a 175 by 26 box, and the description starts at x + 190, 15
        /// px to the right of that box.
        /// </summary>
        private static void DrawKeyMapping(int x, int y, string key, string desc)
        {
            // Keycap box look
            DrawRectangle(x, y, 175, 26, new Color(30, 42, 68, 220));
            DrawRectangleLines(x, y, 175, 26, ColorPalette.CardBorder);
            DrawText(key, x + 8, y + 6, 12, ColorPalette.TextGold);
            DrawText(desc, x + 190, y + 6, 13, ColorPalette.TextSecondary);
        }

        private static void DrawInfoRow(int x, int y, string header, string body)
        {
            DrawText(header, x, y, 15, ColorPalette.TextPrimary);
            // Body text is a single line with no wrapping, so a long sentence simply runs to the
            // right.
            DrawText(body, x, y + 20, 13, ColorPalette.TextSecondary);
        }
    }
}
