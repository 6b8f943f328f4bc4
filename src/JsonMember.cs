using System;

[Serializable]
public class JsonMember
{
    public int resultCode;
    public int mb_no = -1;
    public string nickname;
    public int level;
    public int story_rank;
    public int challenge_rank;
    public string clan_name;
    public string error;
}
