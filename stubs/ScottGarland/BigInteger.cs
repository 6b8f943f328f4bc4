// Stands in for the third-party ScottGarland big integer: the members the game uses, handing on to System.Numerics.BigInteger.
using System;
using System.Globalization;

namespace ScottGarland
{
    /// <summary>
    /// Wraps a System.Numerics.BigInteger, and each operation returns a new instance.
    /// MultiplyByFloat turns the float into an exact decimal and scales by its decimal places: 0.5f
    /// gives scale 1 and numerator 5, so 7 becomes 7 * 5 / 10 = 3.
    /// </summary>
    public class BigInteger
    {
        readonly System.Numerics.BigInteger value;

        public static BigInteger zero => new BigInteger(0);
        public static BigInteger one => new BigInteger(1);
        public static BigInteger nOne => new BigInteger(-1);
        public static BigInteger hundred => new BigInteger(100);

        public BigInteger(long number) { value = number; }
        public BigInteger(string digits) { value = System.Numerics.BigInteger.Parse(digits, CultureInfo.InvariantCulture); }
        BigInteger(System.Numerics.BigInteger v) { value = v; }

        public static BigInteger Add(BigInteger leftSide, BigInteger rightSide) { return new BigInteger(leftSide.value + rightSide.value); }
        public static BigInteger Subtract(BigInteger leftSide, BigInteger rightSide) { return new BigInteger(leftSide.value - rightSide.value); }
        public static BigInteger Multiply(BigInteger leftSide, BigInteger rightSide) { return new BigInteger(leftSide.value * rightSide.value); }
        public static BigInteger Divide(BigInteger leftSide, BigInteger rightSide) { return new BigInteger(leftSide.value / rightSide.value); }

        /// <summary>Multiplies by the float as exactly as a double allows, truncating toward zero.</summary>
        public static BigInteger MultiplyByFloat(BigInteger leftSide, float rightSide)
        {
            decimal factor = (decimal)(double)rightSide;
            int scale = (decimal.GetBits(factor)[3] >> 16) & 0xFF;
            var numerator = new System.Numerics.BigInteger(factor * (decimal)Math.Pow(10, scale));
            return new BigInteger(leftSide.value * numerator / System.Numerics.BigInteger.Pow(10, scale));
        }

        public static long ToInt64(BigInteger value) { return (long)value.value; }

        public int CompareTo(BigInteger other) { return value.CompareTo(other.value); }

        public static BigInteger operator +(BigInteger leftSide, BigInteger rightSide) { return Add(leftSide, rightSide); }
        public static implicit operator BigInteger(long value) { return new BigInteger(value); }

        public override bool Equals(object obj) { return obj is BigInteger b && b.value == value; }
        public override int GetHashCode() { return value.GetHashCode(); }
        public override string ToString() { return value.ToString(CultureInfo.InvariantCulture); }
    }
}
