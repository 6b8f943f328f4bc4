using ScottGarland;
using UnityEngine;

/// <summary>
/// A falling block. Its hit points come from the story stage or the challenge level; the play
/// manager counts it while it stands, and a block at or below zero goes back to its pool.
/// </summary>
public class Block : PoolableObject, IDamaged
{
    private BigInteger _hp = BigInteger.zero;
    private bool counted;

    public BigInteger hp
    {
        get { return _hp; }
    }

    public void Gen(Vector3 position)
    {
        Gen(position, MainChallengeManager.Instance != null ? DataChallenge.CurrentBoxHp : DataMap.CurrentMap.CurrentStage.boxHp);
    }

    public void Gen(Vector3 position, BigInteger maxHp)
    {
        transform.position = position;
        _hp = maxHp;
        counted = true;
        if (TimeattackManager.Instance != null)
            TimeattackManager.Instance.boxCount++;
        if (MainChallengeManager.Instance != null)
            MainChallengeManager.Instance.boxCount++;
    }

    public BigInteger OnDamaged(BigInteger damage)
    {
        _hp = BigInteger.Subtract(_hp, damage);
        if (_hp.CompareTo(BigInteger.zero) <= 0 && counted)
        {
            counted = false;
            Push();
            if (TimeattackManager.Instance != null)
                TimeattackManager.Instance.boxCount--;
            if (MainChallengeManager.Instance != null)
                MainChallengeManager.Instance.boxCount--;
        }
        return damage;
    }
}
