/// <summary>The operations of the game server that the client sends and handles.</summary>
public enum OperationCode : byte
{
    BOARD_INFOS = 1,
    START_GAME,
    TURN,
    END_GAME
}
