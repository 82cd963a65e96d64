/// <summary>The combinations that can be played; NONE is no valid combination, and a pass.</summary>
public enum SamCardType
{
    NONE,
    SINGLE,
    PAIR,
    THREE_OF_A_KIND,
    FOUR_OF_A_KIND,
    STRAIGHT
}
