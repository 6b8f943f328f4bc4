/// <summary>
/// A rune's type is also its mounting slot, 0 to 4.
/// </summary>
public enum RuneType
{
    Skill,
    Cooldown,
    Stance,
    Mark,
    Fortune
}
