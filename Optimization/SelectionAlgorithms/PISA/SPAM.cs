/*
 * Sets up the SPAM selector for the PisaWrapper base. It fixes where its executable and parameter
 * file sit, given as relative paths. It also holds the seed, bound and prefreltype values as
 * strings.
 */
using System;
using System.Collections.Generic;

namespace ZalmeVan.Optimization.SelectionAlgorithms.PISA
{
    [System.Serializable]
    public class SPAM: PisaWrapper
    {

        /// <summary>
        /// Uses the fixed defaults: seed 34640576, bound 1.2 and prefreltype 6.
        /// </summary>
        public SPAM(int lambda, int mu, int dimension): this(lambda, mu, dimension, 34640576, 1.2, 6)
        {

        }
        private Dictionary<string, String> parameters = new Dictionary<string, string>();
        public SPAM(int lambda, int mu, int dimension, int seed, double bound, int prefreltype): base(lambda, mu, dimension)
        {
            parameters.Add("seed", seed.ToString());
            // The invariant culture writes 1.2 as "1.2" under every locale, never "1,2".
            parameters.Add("bound", bound.ToString(System.Globalization.CultureInfo.InvariantCulture));
            parameters.Add("prefreltype", prefreltype.ToString());
        }

        /// <summary>
        /// Returns the stored dictionary itself, so any change a caller makes to it changes this
        /// selector's parameters.
        /// </summary>
        public override Dictionary<string, string> GetParams()
        {
            return this.parameters;
        }


        protected override string GetSelectorParamsPath()
        {
            return @"selectors\spam\spam_param.txt";
        }

        protected override string GetSelectorExecutablePath()
        {
            return @"selectors\spam\spam.exe";
        }
    }
}
