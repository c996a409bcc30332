/*
 * Runs the window, the main loop and a state machine in which `_state` picks the screen that is
 * updated and drawn each frame. Menu screens and overlays get callbacks that set `_state` or call
 * `StartGame`, so navigation happens inside their `Update` calls. During play, `UpdatePlaying`
 * reads input and moves, rotates and drops the active piece against `_board` under gravity and a
 * lock delay. `LockActivePiece` scores the lock, freezes play for a short line-clear animation and
 * spawns the next piece. `TriggerGameOver` records results through `HighScoreManager`. `Run` opens
 * the window and loads textures before looping, and `Dispose` frees textures and audio and closes
 * the window.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Numerics;
using Raylib_cs;

using Tetris.Models;
using Tetris.Rendering;
using Tetris.Audio;
using Tetris.UI;

namespace Tetris.Core;

public sealed class Game : IDisposable
{
    public const int WindowWidth = 1280;
    public const int WindowHeight = 720;
    public const string WindowTitle = "Tetris Neo";

    private readonly GameSettings _settings;
    private readonly HighScoreManager _highScores;
    private readonly InputManager _input;
    private readonly ScoreManager _score = new();
    private readonly Board _board = new();
    private readonly BagRandomizer _randomizer = new();
    private readonly TextureManager _textures = new();
    private readonly BoardRenderer _boardRenderer = new();
    private readonly AudioManager _audio;
    private readonly ScreenShake _screenShake = new();
    private readonly FloatingTextSystem _floatingText = new();
    private readonly ParticleSystem _particles;

    // Game State
    private GameState _state;
    /// <summary>
    /// Mode of the current or most recent run; Retry, Restart and the R key all start a new run
    /// with this same mode.
    /// </summary>
    private GameMode _mode;
    /// <summary>
    /// Where SAVE & BACK returns, so Settings opened from the pause card goes back to the paused
    /// run.
    /// </summary>
    private GameState _settingsReturnState = GameState.MainMenu;

    // Active Tetromino gameplay state
    private Tetromino? _activePiece;
    /// <summary>
    /// `TetrominoType.None` marks an empty hold slot; it is also the state after each `StartGame`.
    /// </summary>
    private TetrominoType _holdPiece = TetrominoType.None;
    /// <summary>
    /// Cleared when a hold is used and set again only in `LockActivePiece`, so each piece can be
    /// held at most once.
    /// </summary>
    private bool _canHold = true;

    /// <summary>
    /// Seconds since the last gravity step; set to zero on every step and on every spawn.
    /// </summary>
    private float _gravityTimer;
    /// <summary>
    /// Seconds the piece has rested with a blocked cell below it; the piece locks once this reaches
    /// `MaxLockDelay`.
    /// </summary>
    private float _lockTimer;
    private const float MaxLockDelay = 0.5f; // 500ms relock delay
    /// <summary>
    /// Budget of lock-timer resets from moves and rotations for the current piece; restored to 15
    /// on spawn, hold and new run.
    /// </summary>
    private int _lockResetsRemaining = 15;

    // Game time tracking
    private float _gameTime;
    /// <summary>
    /// Both are set by `TriggerGameOver` and only read when drawing the game-over overlay.
    /// </summary>
    private bool _isNewRecord;
    private bool _completedSuccessfully;

    // Line clear animation state
    private List<int>? _clearingLines;
    /// <summary>
    /// Counts down from `LineClearDuration` while `_clearingLines` is non-null; the renderer
    /// receives both values during the animation.
    /// </summary>
    private float _lineClearTimer;
    private const float LineClearDuration = 0.25f;

    // Menu Screens & Overlays
    private readonly MainMenuScreen _mainMenuScreen;
    private readonly ModeSelectScreen _modeSelectScreen;
    private readonly HowToPlayScreen _howToPlayScreen;
    private readonly HighScoresScreen _highScoresScreen;
    private readonly SettingsScreen _settingsScreen;
    private readonly PauseOverlay _pauseOverlay;
    private readonly GameOverOverlay _gameOverOverlay;

    // HUD Buttons
    private readonly Button _inGamePauseButton;
    private readonly Button _inGameMainMenuButton;

    // Main loop exit signal
    private bool _shouldQuit;

    /// <summary>
    /// Settings and high scores are loaded from disk here. The callbacks below only change fields,
    /// and they run from within a screen's `Update`, so the new `_state` is handled from the next
    /// frame on.
    /// </summary>
    public Game()
    {
        _settings = GameSettings.Load();
        _highScores = HighScoreManager.Load();
        _input = new InputManager(_settings);
        _audio = new AudioManager(_settings);
        _particles = new ParticleSystem(WindowWidth, WindowHeight);

        // Play skips mode selection and always starts Marathon.
        _mainMenuScreen = new MainMenuScreen(
            onPlay: () => StartGame(GameMode.Marathon),
            onModes: () => _state = GameState.ModeSelect,
            onHowToPlay: () => _state = GameState.HowToPlay,
            onHighScores: () => _state = GameState.HighScores,
            onSettings: () => { _settingsReturnState = GameState.MainMenu; _state = GameState.Settings; },
            onQuit: () => _shouldQuit = true);

        _modeSelectScreen = new ModeSelectScreen(
            onSelectMode: (mode) => StartGame(mode),
            onBack: () => _state = GameState.MainMenu);

        _howToPlayScreen = new HowToPlayScreen(
            onBack: () => _state = GameState.MainMenu);

        _highScoresScreen = new HighScoresScreen(
            onBack: () => _state = GameState.MainMenu);

        _settingsScreen = new SettingsScreen(
            _settings,
            _audio,
            onBack: () => _state = _settingsReturnState);

        // Main Menu only switches state; the paused run's board and score stay as they are until
        // the next `StartGame` resets them.
        _pauseOverlay = new PauseOverlay(
            onResume: () => _state = GameState.Playing,
            onRestart: () => StartGame(_mode),
            onSettings: () => { _settingsReturnState = GameState.Paused; _state = GameState.Settings; },
            onMainMenu: () => _state = GameState.MainMenu);

        _gameOverOverlay = new GameOverOverlay(
            onRetry: () => StartGame(_mode),
            onModes: () => _state = GameState.ModeSelect,
            onMainMenu: () => _state = GameState.MainMenu);

        // Rectangles are in window pixels. These buttons are polled only in `UpdatePlaying`, so
        // they react only while a run is being played.
        _inGamePauseButton = new Button(
            new Rectangle(280, 545, 160, 36),
            "PAUSE",
            () => _state = GameState.Paused,
            fontSize: 16);

        _inGameMainMenuButton = new Button(
            new Rectangle(280, 590, 160, 36),
            "MAIN MENU",
            () => _state = GameState.MainMenu,
            fontSize: 16);
    }

    /// <summary>
    /// Blocks until the loop ends, so the caller should dispose the game afterwards to release
    /// textures, audio and the window.
    /// </summary>
    public void Run()
    {
        Raylib.SetTraceLogLevel(TraceLogLevel.Warning);
        Raylib.SetConfigFlags(ConfigFlags.VSyncHint | ConfigFlags.Msaa4xHint);
        // The window must exist before `LoadTextures`, because raylib can only create GPU textures
        // once its graphics context is up.
        Raylib.InitWindow(WindowWidth, WindowHeight, WindowTitle);
        // Esc pauses and resumes, so it must not be raylib's exit key.
        Raylib.SetExitKey(KeyboardKey.Null);
        Raylib.SetTargetFPS(60);

        _textures.LoadTextures();

        // The loop ends on a window-close request or on Quit from the main menu. Dispose then runs
        // Close once.
        while (!Raylib.WindowShouldClose() && !_shouldQuit)
        {
            // Seconds since the previous frame, as measured by raylib.
            float deltaTime = Raylib.GetFrameTime();

            // Cap delta time to 100ms to avoid instant drops after long frames
            if (deltaTime > 0.1f)
                deltaTime = 0.1f;

            // `Update` runs before `Draw`, so a state change caused by a click shows in the same
            // frame.
            Update(deltaTime);
            Draw();
        }
    }

    /// <summary>
    /// Resets every per-run field before spawning, so the first piece comes from a reset randomizer
    /// onto an empty board. `_state` becomes `Playing` last, after `SpawnNextPiece`.
    /// </summary>
    private void StartGame(GameMode mode)
    {
        _mode = mode;
        _score.Reset(1);
        _board.Clear();
        _randomizer.Reset();
        _holdPiece = TetrominoType.None;
        _canHold = true;
        _gameTime = 0f;
        _gravityTimer = 0f;
        _lockTimer = 0f;
        _lockResetsRemaining = 15;
        _clearingLines = null;
        _particles.Clear();
        _floatingText.Clear();
        _isNewRecord = false;
        _completedSuccessfully = false;

        SpawnNextPiece();
        _state = GameState.Playing;
    }

    /// <summary>
    /// Audio and the effect systems advance in every state, so shakes, particles and floating text
    /// keep fading behind the pause and game-over overlays. The mouse is sampled once here and
    /// passed to whichever screen is active.
    /// </summary>
    private void Update(float dt)
    {
        _audio.Update();

        Vector2 mousePos = Raylib.GetMousePosition();
        bool mouseClicked = Raylib.IsMouseButtonPressed(MouseButton.Left);

        switch (_state)
        {
            case GameState.MainMenu:
                _mainMenuScreen.Update(dt, mousePos, mouseClicked, _audio);
                break;

            case GameState.ModeSelect:
                _modeSelectScreen.Update(dt, mousePos, mouseClicked, _audio);
                break;

            case GameState.HowToPlay:
                _howToPlayScreen.Update(dt, mousePos, mouseClicked, _audio);
                break;

            case GameState.HighScores:
                _highScoresScreen.Update(dt, mousePos, mouseClicked, _audio);
                break;

            case GameState.Settings:
                _settingsScreen.Update(dt, mousePos, mouseClicked, _audio);
                break;

            case GameState.Playing:
                UpdatePlaying(dt);
                break;

            case GameState.Paused:
                _pauseOverlay.Update(dt, mousePos, mouseClicked, _audio);
                // The pause key also resumes, working alongside the overlay's Resume button.
                if (_input.ShouldPause())
                {
                    _state = GameState.Playing;
                }
                break;

            case GameState.GameOver:
                _gameOverOverlay.Update(dt, mousePos, mouseClicked, _audio);
                // R restarts straight from the game-over screen with the same mode.
                if (_input.ShouldRestart())
                {
                    StartGame(_mode);
                }
                break;
        }

        // Particles & Camera Effects
        if (_settings.ParticlesEnabled)
        {
            _particles.Update(dt, WindowWidth, WindowHeight);
        }
        _screenShake.Update(dt);
        _floatingText.Update(dt);
    }

    /// <summary>
    /// The steps run in this order each frame: HUD buttons, pause, restart, clock, line-clear
    /// freeze, hold, then movement, rotation, hard drop, gravity and lock. An early `return` skips
    /// every later step for that frame.
    /// </summary>
    private void UpdatePlaying(float dt)
    {
        Vector2 mousePos = Raylib.GetMousePosition();
        bool mouseClicked = Raylib.IsMouseButtonPressed(MouseButton.Left);

        _inGamePauseButton.Update(mousePos, mouseClicked, _audio);
        _inGameMainMenuButton.Update(mousePos, mouseClicked, _audio);

        // A HUD button may have just changed the state to Paused or MainMenu; stopping here keeps
        // that frame from also moving the piece.
        if (_state != GameState.Playing) return;

        if (_input.ShouldPause())
        {
            _audio.PlaySound(SoundEffectType.ButtonClick);
            _state = GameState.Paused;
            return;
        }

        if (_input.ShouldRestart())
        {
            StartGame(_mode);
            return;
        }

        // The clock runs only in this method after the pause and restart checks, so it leaves out
        // time spent paused or in menus. It does include line-clear animation frames.
        _gameTime += dt;

        // Ultra (2 min) rule: mode ends automatically exactly after 120 seconds of active play
        if (_mode == GameMode.Ultra2Min && _gameTime >= 120f)
        {
            TriggerGameOver(success: true); // Ultra completion counts as surviving the timer
            return;
        }

        // Handle line clear animation state
        if (_clearingLines != null)
        {
            // When the timer runs out, the rows are removed and the next piece spawns. Input is
            // not read while frozen, so the repeat timers in `InputManager` also stand still.
            _lineClearTimer -= dt;
            if (_lineClearTimer <= 0f)
            {
                _board.ClearLines(_clearingLines);
                _clearingLines = null;
                SpawnNextPiece();
            }
            return; // Freeze logic updates during line clear visual animation
        }

        if (_activePiece == null) return;

        // Must run before the `Should*` queries below, because horizontal auto-repeat reads the
        // timers this call advances.
        _input.Update(dt);

        // Hold (Swap with Hold slot)
        if (_input.ShouldHold() && _canHold)
        {
            _canHold = false;
            TetrominoType current = _activePiece.Type;

            // Empty slot: the current type is stored and a fresh piece comes from the randomizer,
            // with its own spawn check.
            if (_holdPiece == TetrominoType.None)
            {
                _holdPiece = current;
                SpawnNextPiece();
            }
            else
            {
                TetrominoType held = _holdPiece;
                _holdPiece = current;
                // The held piece comes back as a new `Tetromino` built from its type alone. Its
                // old position and rotation are not kept.
                var heldPiece = new Tetromino(held);
                // Same top-out rule as SpawnNextPiece: a held piece that cannot be placed ends the
                // run.
                if (!_board.CanPlace(heldPiece))
                {
                    TriggerGameOver(success: false);
                    return;
                }
                _activePiece = heldPiece;
            }

            _audio.PlaySound(SoundEffectType.Hold);
            // Hold counts as a new piece for locking purposes, so both the timer and the reset
            // budget are restored.
            _lockTimer = 0f;
            _lockResetsRemaining = 15;
            return; // Handled hold action in this frame
        }

        // Horizontal movement
        if (_input.ShouldMoveLeft())
        {
            // Offsets are (row, col), so (0, -1) is one column left. When both directions are
            // reported, left wins.
            TryMove(new Position(0, -1));
        }
        else if (_input.ShouldMoveRight())
        {
            TryMove(new Position(0, 1));
        }

        // Rotation
        if (_input.ShouldRotateClockwise())
        {
            // Rotation is checked after movement in the same frame, so a piece can shift and
            // rotate on one frame.
            TryRotate(clockwise: true);
        }
        else if (_input.ShouldRotateCounterClockwise())
        {
            TryRotate(clockwise: false);
        }

        // Hard Drop (instant lock)
        if (_input.ShouldHardDrop())
        {
            PerformHardDrop();
            // The hard drop has already locked the piece, so gravity and the lock check must not
            // run on it again.
            return;
        }

        // Soft Drop (accelerated gravity)
        bool isSoftDropping = _input.ShouldSoftDrop();
        float gravityInterval = _score.GetGravityInterval();
        if (isSoftDropping)
        {
            // Soft drop divides the level interval by 20 and caps it at 0.04 s. For example, 1.0 s
            // becomes min(0.04, 0.05) = 0.04 s, and 0.5 s becomes 0.025 s.
            gravityInterval = Math.Min(0.04f, gravityInterval / 20.0f);
        }

        // Apply gravity ticks
        _gravityTimer += dt;
        // The timer is set to zero rather than reduced by the interval, so the piece falls at most
        // one row per frame, even when the interval is shorter than a frame.
        if (_gravityTimer >= gravityInterval)
        {
            _gravityTimer = 0f;

            // Try dropping one row
            var testPos = _activePiece.Position;
            testPos.Row += 1;

            if (_board.IsValidPosition(_activePiece, testPos, _activePiece.Rotation))
            {
                _activePiece.Position = testPos;
                _activePiece.LastMoveWasRotation = false;

                // Award soft drop score for manual Down key holds
                if (isSoftDropping)
                {
                    // One soft-drop point is added for each row actually fallen while the drop key
                    // is held.
                    _score.AddSoftDropPoints(1);
                    _audio.PlaySound(SoundEffectType.SoftDrop);
                }

                // Reset lock timer since piece fell to a lower row
                _lockTimer = 0f;
            }
        }

        // Handle ground piece locking (lock delay)
        var probePos = _activePiece.Position;
        probePos.Row += 1;
        if (!_board.IsValidPosition(_activePiece, probePos, _activePiece.Rotation))
        {
            _lockTimer += dt;
            if (_lockTimer >= MaxLockDelay)
            {
                LockActivePiece();
            }
        }
        else
        {
            _lockTimer = 0f;
        }
    }

    /// <summary>
    /// A blocked move changes nothing: no sound plays and the lock-reset budget is not spent.
    /// </summary>
    private void TryMove(Position offset)
    {
        if (_activePiece == null) return;

        var newPos = _activePiece.Position + offset;
        if (_board.IsValidPosition(_activePiece, newPos, _activePiece.Rotation))
        {
            _activePiece.Position = newPos;
            _activePiece.LastMoveWasRotation = false;
            _audio.PlaySound(SoundEffectType.Move);
            ResetLockTimerOnManeuver();
        }
    }

    /// <summary>
    /// Kick offsets from `WallKicks` are tried in order, and the first position valid in the target
    /// rotation wins. If none fits, the piece stays as it was.
    /// </summary>
    private void TryRotate(bool clockwise)
    {
        if (_activePiece == null) return;

        var currentRotation = _activePiece.Rotation;
        var targetRotation = clockwise ? currentRotation.RotateClockwise() : currentRotation.RotateCounterClockwise();

        var kickOffsets = WallKicks.GetKickOffsets(_activePiece.Type, currentRotation, targetRotation);

        for (int i = 0; i < kickOffsets.Length; i++)
        {
            var testPos = _activePiece.Position + kickOffsets[i];
            if (_board.IsValidPosition(_activePiece, testPos, targetRotation))
            {
                _activePiece.Position = testPos;
                _activePiece.Rotation = targetRotation;
                _activePiece.LastMoveWasRotation = true;
                // True only when the fifth offset (index 4) was the one that fit. It stays false
                // for every other successful kick.
                _activePiece.LastRotationUsedSpecialKick = (i == 4);

                _audio.PlaySound(SoundEffectType.Rotate);
                ResetLockTimerOnManeuver();
                return;
            }
        }
    }

    /// <summary>
    /// For example, after 15 successful moves or rotations on the ground, the 16th no longer resets
    /// the timer, so the piece locks 0.5 s after landing.
    /// </summary>
    private void ResetLockTimerOnManeuver()
    {
        if (_lockResetsRemaining > 0)
        {
            _lockTimer = 0f;
            _lockResetsRemaining--;
        }
    }

    /// <summary>
    /// The piece jumps straight to the ghost landing row. That distance sets both the hard-drop
    /// points and the row the sparks use, and the piece is then locked at once.
    /// </summary>
    private void PerformHardDrop()
    {
        if (_activePiece == null) return;

        int dropDist = _board.CalculateGhostDropDistance(_activePiece);
        _activePiece.Position = new Position(_activePiece.Position.Row + dropDist, _activePiece.Position.Col);

        _score.AddHardDropPoints(dropDist);
        if (_settings.ScreenShakeEnabled)
        {
            _screenShake.AddTrauma(0.24f);
        }
        if (_settings.ParticlesEnabled)
        {
            // Only the piece's horizontal span and its lowest row are needed to place the spark
            // line.
            var blocks = _activePiece.GetCurrentBlockPositions();
            int maxR = blocks.Max(b => b.Row);
            int minC = blocks.Min(b => b.Col);
            int maxC = blocks.Max(b => b.Col);

            // Board cells map to pixels as 30-px cells, with the board's left edge at x=490 and
            // row 2 at y=60. For columns 3..5 and bottom row 21: leftX=580, rightX=670,
            // bottomY=660 (the bottom of the lowest block).
            float leftX = BoardRenderer.BoardLeftX + (minC * BoardRenderer.CellSize);
            float rightX = BoardRenderer.BoardLeftX + ((maxC + 1) * BoardRenderer.CellSize);
            float bottomY = BoardRenderer.BoardTopY + ((maxR - Board.BufferRows + 1) * BoardRenderer.CellSize);

            _particles.SpawnHardDropSparks(leftX, rightX, bottomY, ColorPalette.GetColor(_activePiece.Type));
        }
        _audio.PlaySound(SoundEffectType.HardDrop);
        LockActivePiece();
    }

    /// <summary>
    /// T-spin status is worked out before the piece's cells are written into the board. The level
    /// is captured before `RegisterClear` so a level-up can be detected afterwards.
    /// </summary>
    private void LockActivePiece()
    {
        if (_activePiece == null) return;

        bool wasTSpin = _board.CheckTSpin(_activePiece, out bool isMini);
        _board.LockTetromino(_activePiece);

        var linesToClear = _board.FindFullLines();
        int clearedCount = linesToClear.Count;
        int oldLevel = _score.Level;

        if (clearedCount > 0)
        {
            bool isPerfectClear = _board.IsBoardEmpty();
            _score.RegisterClear(clearedCount, wasTSpin, isMini, isPerfectClear);
            // Full rows stay on the board until the animation timer in `UpdatePlaying` runs out.
            // The next piece is spawned there, not here.
            _clearingLines = linesToClear;
            _lineClearTimer = LineClearDuration;

            // Trigger screen shake and particle explosions for line clears
            if (_settings.ScreenShakeEnabled)
            {
                // For example, a four-line clear gives 0.25 + 0.6 = 0.85 trauma, and a two-line
                // T-spin gives 0.25 + 0.3 + 0.2 = 0.75.
                float trauma = LineClearDuration + (clearedCount * 0.15f);
                if (wasTSpin) trauma += 0.2f;
                _screenShake.AddTrauma(trauma);
            }
            if (_settings.ParticlesEnabled)
            {
                foreach (int clearedRow in linesToClear)
                {
                    // Y of the row's vertical center. Row 21 gives 60 + (21 - 2 + 0.5) * 30 = 645
                    // under the mapping described above.
                    float ly = BoardRenderer.BoardTopY + ((clearedRow - Board.BufferRows + 0.5f) * BoardRenderer.CellSize);
                    _particles.SpawnLineClearExplosion(BoardRenderer.BoardLeftX, ly, BoardRenderer.BoardWidth, ColorPalette.GetColor(_activePiece.Type));
                }
            }

            // Show dynamic floating clear score phrase near board center
            if (!string.IsNullOrEmpty(_score.LastActionText))
            {
                // Four-line clears get gold text; every other scoring clear gets the accent color.
                Color txtCol = clearedCount == 4 ? ColorPalette.TextGold : ColorPalette.TextAccent;
                _floatingText.Add(
                    $"{_score.LastActionText} +{_score.LastActionScore}",
                    new Vector2(WindowWidth / 2f, WindowHeight / 2f - 40f),
                    txtCol,
                    fontSize: 26,
                    duration: 1.2f);
            }

            // Sound playback based on action
            if (clearedCount == 4) _audio.PlaySound(SoundEffectType.TetrisClear);
            else if (wasTSpin) _audio.PlaySound(SoundEffectType.TSpin);
            else
            {
                // Priority runs four lines first, then T-spin, then line count. The default arm is
                // reached only by three-line clears, since four-line clears never get this far.
                var soundType = clearedCount switch
                {
                    1 => SoundEffectType.LineClear1,
                    2 => SoundEffectType.LineClear2,
                    _ => SoundEffectType.LineClear3
                };
                _audio.PlaySound(soundType);
            }

            // Check for Level Up milestone celebrations & fireworks
            if (_score.Level > oldLevel)
            {
                if (_settings.ParticlesEnabled)
                {
                    _particles.SpawnCelebration(WindowWidth, WindowHeight);
                }
                _floatingText.Add(
                    $"LEVEL {_score.Level}!",
                    new Vector2(WindowWidth / 2f, WindowHeight / 2f - 120f),
                    ColorPalette.ColorO,
                    fontSize: 32,
                    duration: 1.2f);
                _audio.PlaySound(SoundEffectType.LevelUp);
            }

            // Sprint (40L) Modes checks victory on the 40th line cleared
            if (_mode == GameMode.Sprint40 && _score.Lines >= 40)
            {
                TriggerGameOver(success: true);
                return;
            }
        }
        else
        {
            if (wasTSpin)
            {
                // Every lock goes through `RegisterClear`, even with zero lines. With no rows to
                // animate, the next piece spawns right away.
                _score.RegisterClear(0, true, isMini, false);
                _audio.PlaySound(SoundEffectType.TSpin);
            }
            else
            {
                _score.RegisterClear(0, false, false, false);
                _audio.PlaySound(SoundEffectType.Lock);
            }
            SpawnNextPiece();
        }

        // Re-enabling hold here is what limits hold to one use per piece.
        _canHold = true; // unlock hold after placing piece
    }

    /// <summary>
    /// On a blocked spawn the run ends and `_activePiece` keeps the previous piece. On success,
    /// gravity, lock timer and reset budget start fresh.
    /// </summary>
    private void SpawnNextPiece()
    {
        var type = _randomizer.PopNext();
        var piece = new Tetromino(type);

        // Spawn check: top-out if spawn point is blocked
        if (!_board.CanPlace(piece))
        {
            TriggerGameOver(success: false);
            return;
        }

        _activePiece = piece;
        _gravityTimer = 0f;
        _lockTimer = 0f;
        _lockResetsRemaining = 15;
    }

    /// <summary>
    /// Each mode records its result differently. Sprint stores the elapsed seconds, and only on
    /// success, with lower being better. Ultra records the score whether or not the timer ran out.
    /// Marathon, and any other mode value, update score, lines and level together.
    /// </summary>
    private void TriggerGameOver(bool success)
    {
        _state = GameState.GameOver;
        _completedSuccessfully = success;

        // Persist high scores to disk
        switch (_mode)
        {
            case GameMode.Sprint40:
                if (success)
                {
                    _isNewRecord = _highScores.UpdateSprint(_gameTime);
                    _audio.PlaySound(SoundEffectType.ModeComplete);
                }
                else
                {
                    _audio.PlaySound(SoundEffectType.GameOver);
                }
                break;

            case GameMode.Ultra2Min:
                _isNewRecord = _highScores.UpdateUltra(_score.Score);
                _audio.PlaySound(success ? SoundEffectType.ModeComplete : SoundEffectType.GameOver);
                break;

            case GameMode.Marathon:
            default:
                _isNewRecord = _highScores.UpdateMarathon(_score.Score, _score.Lines, _score.Level);
                _audio.PlaySound(SoundEffectType.GameOver);
                break;
        }
    }

    /// <summary>
    /// In-game states draw the board first and the pause or game-over overlay over it. The shake
    /// offset is zero when shake is disabled, even if trauma was added earlier.
    /// </summary>
    private void Draw()
    {
        Raylib.BeginDrawing();
        Raylib.ClearBackground(new Color(10, 14, 25, 255));

        switch (_state)
        {
            case GameState.MainMenu:
                _mainMenuScreen.Draw(_textures);
                break;

            case GameState.ModeSelect:
                _modeSelectScreen.Draw(_textures);
                break;

            case GameState.HowToPlay:
                _howToPlayScreen.Draw(_textures);
                break;

            case GameState.HighScores:
                _highScoresScreen.Draw(_textures, _highScores);
                break;

            case GameState.Settings:
                _settingsScreen.Draw(_textures);
                break;

            case GameState.Playing:
            case GameState.Paused:
            case GameState.GameOver:
                TextureManager.DrawBackground(_textures.InGameBackground, WindowWidth, WindowHeight, new Color(210, 220, 245, 255));
                Raylib.DrawRectangle(0, 0, WindowWidth, WindowHeight, new Color(12, 16, 28, 160));
                
                // Get current screen shake offset
                Vector2 shake = _settings.ScreenShakeEnabled ? _screenShake.GetOffset() : Vector2.Zero;

                _boardRenderer.RenderGame(
                    _board, _activePiece, _holdPiece, _canHold, _randomizer.PeekUpcoming(4),
                    _score, _highScores, _mode, _gameTime, _settings, _particles, _floatingText, shake,
                    _clearingLines, _lineClearTimer,
                    _inGamePauseButton, _inGameMainMenuButton);

                if (_state == GameState.Paused)
                {
                    _pauseOverlay.Draw();
                }
                else if (_state == GameState.GameOver)
                {
                    _gameOverOverlay.Draw(_score, _mode, _gameTime, _isNewRecord, _completedSuccessfully);
                }
                break;
        }

        Raylib.EndDrawing();
    }

    /// <summary>
    /// Textures and audio are released before the window closes.
    /// </summary>
    private void Close()
    {
        _textures.Dispose();
        _audio.Dispose();
        Raylib.CloseWindow();
    }

    public void Dispose()
    {
        Close();
    }
}
