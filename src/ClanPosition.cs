/// <summary>
/// Two clan roles; ClanOwner is 1, as clan_position sends owners.
/// </summary>
public enum ClanPosition
{
    ClanMember,
    ClanOwner
}
