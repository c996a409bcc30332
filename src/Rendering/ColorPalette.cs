/*
 * Fixed RGBA colors used by the renderers and UI, plus a lookup from piece type to color. The
 * colors are static readonly Raylib values that all callers share. GetColor returns fully
 * transparent black for None or any other unlisted type, so drawing with that color leaves nothing
 * visible. GetGhostColor reuses a piece's RGB values with a fixed lower alpha.
 */
using Raylib_cs;
using Tetris.Models;

namespace Tetris.Rendering;

/// <summary>
/// Centralized color values for pieces, board, cards, text and buttons.
/// </summary>
public static class ColorPalette
{
    /// <summary>
    /// Used only by GetGhostColor. BlockRenderer.DrawGhostBlock uses its own fixed alphas instead.
    /// </summary>
    public const byte GhostAlpha = 70;

    // Piece colors
    public static readonly Color ColorI = new Color(0, 240, 245, 255);    // Cyan
    public static readonly Color ColorJ = new Color(35, 100, 255, 255);   // Royal Blue
    public static readonly Color ColorL = new Color(255, 140, 10, 255);   // Sleek Orange
    public static readonly Color ColorO = new Color(255, 225, 25, 255);   // Vibrant Gold
    public static readonly Color ColorS = new Color(25, 235, 70, 255);    // Emerald Green
    public static readonly Color ColorT = new Color(180, 45, 255, 255);   // Sleek Violet
    public static readonly Color ColorZ = new Color(255, 40, 70, 255);    // Crimson Red

    /// <summary>
    /// Board and card colors have alpha below 255, so whatever was drawn behind them partly shows
    /// through.
    /// </summary>
    public static readonly Color BoardBackground = new Color(10, 14, 24, 230);
    public static readonly Color BoardGridLines = new Color(45, 58, 85, 90);
    public static readonly Color BoardBorder = new Color(80, 140, 240, 220);
    public static readonly Color BoardGlow = new Color(0, 200, 255, 60);

    public static readonly Color CardBackground = new Color(16, 22, 38, 220);
    public static readonly Color CardBorder = new Color(60, 95, 155, 180);
    public static readonly Color CardHeader = new Color(35, 50, 85, 230);

    public static readonly Color TextPrimary = new Color(245, 250, 255, 255);
    public static readonly Color TextSecondary = new Color(150, 175, 210, 255);
    public static readonly Color TextAccent = new Color(0, 230, 255, 255);
    public static readonly Color TextGold = new Color(255, 215, 0, 255);

    public static readonly Color ButtonNormal = new Color(28, 38, 64, 230);
    public static readonly Color ButtonHover = new Color(45, 70, 125, 245);
    public static readonly Color ButtonActive = new Color(65, 100, 180, 255);

    /// <summary>
    /// The discard arm covers None, so a cell with no piece draws as fully transparent.
    /// </summary>
    public static Color GetColor(TetrominoType type) => type switch
    {
        TetrominoType.I => ColorI,
        TetrominoType.J => ColorJ,
        TetrominoType.L => ColorL,
        TetrominoType.O => ColorO,
        TetrominoType.S => ColorS,
        TetrominoType.T => ColorT,
        TetrominoType.Z => ColorZ,
        _ => new Color(0, 0, 0, 0)
    };

    /// <summary>
    /// This keeps the piece's RGB values and sets the alpha to 70, about 27% opacity.
    /// </summary>
    public static Color GetGhostColor(TetrominoType type)
    {
        Color baseColor = GetColor(type);
        return new Color(baseColor.R, baseColor.G, baseColor.B, GhostAlpha);
    }
}
