/*
 * Seeded pseudo-random generator whose state is a 624-word uint array plus an index. The
 * constructors fill that state from a single seed, from the tick count, or from a key array. Every
 * public draw method takes raw 32-bit words from NextUnsigned and shapes them into bounded ints or
 * doubles. Instances carry mutable state, so the static Default instance shares one sequence among
 * all its callers.
 */
using System;

namespace ZalmeVan.Geometry
{
    /// <summary>
    /// Mersenne Twister Random Number Generator
    /// </summary>
    public partial class MersenneTwister
    {
        /// <summary>
        /// Initial length of state list.
        /// </summary>
        private const int N = 624;
        /// <summary>
        /// Period parameter.
        /// </summary>
        private const int M = 397;
        /// <summary>
        /// Constant vector a
        /// </summary>
        private const uint MATRIX_A = 0x9908b0dfU;   /* constant vector a */
        /// <summary>
        /// Most significant w-r bits
        /// </summary>
        private const uint UPPER_MASK = 0x80000000U; /* most significant w-r bits */
        /// <summary>
        /// Least significant r bits
        /// </summary>
        private const uint LOWER_MASK = 0x7fffffffU; /* least significant r bits */

        /// <summary>
        /// State of generator.
        /// </summary>
        private uint[] mt = new uint[N];

        /// <summary>
        /// Initalize so that state is not uninitialized
        /// </summary>
        private uint mti = N + 1;

        /// <summary>
        /// Create an RNG seeded from the system tick count.
        /// </summary>
        public MersenneTwister()
            : this((uint)Environment.TickCount)
        {
        }

        /// <summary>
        /// Create an RNG for the specified seed.
        /// </summary>
        /// <param name="seed"></param>
        public MersenneTwister(uint seed)
        {
            // Each word is built from the previous one by XOR with its own value shifted right 30
            // bits, a multiply, and adding the index. uint arithmetic wraps modulo 2^32 in the
            // default unchecked context, and the loop leaves mti equal to N.
            mt[0] = seed;
            for (mti = 1; mti < N; mti++)
            {
                mt[mti] =
                    (1812433253U * (mt[mti - 1] ^ (mt[mti - 1] >> 30)) + mti);
            }
        }

        /// <summary>
        /// Create an RNG for the specified keys.
        /// </summary>
        /// <param name="keys"></param>
        public MersenneTwister(uint[] keys)
            : this(19650218)
        {
            // An empty array is rejected with the same ArgumentNullException as null.
            if (keys == null || keys.Length == 0)
                throw new ArgumentNullException("keys");

            int i = 1;
            uint j = 0;
            // k runs for max(N, keys.Length) steps, so every key is used at least once and short
            // key arrays are cycled; for example, 3 keys give 624 steps with j going 0, 1, 2, 0,
            // and so on.
            int k = N > keys.Length ? N : keys.Length;
            for (; k > 0; k--)
            {
                uint mtt = mt[i - 1];
                mt[i] = (mt[i] ^ (mtt ^ (mtt >> 30)) * 1664525U) + keys[j] + j;
                i++;
                // i walks from 1 to N−1; on wrap, mt[0] takes the last word, which the next step
                // (i = 1) reads as its predecessor.
                if (i >= N) { mt[0] = mt[N - 1]; i = 1; }
                if (++j >= keys.Length) j = 0;
            }

            // A second pass of N−1 steps mixes each word with its predecessor again and subtracts
            // the index, continuing i from where the first pass stopped.
            for (k = N - 1; k > 0; k--)
            {
                uint mtt = mt[i - 1];
                mt[i] = (mt[i] ^ (mtt ^ (mtt >> 30)) * 1566083941U) - (uint)i;
                if (++i >= N) { mt[0] = mt[N - 1]; i = 1; }
            }

            // Sets mt[0] to a value with only the top bit set, so the state array is never all
            // zeros, whatever keys were given.
            mt[0] = UPPER_MASK;
        }

        /// <summary>
        /// Returns a non-negative random number.
        /// </summary>
        /// <returns></returns>
        public int Next()
        {
            // Dropping the lowest bit leaves 31 bits, so the cast to int always gives
            // 0..int.MaxValue.
            return (int)(NextUnsigned() >> 1);
        }

        /// <summary>
        /// Returns a random number between zero and the specified max-value, inclusive.
        /// </summary>
        /// <param name="maxValue"></param>
        /// <returns></returns>
        public int Next(int maxValue)
        {
            if (maxValue < 0)
                throw new ArgumentOutOfRangeException("maxValue" + maxValue);
            // The upper bound is inclusive: maxValue = 5 takes the word modulo 6, giving 0..5, and
            // maxValue = 0 always returns 0.
            return (int)(NextUnsigned() % (uint)(maxValue + 1));
        }

        /// <summary>
        /// Returns a random number in the specified range.
        /// </summary>
        /// <param name="minValue"></param>
        /// <param name="maxValue"></param>
        /// <returns></returns>
        public int Next(int minValue, int maxValue)
        {
            if (minValue > maxValue)
                throw new ArgumentOutOfRangeException(
                    "minValue " + minValue, "maxValue " + maxValue);
            // The range size is taken as a long, so the whole int range (2^32 values) does not
            // wrap to zero, and a negative minValue adds correctly before the cast back. Example:
            // minValue = −2 and maxValue = 2 give modulo 5, so 0..4, shifted to −2..2.
            return (int)(minValue + NextUnsigned() % ((long)maxValue - minValue + 1));
        }

        /// <summary>
        /// Returns a double in range [0.0,1.0)
        /// </summary>
        /// <returns></returns>
        public double NextDouble()
        {
            // The largest word, 2^32−1, maps to just under 1, so 1.0 is never returned.
            return NextUnsigned() * (1.0 / 4294967296.0);	/* divided by 2^32 */
        }

        /// <summary>
        /// Returns a double between 0.0 and 1.0 inclusive. This version is less efficient than NextDouble().
        /// </summary>
        /// <returns></returns>
        public double NextDoubleClosed()
        {
            // Dividing by 2^32−1 makes the largest word map to exactly 1.0, so both ends of the
            // range can be reached.
            return NextUnsigned() * (1.0 / uint.MaxValue); /* divided by 2^32-1 */
        }

        /// <summary>Generates a random number within the open interval (0,1).
        /// </summary>
        /// <returns></returns>
        public double NextDoubleOpen()
        {
            // Adding 0.5 before scaling shifts every value half a step inward, so the smallest
            // result is 0.5/2^32 and the largest is (2^32−0.5)/2^32; neither 0 nor 1 can occur.
            // The sum is already a double, so the uint cannot overflow.
            return unchecked((NextUnsigned() + 0.5) * (1.0 / 4294967296.0));	/* divided by 2^32 */
        }

        /// <summary>
        /// Generates a random number on [0,1) with 53-bit resolution.
        /// </summary>
        /// 
        /// <remarks>
        ///     <para>How does this method work?</para>
        ///     <para>This function generates two pseudorandom 32-bit integers from the Mersenne Twister, and then
        ///     returns a one in the range: [0, 1).</para>
        /// </remarks>
        public double NextDouble53Bits()
        {
            uint a = NextUnsigned() >> 5;
            uint b = NextUnsigned() >> 6;
            // a keeps 27 bits and b keeps 26, so a·2^26 + b is a 53-bit integer, and dividing it
            // by 2^53 fills a double's full mantissa. Each call consumes two words from the
            // generator.
            return (a * 67108864.0 + b) * (1.0 / 9007199254740992.0);
        }

        /// <summary>The Default RNG</summary>
        public static readonly MersenneTwister Default = new MersenneTwister();
    }
}
