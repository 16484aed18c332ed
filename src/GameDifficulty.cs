namespace RocketNarwhal
{
    /// <summary>
    /// The difficulty chosen on the difficulty menu; it sets enemy health and scroll speed.
    /// </summary>
    public enum GameDifficulty
    {
        Easy,
        Normal,
        Hard
    }
}
