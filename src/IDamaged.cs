/*
 * Contract for objects with BigInteger hit points that take BigInteger damage.
 */
using ScottGarland;

public interface IDamaged
{
    BigInteger hp { get; }
    BigInteger OnDamaged(BigInteger damage);
}
