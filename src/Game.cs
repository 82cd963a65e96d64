/// <summary>
/// Number of seats TableScene builds on a board.
/// </summary>
public static class Game
{
    public const int MaxPlayerInBoard = 5;
}
