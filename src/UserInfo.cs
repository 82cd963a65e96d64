/// <summary>The local user: VIEWING while only watching, without a seat.</summary>
public class UserInfo
{
    public int Id;
    public PlayerStatus Status;
}
