/// <summary>
/// A rune's type is also its mounting slot, 0 to 4; slot 0 holds the skill runes.
/// </summary>
public enum RuneType
{
    Skill
}
