using System;
using System.IO;
using System.Numerics;
using Raylib_cs;

namespace Tetris.Rendering;

/// <summary>
/// Loads the screen backgrounds shipped in Assets beside the program. A texture that fails to load
/// stays invalid and DrawBackground skips it, so every screen still draws without its art.
/// </summary>
public sealed class TextureManager : IDisposable
{
    private static readonly string AssetsPath = Path.Combine(AppContext.BaseDirectory, "Assets");

    public Texture2D MainMenuBackground { get; private set; }
    public Texture2D HowToPlayBackground { get; private set; }
    public Texture2D InGameBackground { get; private set; }

    private bool _isDisposed;

    /// <summary>
    /// Needs an open window, because raylib creates textures in the window's graphics context.
    /// </summary>
    public void LoadTextures()
    {
        MainMenuBackground = Raylib.LoadTexture(Path.Combine(AssetsPath, "main_menu_background.png"));
        HowToPlayBackground = Raylib.LoadTexture(Path.Combine(AssetsPath, "how_to_play_background.png"));
        InGameBackground = Raylib.LoadTexture(Path.Combine(AssetsPath, "in_game_background.png"));
    }

    /// <summary>
    /// Stretches the whole texture over a width x height window, multiplied by tint.
    /// </summary>
    public static void DrawBackground(Texture2D texture, int width, int height, Color tint)
    {
        if (!Raylib.IsTextureValid(texture)) return;

        var source = new Rectangle(0, 0, texture.Width, texture.Height);
        var destination = new Rectangle(0, 0, width, height);
        Raylib.DrawTexturePro(texture, source, destination, Vector2.Zero, 0f, tint);
    }

    public void Dispose()
    {
        // Repeated Dispose calls return here and do nothing.
        if (_isDisposed) return;
        _isDisposed = true;

        foreach (Texture2D texture in new[] { MainMenuBackground, HowToPlayBackground, InGameBackground })
        {
            if (Raylib.IsTextureValid(texture))
            {
                Raylib.UnloadTexture(texture);
            }
        }
    }
}
