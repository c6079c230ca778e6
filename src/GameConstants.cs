// Named values the scripts cast to int: the game modes and where the tutorial was opened from.
public static class GameConstants
{
    public enum GameModes
    {
        CLASSIC = 0,
        TEAM_DEATHMATCH = 1
    }

    // IN_GAME: opened from the entry screen, DEATH_SCREEN: opened from the dead screen,
    // GAME: shown by startGame on a first play, closing it starts the game.
    public enum TutorialMode
    {
        IN_GAME = 0,
        DEATH_SCREEN = 1,
        GAME = 2
    }
}
