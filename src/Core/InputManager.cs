/*
 * Turns keyboard state read through raylib into game actions. Left and right use delayed
 * auto-repeat: a press moves once, and holding past `DasMs` then repeats every `ArrMs`. `Update`
 * must run once per frame before `ShouldMoveLeft` or `ShouldMoveRight`, because it advances the
 * hold timers those queries read and reset. The other queries read raylib's key state directly.
 */
using Raylib_cs;

namespace Tetris.Core;

public sealed class InputManager
{
    private readonly GameSettings _settings;

    // DAS & ARR timers
    private float _leftHoldTimer;
    private float _leftRepeatTimer;

    private float _rightHoldTimer;
    private float _rightRepeatTimer;

    private float _downHoldTimer;
    private float _downRepeatTimer;

    public InputManager(GameSettings settings)
    {
        _settings = settings;
    }

    public void Update(float deltaTime)
    {
        bool leftDown = Raylib.IsKeyDown(KeyboardKey.Left) || Raylib.IsKeyDown(KeyboardKey.A);
        bool rightDown = Raylib.IsKeyDown(KeyboardKey.Right) || Raylib.IsKeyDown(KeyboardKey.D);
        bool downDown = Raylib.IsKeyDown(KeyboardKey.Down) || Raylib.IsKeyDown(KeyboardKey.S);

        // DAS and ARR are stored in milliseconds but frame time is in seconds, so they are
        // converted on each call and edits in Settings apply immediately.
        float dasSeconds = _settings.DasMs / 1000f;

        // The repeat timer only starts counting once the hold passes the DAS delay. With 133 ms
        // DAS and 33 ms ARR, a held key moves on press, again at about 166 ms, then roughly every
        // 33 ms.
        if (leftDown)
        {
            _leftHoldTimer += deltaTime;
            if (_leftHoldTimer >= dasSeconds)
            {
                _leftRepeatTimer += deltaTime;
            }
        }
        else
        {
            // Releasing the key clears both timers, so the next press waits the full DAS delay
            // again.
            _leftHoldTimer = 0f;
            _leftRepeatTimer = 0f;
        }

        if (rightDown)
        {
            _rightHoldTimer += deltaTime;
            if (_rightHoldTimer >= dasSeconds)
            {
                _rightRepeatTimer += deltaTime;
            }
        }
        else
        {
            _rightHoldTimer = 0f;
            _rightRepeatTimer = 0f;
        }

        if (downDown)
        {
            _downHoldTimer += deltaTime;
            _downRepeatTimer += deltaTime;
        }
        else
        {
            _downHoldTimer = 0f;
            _downRepeatTimer = 0f;
        }
    }

    public bool ShouldMoveLeft()
    {
        // Pressed instantly
        if (Raylib.IsKeyPressed(KeyboardKey.Left) || Raylib.IsKeyPressed(KeyboardKey.A))
        {
            return true;
        }

        // Held repeat ticks
        float dasSeconds = _settings.DasMs / 1000f;
        float arrSeconds = _settings.ArrMs / 1000f;
        // Setting the repeat timer to zero, rather than subtracting ARR, allows at most one repeat
        // per call.
        if (_leftHoldTimer >= dasSeconds && _leftRepeatTimer >= arrSeconds)
        {
            _leftRepeatTimer = 0f;
            return true;
        }
        return false;
    }

    public bool ShouldMoveRight()
    {
        // Pressed instantly
        if (Raylib.IsKeyPressed(KeyboardKey.Right) || Raylib.IsKeyPressed(KeyboardKey.D))
        {
            return true;
        }

        // Held repeat ticks
        float dasSeconds = _settings.DasMs / 1000f;
        float arrSeconds = _settings.ArrMs / 1000f;
        if (_rightHoldTimer >= dasSeconds && _rightRepeatTimer >= arrSeconds)
        {
            _rightRepeatTimer = 0f;
            return true;
        }
        return false;
    }

    public bool ShouldSoftDrop()
    {
        // Soft drop reads whether the key is held right now, so it acts on every frame the key is
        // down, with no DAS delay.
        return Raylib.IsKeyDown(KeyboardKey.Down) || Raylib.IsKeyDown(KeyboardKey.S);
    }

    public bool ShouldHardDrop()
    {
        return Raylib.IsKeyPressed(KeyboardKey.Space);
    }

    public bool ShouldRotateClockwise()
    {
        return Raylib.IsKeyPressed(KeyboardKey.Up) || Raylib.IsKeyPressed(KeyboardKey.W) || Raylib.IsKeyPressed(KeyboardKey.X);
    }

    public bool ShouldRotateCounterClockwise()
    {
        return Raylib.IsKeyPressed(KeyboardKey.Z) || Raylib.IsKeyPressed(KeyboardKey.LeftControl);
    }

    public bool ShouldHold()
    {
        return Raylib.IsKeyPressed(KeyboardKey.C) || Raylib.IsKeyPressed(KeyboardKey.LeftShift);
    }

    public bool ShouldPause()
    {
        // Esc is available here because `Run` removes it as raylib's exit key.
        return Raylib.IsKeyPressed(KeyboardKey.Escape) || Raylib.IsKeyPressed(KeyboardKey.P);
    }

    public bool ShouldRestart()
    {
        return Raylib.IsKeyPressed(KeyboardKey.R);
    }
}
