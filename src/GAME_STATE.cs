/// <summary>
/// An enumeration whose only member, NONE, is also its default value.
/// </summary>
public enum GAME_STATE
{
    NONE
}
