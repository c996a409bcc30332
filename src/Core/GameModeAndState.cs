/*
 * Play modes and the screen states the game moves between.
 */
namespace Tetris.Core;

public enum GameMode
{
    Marathon,
    Sprint40,
    Ultra2Min
}

public enum GameState
{
    MainMenu,
    ModeSelect,
    Playing,
    Paused,
    GameOver,
    HowToPlay,
    HighScores,
    Settings
}
