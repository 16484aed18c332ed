/*
 * Names the distinct screens and play modes the game can switch between.
 */
namespace RocketNarwhal
{
    public enum GameState
    {
        SplashScreen,
        MainMenu,
        PlayerSelect,
        DifficultySelect,
        RocketGame,
        UnicornGame,
        Paused,
        GameOver,
        Instructions
    }
}
