/// <summary>
/// Names the level kinds; Null, declared first, is the enum's default value.
/// </summary>
public enum LevelType
{
    Null,
    ReachEnd,
    Coins,
    Skips,
    Race
}
