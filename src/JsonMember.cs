using System;

[Serializable]
public class JsonMember
{
    public int resultCode;
    public string nickname;
    public int level;
    public string clan_name;
    public string error;
}
