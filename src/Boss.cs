using ScottGarland;
using UnityEngine;

/// <summary>
/// The challenge boss. Its hit points are the challenge score: each hit lowers them, and falling
/// to zero or below clears the level.
/// </summary>
public class Boss : PoolableObject, IDamaged
{
    private BigInteger _hp = BigInteger.zero;

    public BigInteger MaxScore { get; private set; } = BigInteger.one;

    public BigInteger hp
    {
        get { return _hp; }
    }

    public void Gen(Vector3 position, BigInteger hp)
    {
        transform.position = position;
        MaxScore = hp;
        _hp = hp;
    }

    public BigInteger OnDamaged(BigInteger damage)
    {
        _hp = BigInteger.Subtract(_hp, damage);
        MainChallengeManager.Instance.score = _hp;
        return damage;
    }
}
