using System.Collections.Generic;
using ScottGarland;

/// <summary>
/// An attack that also counts as the skills added to it, with an extra rate.
/// </summary>
public class AttackMulti : Attack
{
    public List<string> skillNames = new List<string>();
    public float etc_rate = 1f;

    public override BigInteger damage
    {
        get { return BigInteger.MultiplyByFloat(base.damage, etc_rate); }
    }
}
