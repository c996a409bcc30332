/*
 * The settings screen: seven setting buttons plus a back button. Each setting button's action
 * changes GameSettings and then either reapplies the volumes and saves, or just saves. Mute
 * instead goes through AudioManager.ToggleMute. Update rewrites every button label from the
 * settings each frame, so changes made elsewhere also appear. Draw pairs labels[i] with
 * _buttons[i] by index, so the order must stay master, music, SFX, mute, ghost, shake, particles
 * in both the constructor and the labels array.
 */
using System;
using System.Collections.Generic;
using System.Numerics;
using Raylib_cs;
using Tetris.Audio;
using Tetris.Core;
using Tetris.Rendering;

namespace Tetris.UI;

public sealed class SettingsScreen
{
    private readonly GameSettings _settings;
    /// <summary>
    /// The back button is kept outside the list, so the index-based label refresh and the label
    /// pairing cover only the seven setting buttons.
    /// </summary>
    private readonly Button _backButton;
    private readonly List<Button> _buttons = new List<Button>();
    /// <summary>
    /// Held for the button callbacks. Update receives its own audio argument, which it passes on to
    /// the buttons.
    /// </summary>
    private readonly AudioManager _audio;

    public SettingsScreen(GameSettings settings, AudioManager audio, Action onBack)
    {
        _settings = settings;
        _audio = audio;

        // Button X is 340 + 600 - 170 = 770, leaving 30 px to the card's right edge at 940. The
        // first row starts at y 170, next to Draw's first label at 176.
        int cardX = 340;
        int topY = 120;
        int cardW = 600;
        int buttonWidth = 140;
        int buttonHeight = 38;
        int startY = topY + 50;
        int spacing = 50;

        // Each volume button steps its volume, applies all volumes to the audio output and saves
        // at once, so every click is saved.
        _buttons.Add(new Button(new Rectangle(cardX + cardW - 170, startY, buttonWidth, buttonHeight), GetVolumeText(_settings.MasterVolume), () =>
        {
            _settings.MasterVolume = CycleVolume(_settings.MasterVolume);
            _audio.ApplyVolumes();
            _settings.Save();
        }, 16));
        startY += spacing;

        _buttons.Add(new Button(new Rectangle(cardX + cardW - 170, startY, buttonWidth, buttonHeight), GetVolumeText(_settings.MusicVolume), () =>
        {
            _settings.MusicVolume = CycleVolume(_settings.MusicVolume);
            _audio.ApplyVolumes();
            _settings.Save();
        }, 16));
        startY += spacing;

        _buttons.Add(new Button(new Rectangle(cardX + cardW - 170, startY, buttonWidth, buttonHeight), GetVolumeText(_settings.SfxVolume), () =>
        {
            _settings.SfxVolume = CycleVolume(_settings.SfxVolume);
            _audio.ApplyVolumes();
            _settings.Save();
        }, 16));
        startY += spacing;

        _buttons.Add(new Button(new Rectangle(cardX + cardW - 170, startY, buttonWidth, buttonHeight), _settings.IsMuted ? "MUTED" : "UNMUTED", () =>
        {
            // This action does not call _settings.Save itself; the label refresh in Update reads
            // IsMuted.
            _audio.ToggleMute();
        }, 16));
        startY += spacing;

        _buttons.Add(new Button(new Rectangle(cardX + cardW - 170, startY, buttonWidth, buttonHeight), _settings.GhostPieceEnabled ? "ENABLED" : "DISABLED", () =>
        {
            _settings.GhostPieceEnabled = !_settings.GhostPieceEnabled;
            _settings.Save();
        }, 16));
        startY += spacing;

        _buttons.Add(new Button(new Rectangle(cardX + cardW - 170, startY, buttonWidth, buttonHeight), _settings.ScreenShakeEnabled ? "ENABLED" : "DISABLED", () =>
        {
            _settings.ScreenShakeEnabled = !_settings.ScreenShakeEnabled;
            _settings.Save();
        }, 16));
        startY += spacing;

        _buttons.Add(new Button(new Rectangle(cardX + cardW - 170, startY, buttonWidth, buttonHeight), _settings.ParticlesEnabled ? "ENABLED" : "DISABLED", () =>
        {
            _settings.ParticlesEnabled = !_settings.ParticlesEnabled;
            _settings.Save();
        }, 16));

        // Every change is saved when it is made, so this button only runs onBack.
        _backButton = new Button(new Rectangle(530, 620, 220, 46), "SAVE & BACK", onBack, 18);
    }

    /// <summary>
    /// Rounds to tenths, adds two tenths and wraps modulo 12. For example, 0.6 gives 6 + 2 = 8, so
    /// 0.8, and 1.0 gives (10 + 2) % 12 = 0, so the volume wraps to 0.0.
    /// </summary>
    private static float CycleVolume(float current)
    {
        int factor = (int)Math.Round(current * 10);
        return ((factor + 2) % 12) / 10.0f;
    }

    private static string GetVolumeText(float vol)
    {
        // The percentage is truncated, not rounded; 0.5 shows as "50%".
        return $"{(int)(vol * 100)}%";
    }

    public void Update(float dt, Vector2 mousePos, bool mousePressed, AudioManager audio)
    {
        // The labels are refreshed by fixed index and must follow the order the buttons were added
        // in.
        _buttons[0].Text = GetVolumeText(_settings.MasterVolume);
        _buttons[1].Text = GetVolumeText(_settings.MusicVolume);
        _buttons[2].Text = GetVolumeText(_settings.SfxVolume);
        _buttons[3].Text = _settings.IsMuted ? "MUTED" : "UNMUTED";
        _buttons[4].Text = _settings.GhostPieceEnabled ? "ENABLED" : "DISABLED";
        _buttons[5].Text = _settings.ScreenShakeEnabled ? "ENABLED" : "DISABLED";
        _buttons[6].Text = _settings.ParticlesEnabled ? "ENABLED" : "DISABLED";

        foreach (var btn in _buttons)
        {
            btn.Update(mousePos, mousePressed, audio);
        }

        _backButton.Update(mousePos, mousePressed, audio);
    }

    public void Draw(TextureManager textures)
    {
        // The menu background texture is drawn first, then a translucent dark layer over it so the
        // card and text stand out.
        TextureManager.DrawBackground(textures.MainMenuBackground, Game.WindowWidth, Game.WindowHeight, Color.White);
        Raylib.DrawRectangle(0, 0, Game.WindowWidth, Game.WindowHeight, new Color(12, 16, 28, 170));

        const string title = "SETTINGS & AUDIO";
        int titleWidth = Raylib.MeasureText(title, 34);
        Raylib.DrawText(title, (Game.WindowWidth - titleWidth) / 2, 50, 34, ColorPalette.TextPrimary);

        int cardX = 340;
        int cardY = 110;
        int cardW = 600;
        int cardH = 480;
        Raylib.DrawRectangle(cardX, cardY, cardW, cardH, ColorPalette.CardBackground);
        Raylib.DrawRectangleLines(cardX, cardY, cardW, cardH, ColorPalette.CardBorder);

        string[] labels =
        {
            "Master Volume",
            "Music Volume",
            "Sound FX Volume",
            "Mute All Audio",
            "Ghost Piece Projection",
            "Screen Shake FX",
            "Dynamic Particles"
        };

        int y = cardY + 58;
        // The 50 px row spacing matches the constructor's spacing, so each label stays beside its
        // button.
        int spacing = 50;
        for (int i = 0; i < labels.Length; i++)
        {
            Raylib.DrawText(labels[i], cardX + 35, y + 8, 18, ColorPalette.TextPrimary);
            // This pairs each label with the button at the same index; both hold seven entries.
            _buttons[i].Draw();
            y += spacing;
        }

        // The back button is drawn last, below the card, at its fixed position.
        _backButton.Draw();
    }
}
