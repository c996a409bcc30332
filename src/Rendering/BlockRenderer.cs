/*
 * Draws one board cell with Raylib as stacked rectangles: a filled square, light top and left
 * bevels, dark bottom and right bevels, a brighter center square and an outline. A flashing cell
 * is drawn as a single white square instead. The ghost variant draws a faint fill, an outline and
 * four corner squares. Both methods return at once for TetrominoType.None, and both take their
 * colors from ColorPalette.GetColor.
 */
using System;
using System.Numerics;
using Raylib_cs;
using Tetris.Models;

namespace Tetris.Rendering;

public static class BlockRenderer
{
    /// <summary>
    /// (x, y) is the cell's top-left corner and size its full width. The square is inset 1 px on
    /// every side, so a 30 px cell draws a 28 px square starting at x+1, y+1.
    /// </summary>
    public static void DrawBlock(int x, int y, int size, TetrominoType type, float alpha = 1.0f, bool isFlashing = false)
    {
        if (type == TetrominoType.None) return;

        int border = 1;
        int bx = x + border;
        int by = y + border;
        int inner = size - (border * 2);

        // A flashing cell skips the color, bevels and outline. Here alpha scales only the white
        // square's opacity, and this path does not clamp it.
        if (isFlashing)
        {
            Raylib.DrawRectangle(bx, by, inner, inner, new Color(255, 255, 255, (int)(255 * alpha)));
            return;
        }

        Color baseColor = ColorPalette.GetColor(type);
        // Alpha is clamped to 0..1 before the byte conversion. For example, the dimmed hold
        // preview passes 0.45, which gives 114.
        byte adjustedAlpha = (byte)(255 * Math.Clamp(alpha, 0f, 1f));
        Color mainColor = new Color(baseColor.R, baseColor.G, baseColor.B, adjustedAlpha);

        // Base main square
        Raylib.DrawRectangle(bx, by, inner, inner, mainColor);

        // Top-left highlight border (gives depth)
        int highlightThickness = Math.Max(2, inner / 7);
        // With the 28 px inner square of a board cell, the bevel is 28/7 = 4 px thick. With the 18
        // px square of a 20 px preview, 18/7 = 2, which is also the minimum.
        Color highlightColor = new Color(255, 255, 255, (int)(110 * alpha));
        Raylib.DrawRectangle(bx, by, inner, highlightThickness, highlightColor); // Top bevel
        Raylib.DrawRectangle(bx, by, highlightThickness, inner, highlightColor); // Left bevel

        // Bottom-right shadow edge
        Color shadowColor = new Color(0, 0, 0, (int)(110 * alpha));
        // The shadows are drawn after the highlights, so they cover the highlight at the top-right
        // and bottom-left corners.
        Raylib.DrawRectangle(bx, by + inner - highlightThickness, inner, highlightThickness, shadowColor); // Bottom bevel
        Raylib.DrawRectangle(bx + inner - highlightThickness, by, highlightThickness, inner, shadowColor); // Right bevel

        // Center inner square marker
        int innerMarker = highlightThickness + 2;
        // The marker is inset by the bevel width plus 2. A board cell gives an inset of 6 and a
        // marker of 28 - 12 = 16 px. A 20 px preview gives an inset of 4 and a marker of 10 px.
        // Markers of 2 px or less are skipped.
        int markerSize = inner - (innerMarker * 2);
        if (markerSize > 2)
        {
            // Each channel is brightened by 45 and capped at 255, so a channel of 240 becomes 255.
            Color markerColor = new Color(
                Math.Min(255, baseColor.R + 45),
                Math.Min(255, baseColor.G + 45),
                Math.Min(255, baseColor.B + 45),
                (int)(180 * alpha)
            );
            Raylib.DrawRectangle(bx + innerMarker, by + innerMarker, markerSize, markerSize, markerColor);
        }

        // Darkened outline
        Color outlineColor = new Color(15, 20, 30, (int)(180 * alpha));
        Raylib.DrawRectangleLines(bx, by, inner, inner, outlineColor);
    }

    /// <summary>
    /// The ghost is inset 2 px, so a 30 px cell gives a 26 px square with 26/6 = 4 px corners. It
    /// uses fixed alphas of 35 and 160 and takes no alpha argument.
    /// </summary>
    public static void DrawGhostBlock(int x, int y, int size, TetrominoType type)
    {
        if (type == TetrominoType.None) return;

        int border = 2;
        int bx = x + border;
        int by = y + border;
        int inner = size - (border * 2);

        Color baseColor = ColorPalette.GetColor(type);
        
        // Semi-transparent box
        Color faintFill = new Color(baseColor.R, baseColor.G, baseColor.B, (byte)35);
        Raylib.DrawRectangle(bx, by, inner, inner, faintFill);

        // Outline
        Color borderGlow = new Color(baseColor.R, baseColor.G, baseColor.B, (byte)160);
        Raylib.DrawRectangleLines(bx, by, inner, inner, borderGlow);

        // Corner markers
        int cornerSize = Math.Max(2, inner / 6);
        Raylib.DrawRectangle(bx, by, cornerSize, cornerSize, borderGlow); // Top Left
        Raylib.DrawRectangle(bx + inner - cornerSize, by, cornerSize, cornerSize, borderGlow); // Top Right
        Raylib.DrawRectangle(bx, by + inner - cornerSize, cornerSize, cornerSize, borderGlow); // Bottom Left
        Raylib.DrawRectangle(bx + inner - cornerSize, by + inner - cornerSize, cornerSize, cornerSize, borderGlow); // Bottom Right
    }
}
