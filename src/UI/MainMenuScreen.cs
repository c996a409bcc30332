/*
 * Builds and animates the title screen: a background, a perspective grid, drifting translucent
 * tetrominoes, a pulsing title and a card of six buttons whose callbacks come from the caller.
 * Update advances the glow timer and the floating pieces, then passes mouse input to the buttons.
 * Draw reads that state and layers everything back to front. The random generator has a constant
 * seed, so every new instance starts with the same piece layout, and the same generator picks the
 * x position of pieces that wrap back to the top.
 */
using System;
using System.Collections.Generic;
using System.Numerics;
using Raylib_cs;
using static Raylib_cs.Raylib;
using Tetris.Core;
using Tetris.Models;
using Tetris.Rendering;
using Tetris.Audio;

namespace Tetris.UI
{
    /// <summary>
    /// Premium Main Menu dashboard with glowing retro backdrop grid,
    /// floating tetromino decorations, and hover-interactive buttons.
    /// </summary>
    public sealed class MainMenuScreen
    {
        private readonly List<Button> _buttons = new();
        /// <summary>
        /// Seconds summed from Update's dt; Draw uses it only as the phase of the title pulse.
        /// </summary>
        private float _glowTimer;

        // Layout constants
        private const int CardWidth = 350;
        private const int CardHeight = 410;
        private const int CardX = 465;
        private const int CardY = 210;

        private const int ButtonWidth = 280;
        private const int ButtonHeight = 46;
        private const int ButtonGap = 13;

        // Floating decorations
        private readonly List<FloatingPiece> _floatingPieces = new();
        private struct FloatingPiece
        {
            public Vector2 Position;
            public Vector2 Velocity;
            public float RotationAngle;
            public float AngularVelocity;
            public TetrominoType Type;
            public float Scale;
            public float Alpha;
        }
        private readonly Random _random = new(1337);

        public MainMenuScreen(Action onPlay, Action onModes, Action onHowToPlay, Action onHighScores, Action onSettings, Action onQuit)
        {
            // 500 = CardX + (350 − 280) / 2, which centres the 280 px buttons in the 350 px card.
            int btnStartX = 500;
            // Centres the stack vertically: 6 × 46 + 5 × 13 = 341 px, and (410 − 341) / 2 = 34
            // with integer division, so the first button is at y 244 and the last ends at 585,
            // above the card's bottom at 620.
            int btnStartY = CardY + (CardHeight - (ButtonHeight * 6 + ButtonGap * 5)) / 2;

            _buttons.Add(new Button(new Rectangle(btnStartX, btnStartY, ButtonWidth, ButtonHeight), "PLAY NOW", onPlay, 20));
            _buttons.Add(new Button(new Rectangle(btnStartX, btnStartY + (ButtonHeight + ButtonGap), ButtonWidth, ButtonHeight), "GAME MODES", onModes, 18));
            _buttons.Add(new Button(new Rectangle(btnStartX, btnStartY + (ButtonHeight + ButtonGap) * 2, ButtonWidth, ButtonHeight), "HOW TO PLAY", onHowToPlay, 18));
            _buttons.Add(new Button(new Rectangle(btnStartX, btnStartY + (ButtonHeight + ButtonGap) * 3, ButtonWidth, ButtonHeight), "HIGH SCORES", onHighScores, 18));
            _buttons.Add(new Button(new Rectangle(btnStartX, btnStartY + (ButtonHeight + ButtonGap) * 4, ButtonWidth, ButtonHeight), "SETTINGS", onSettings, 18));
            _buttons.Add(new Button(new Rectangle(btnStartX, btnStartY + (ButtonHeight + ButtonGap) * 5, ButtonWidth, ButtonHeight), "EXIT GAME", onQuit, 18));

            // Generate floating pieces
            var types = new[] {
                TetrominoType.I, TetrominoType.J, TetrominoType.L,
                TetrominoType.O, TetrominoType.S, TetrominoType.T, TetrominoType.Z
            };

            // Fourteen pieces take their type from i modulo 7, so each type appears exactly twice.
            // Horizontal speed is −15 to 15 px/s and vertical speed 15 to 50 px/s, so every piece
            // moves down. Spin is −0.4 to 0.4 rad/s, block size 16 to 30 px and opacity 0.2 to
            // 0.45.
            for (int i = 0; i < 14; i++)
            {
                _floatingPieces.Add(new FloatingPiece
                {
                    Position = new Vector2(_random.Next(Game.WindowWidth), _random.Next(Game.WindowHeight)),
                    Velocity = new Vector2((float)(_random.NextDouble() * 30 - 15), (float)(15.0 + _random.NextDouble() * 35)),
                    RotationAngle = (float)(_random.NextDouble() * Math.PI * 2),
                    AngularVelocity = (float)(_random.NextDouble() * 0.8 - 0.4),
                    Type = types[i % types.Length],
                    Scale = (float)(16 + _random.NextDouble() * 14),
                    Alpha = (float)(0.2 + _random.NextDouble() * 0.25)
                });
            }
        }

        public void Update(float dt, Vector2 mousePos, bool mousePressed, AudioManager audio)
        {
            _glowTimer += dt;

            // Update floating pieces
            for (int i = 0; i < _floatingPieces.Count; i++)
            {
                // FloatingPiece is a struct and the indexer returns a copy, so without the
                // write-back at the end of the loop body the movement would be lost.
                var piece = _floatingPieces[i];
                piece.Position += piece.Velocity * dt;
                piece.RotationAngle += piece.AngularVelocity * dt;

                // Wrap around screen
                if (piece.Position.Y > 750)
                {
                    piece.Position.Y = -50;
                    piece.Position.X = _random.Next(Game.WindowWidth);
                }
                if (piece.Position.X < -60) piece.Position.X = 1320;
                if (piece.Position.X > 1340) piece.Position.X = -40;

                _floatingPieces[i] = piece;
            }

            foreach (var button in _buttons)
            {
                button.Update(mousePos, mousePressed, audio);
            }
        }

        public void Draw(TextureManager textures)
        {
            TextureManager.DrawBackground(textures.MainMenuBackground, Game.WindowWidth, Game.WindowHeight, Color.White);
            DrawCyberGrid();
            DrawFloatingPieces();

            // Slight gradient tinting under panels
            DrawRectangleGradientV(0, 0, Game.WindowWidth, Game.WindowHeight, new Color(10, 14, 26, 90), new Color(15, 12, 35, 170));

            // Main Title
            float pulse = MathF.Sin(_glowTimer * 2.5f) * 0.15f + 0.85f;
            string title = "TETRIS  NEO";
            int titleSize = 64;
            int titleWidth = MeasureText(title, titleSize);
            int titleX = (Game.WindowWidth - titleWidth) / 2;
            int titleY = 65;

            // Drop shadow / neon glow
            Color glowCol = new(0, 220, 255, (int)(110 * pulse));
            // pulse = sin(2.5t) × 0.15 + 0.85 swings between 0.7 and 1.0 about every 2.5 s, so the
            // glow alpha runs from 77 to 110. The two offset copies are drawn first so the main
            // title covers them.
            DrawText(title, titleX - 2, titleY - 2, titleSize, glowCol);
            DrawText(title, titleX + 2, titleY + 2, titleSize, glowCol);
            DrawText(title, titleX, titleY, titleSize, ColorPalette.TextPrimary);

            // Sub-header tagline
            string tagline = "THE MODERN HIGH-PERFORMANCE ARCADE EDITION";
            int tagSize = 15;
            int tagWidth = MeasureText(tagline, tagSize);
            DrawText(tagline, (Game.WindowWidth - tagWidth) / 2, titleY + 70, tagSize, ColorPalette.TextAccent);

            // Central card glow / container background
            DrawRectangle(CardX, CardY, CardWidth, CardHeight, ColorPalette.CardBackground);
            DrawRectangleLinesEx(new Rectangle(CardX, CardY, CardWidth, CardHeight), 2f, ColorPalette.CardBorder);

            // Draw interactive buttons
            foreach (var button in _buttons)
            {
                button.Draw();
            }

            // Bottom Build Stamp
            string buildStr = "blockworks-studio  |  Raylib-cs  |  v1.0.0";
            int buildSize = 14;
            int buildW = MeasureText(buildStr, buildSize);
            DrawText(buildStr, (Game.WindowWidth - buildW) / 2, 690, buildSize, ColorPalette.TextSecondary);
        }

        private void DrawCyberGrid()
        {
            int horizon = 520;
            int width = Game.WindowWidth;
            int height = Game.WindowHeight;

            // Horizontal cyber lines with vertical perspective
            int lineY = horizon;
            while (lineY < height)
            {
                // t goes from 0 at the horizon toward 1 at the bottom, so the alpha 45 × t fades
                // lines out toward the horizon.
                float t = (float)(lineY - horizon) / (height - horizon);
                Color col = new(0, 200, 255, (int)(45 * t));
                DrawLine(0, lineY, width, lineY, col);
                // The step grows with distance below the horizon: starting at 520 the lines fall
                // at 528, 539 and 554, since the steps are 8, then (8 × 0.4 + 8) truncated to 11,
                // then 15.
                lineY += Math.Max(6, (int)((lineY - horizon) * 0.4f + 8));
            }

            // Vertical lines converging to vanishing point
            int centerX = width / 2;
            // Every line starts at the horizon centre, and the bottom ends run from x −400 in 90
            // px steps to beyond the right edge, so the fan spans the full width.
            for (int i = 0; i <= width + 800; i += 90)
            {
                Color col = new(0, 180, 255, 30);
                DrawLine(centerX, horizon, i - 400, height, col);
            }
        }

        private void DrawFloatingPieces()
        {
            foreach (var piece in _floatingPieces)
            {
                var tet = new Tetromino(piece.Type);
                var shape = tet.GetLocalShape(RotationState.Spawn);
                var baseCol = ColorPalette.GetColor(piece.Type);

                int blockSize = (int)piece.Scale;
                float cos = MathF.Cos(piece.RotationAngle);
                float sin = MathF.Sin(piece.RotationAngle);

                foreach (var pos in shape)
                {
                    // Cells are shifted by (1.5, 1.0) so rotation turns about that point, then
                    // rotated with the 2D rotation matrix and scaled by blockSize. Only each
                    // cell's corner position rotates; the squares stay axis-aligned.
                    float relCol = pos.Col - 1.5f;
                    float relRow = pos.Row - 1.0f;

                    float rotX = relCol * cos - relRow * sin;
                    float rotY = relCol * sin + relRow * cos;

                    int drawX = (int)(piece.Position.X + rotX * blockSize);
                    int drawY = (int)(piece.Position.Y + rotY * blockSize);

                    // Example: Alpha 0.3 gives a fill alpha of (int)(255 × 0.3 × 0.45) = 34 and a
                    // border alpha of 76. The blockSize − 1 size leaves a 1 px gap between
                    // unrotated neighbours.
                    Color fillCol = new(baseCol.R, baseCol.G, baseCol.B, (int)(255 * piece.Alpha * 0.45f));
                    Color borderCol = new(baseCol.R, baseCol.G, baseCol.B, (int)(255 * piece.Alpha));

                    DrawRectangle(drawX, drawY, blockSize - 1, blockSize - 1, fillCol);
                    DrawRectangleLines(drawX, drawY, blockSize - 1, blockSize - 1, borderCol);
                }
            }
        }
    }
}
