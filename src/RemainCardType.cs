/// <summary>What the cards left in a hand at the end cost their owner.</summary>
public enum RemainCardType
{
    NONE,
    TWO,
    FOUR_OF_A_KIND
}
