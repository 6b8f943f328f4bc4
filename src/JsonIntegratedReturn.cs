using System;

/// <summary>
/// The answer most saves get. A field the answer leaves out reads -1 ("-1" for REMAIN_EXP), and the client then keeps its own value.
/// </summary>
[Serializable]
public class JsonIntegratedReturn
{
    public int resultCode = -1;
    public long REMAIN_COIN = -1;
    public int REMAIN_CASH = -1;
    public string REMAIN_EXP = "-1";
    public int REMAIN_MASKTOKEN = -1;
    public int story_rank = -1;
    public int challenge_rank = -1;
    public int max_deck_index = -1;
    public string error;
}
