/*
 * Deals one fixed amount, the total RiftAttack sets when spawning it.
 */
using UnityEngine;

public class RiftRuneAttack : Attack
{
    public ScottGarland.BigInteger totalD = ScottGarland.BigInteger.zero;


    override public ScottGarland.BigInteger damage
    {
        get { return totalD; }
    }
}
