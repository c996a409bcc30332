using System;
using System.Numerics;
using Raylib_cs;
using static Raylib_cs.Raylib;
using Tetris.Rendering;
using Tetris.Audio;

namespace Tetris.UI
{
    /// <summary>
    /// Interactive primitive button with audio feedback and dynamic glowing borders.
    /// </summary>
    public sealed class Button
    {
        public Rectangle Bounds { get; set; }
        public string Text { get; set; }
        public int FontSize { get; set; }
        public Action? OnClick { get; set; }

        public bool IsHovered { get; private set; }
        /// <summary>
        /// Holds the previous frame's hover state, so the hover sound plays once per pointer entry
        /// and not every frame.
        /// </summary>
        private bool _wasHovered;

        public Button(Rectangle bounds, string text, Action? onClick = null, int fontSize = 20)
        {
            Bounds = bounds;
            Text = text;
            OnClick = onClick;
            FontSize = fontSize;
        }

        /// <summary>
        /// Updates hover states and handles click triggers.
        /// </summary>
        public void Update(Vector2 mousePos, bool mousePressed, AudioManager? audio = null)
        {
            // Hover is only refreshed here; Draw uses whatever the last Update computed.
            IsHovered = CheckCollisionPointRec(mousePos, Bounds);

            // Hover sound trigger (only once when pointer enters)
            if (IsHovered && !_wasHovered)
            {
                audio?.PlaySound(SoundEffectType.ButtonHover);
            }
            _wasHovered = IsHovered;

            // Click event
            if (IsHovered && mousePressed)
            {
                // Fires on every call where mousePressed is true while hovered; the caller decides
                // whether that means a press edge. The sound plays before the callback runs.
                audio?.PlaySound(SoundEffectType.ButtonClick);
                OnClick?.Invoke();
            }
        }

        /// <summary>
        /// Draws the button panel with hover glow outlines.
        /// </summary>
        public void Draw()
        {
            Color bgColor = IsHovered ? ColorPalette.ButtonHover : ColorPalette.ButtonNormal;
            Color borderColor = IsHovered ? ColorPalette.TextAccent : ColorPalette.CardBorder;

            // Draw panel fill
            DrawRectangleRec(Bounds, bgColor);

            // Draw glossy shadow/glow effect if hovered
            if (IsHovered)
            {
                // The outline sits 2px outside the bounds: a 320x44 button gets a 324x48 ring.
                DrawRectangleLinesEx(new Rectangle(Bounds.X - 2, Bounds.Y - 2, Bounds.Width + 4, Bounds.Height + 4), 2f, ColorPalette.BoardGlow);
            }

            // Border frame
            DrawRectangleLinesEx(Bounds, IsHovered ? 2f : 1f, borderColor);

            // Text alignment
            int textWidth = MeasureText(Text, FontSize);
            // Example: width 320 and text 100 wide give tx = X + 110. Text wider than the button
            // gives a negative offset and spills left.
            int tx = (int)(Bounds.X + (Bounds.Width - textWidth) / 2);
            // FontSize stands in for the text height.
            int ty = (int)(Bounds.Y + (Bounds.Height - FontSize) / 2);

            Color textColor = IsHovered ? ColorPalette.TextAccent : ColorPalette.TextPrimary;
            DrawText(Text, tx, ty, FontSize, textColor);
        }
    }
}
