/*
 * Holds one process-wide Random seeded from the current clock ticks.
 */
using System;

namespace ZalmeVan.Optimization
{
    [Serializable]
    public class RndGlobal
    {
        public RndGlobal() { }

        public static Random Rnd = new Random((int)DateTime.Now.Ticks);
    }
}
