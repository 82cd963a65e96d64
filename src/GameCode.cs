/// <summary>
/// Game identifiers; SAM is the only member.
/// </summary>
public enum GameCode
{
    SAM
}
