/*
 * Sets up the SPEA2 selector for the PisaWrapper base. It points to its executable and parameter
 * file by relative paths, and holds the seed and tournament values as strings.
 */
using System;
using System.Collections.Generic;

namespace ZalmeVan.Optimization.SelectionAlgorithms.PISA
{
    [System.Serializable]
    public class SPEA2: PisaWrapper
    {

        /// <summary>
        /// Uses seed 11 and tournament 2 by default.
        /// </summary>
        public SPEA2(int lambda, int mu, int dimension): this(lambda, mu, dimension, 11, 2)
        {

        }

        private Dictionary<string, String> parameters = new Dictionary<string, string>();
        public SPEA2(int lambda, int mu, int dimension, int seed, int tournament): base(lambda, mu, dimension)
        {

            parameters.Add("seed", seed.ToString());
            parameters.Add("tournament", tournament.ToString());
        }

        /// <summary>
        /// Returns the stored dictionary itself, not a copy, so edits by callers persist.
        /// </summary>
        public override Dictionary<string, string> GetParams()
        {
            return this.parameters;
        }

        protected override string GetSelectorParamsPath()
        {
            return @"selectors\spea2\spea2_param.txt";
        }

        protected override string GetSelectorExecutablePath()
        {
            return @"selectors\spea2\spea2.exe";
        }
    }
}
