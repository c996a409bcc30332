/*
 * The pause menu. The constructor lays out four stacked buttons in a 380x400 card centered in the
 * window and wires each one to a callback. Update handles the keyboard first: Escape or P resumes
 * and M returns to the main menu. Each plays a click and then returns, so the buttons are not
 * updated that frame. Otherwise the mouse state goes to every button. Draw dims the whole window
 * and draws the card, titles, buttons and a hint line. Draw recomputes the card position with the
 * same numbers as the constructor, so the two must change together.
 */
using System;
using System.Collections.Generic;
using System.Numerics;
using Raylib_cs;
using Tetris.Audio;
using Tetris.Core;
using Tetris.Rendering;

namespace Tetris.UI;

public sealed class PauseOverlay
{
    private readonly List<Button> _buttons = new List<Button>();
    /// <summary>
    /// Only the resume and main-menu callbacks are stored, because the keyboard shortcuts call them
    /// directly. Restart and settings are reached only through their buttons.
    /// </summary>
    private readonly Action _onResume;
    private readonly Action _onMainMenu;

    public PauseOverlay(Action onResume, Action onRestart, Action onSettings, Action onMainMenu)
    {
        _onResume = onResume;
        _onMainMenu = onMainMenu;

        int cardWidth = 380;
        int cardHeight = 400;
        int cardX = (Game.WindowWidth - cardWidth) / 2;
        int cardY = (Game.WindowHeight - cardHeight) / 2;

        int btnWidth = 280;
        int btnHeight = 46;
        // With a 46 px height and 14 px spacing, the buttons start at cardY+95, +155, +215 and
        // +275. The last one ends at cardY+321, above the hint at cardY+374.
        int startBtnY = cardY + 95;
        int spacing = 14;

        // The buttons are 280 px wide in a 380 px card, so each one starts 50 px in from the
        // card's left edge.
        int btnX = cardX + (cardWidth - btnWidth) / 2;

        _buttons.Add(new Button(new Rectangle(btnX, startBtnY, btnWidth, btnHeight), "RESUME GAME", onResume, 18));
        _buttons.Add(new Button(new Rectangle(btnX, startBtnY + (btnHeight + spacing) * 1, btnWidth, btnHeight), "RESTART SESSION", onRestart, 18));
        _buttons.Add(new Button(new Rectangle(btnX, startBtnY + (btnHeight + spacing) * 2, btnWidth, btnHeight), "SETTINGS", onSettings, 18));
        _buttons.Add(new Button(new Rectangle(btnX, startBtnY + (btnHeight + spacing) * 3, btnWidth, btnHeight), "RETURN TO MAIN MENU", onMainMenu, 18));
    }

    public void Update(float dt, Vector2 mousePos, bool mousePressed, AudioManager audio)
    {
        // The click is played here because the shortcut bypasses the button, which would otherwise
        // play it.
        if (Raylib.IsKeyPressed(KeyboardKey.Escape) || Raylib.IsKeyPressed(KeyboardKey.P))
        {
            audio.PlaySound(SoundEffectType.ButtonClick);
            _onResume();
            return;
        }
        if (Raylib.IsKeyPressed(KeyboardKey.M))
        {
            audio.PlaySound(SoundEffectType.ButtonClick);
            _onMainMenu();
            return;
        }

        foreach (var btn in _buttons)
        {
            btn.Update(mousePos, mousePressed, audio);
        }
    }

    public void Draw()
    {
        // A full-window translucent layer dims whatever was drawn before it this frame.
        Raylib.DrawRectangle(0, 0, Game.WindowWidth, Game.WindowHeight, new Color(10, 14, 25, 215));

        // These values must match the constructor, or the card will not line up with the buttons.
        int cardWidth = 380;
        int cardHeight = 400;
        int cardX = (Game.WindowWidth - cardWidth) / 2;
        int cardY = (Game.WindowHeight - cardHeight) / 2;

        Raylib.DrawRectangle(cardX, cardY, cardWidth, cardHeight, ColorPalette.CardBackground);
        Raylib.DrawRectangleLinesEx(new Rectangle(cardX, cardY, cardWidth, cardHeight), 2.0f, ColorPalette.BoardGlow);

        const string title = "GAME PAUSED";
        int titleFont = 28;
        // Each text line is centered by measuring its width at the font size it is drawn with.
        int titleW = Raylib.MeasureText(title, titleFont);
        Raylib.DrawText(title, cardX + (cardWidth - titleW) / 2, cardY + 28, titleFont, ColorPalette.TextPrimary);

        const string sub = "SESSION PROGRESS FROZEN";
        int subFont = 13;
        int subW = Raylib.MeasureText(sub, subFont);
        Raylib.DrawText(sub, cardX + (cardWidth - subW) / 2, cardY + 62, subFont, ColorPalette.TextAccent);

        foreach (var btn in _buttons)
        {
            btn.Draw();
        }

        const string hint = "Esc / P : Resume   |   M : Main Menu";
        int hintFont = 12;
        int hintW = Raylib.MeasureText(hint, hintFont);
        Raylib.DrawText(hint, cardX + (cardWidth - hintW) / 2, cardY + cardHeight - 26, hintFont, ColorPalette.TextSecondary);
    }
}
