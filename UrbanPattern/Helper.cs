/*
 * Holds one shared normal distribution; NewNormDistGenerator swaps in a new one driven by an ALF
 * generator seeded from the clock's tick count cast to int.
 */
using System;
using Troschuetz.Random.Distributions.Continuous;

namespace ZalmeVan.UrbanPattern
{
    public static class Helper
    {
        public static NormalDistribution NormDist = new NormalDistribution();

        public static void NewNormDistGenerator()
        {
            Troschuetz.Random.Generators.ALFGenerator generator = new Troschuetz.Random.Generators.ALFGenerator((int)DateTime.Now.Ticks);
            NormDist = new NormalDistribution(generator);
        }
    }
}
