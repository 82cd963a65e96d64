/// <summary>The stages of a Sâm hand, as the server sends them.</summary>
public enum SamStatus
{
    START_RAFFLE,
    CHOOSE_RAFFLE,
    END_RAFFLE,
    DEAL_CARDS,
    START_REGISTER_KNOCK,
    END_REGISTER_KNOCK,
    NEW_ROUND,
    GAMBLE_CARD,
    NOT_GAMBLE_CARD,
    CONTINUE_ROUND,
    SKIP_TURN,
    SPECIAL_TURN,
    FINISHED
}
