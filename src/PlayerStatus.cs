/// <summary>
/// VIEWING stays on the local user when no seat holds its id.
/// </summary>
public enum PlayerStatus
{
    VIEWING,
    WAITING,
    PLAYING,
    FINISHED
}
