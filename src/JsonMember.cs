/*
 * Serializable fields named as the received nickname, level and clan_name keys.
 */
using System;

[Serializable]
public class JsonMember
{
    public string nickname;
    public int level;
    public string clan_name;
}
