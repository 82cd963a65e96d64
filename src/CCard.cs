/// <summary>
/// A card. Value is its number in the protocol, 0 to 51: Value / 4 is its rank in the game's order
/// (0 for a 3 up to 12 for a 2) and Value % 4 its suit. Index is its slot in its owner's ListCardItems.
/// </summary>
public class CCard
{
    static readonly string[] RankNames = { "3", "4", "5", "6", "7", "8", "9", "10", "J", "Q", "K", "A", "2" };
    static readonly string[] SuitNames = { "s", "c", "d", "h" };

    public GameCode GameId;
    public int Value;
    public int Index;
    public bool Selected;

    public CCard(GameCode gameId, int value, int index = 0)
    {
        GameId = gameId;
        Value = value;
        Index = index;
    }

    public int Rank { get { return Value / 4; } }

    public string SpriteName { get { return RankNames[Rank] + SuitNames[Value % 4]; } }
}
