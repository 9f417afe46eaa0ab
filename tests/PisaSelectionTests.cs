/*
 * Checks that the PISA-based selectors SPEA2 and SPAM keep the non-dominated chromosomes when a
 * population is cut down to a given size. It also checks that SPAM writes its parameters with a
 * decimal point under any thread culture. Both selectors go through one shared routine, which
 * selects twice with the same wrapper before disposing it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xunit;
using ZalmeVan.Optimization;
using ZalmeVan.Optimization.SelectionAlgorithms.PISA;

namespace ZalmeVan.Tests
{
    public class PisaSelectionTests
    {
        /// <summary>A chromosome that only carries its two objective values.</summary>
        class Values : IMultiChromosome
        {
            /// <summary>
            /// Clone returns the same instance and Equals is not overridden, so the sets below
            /// compare chromosomes by reference.
            /// </summary>
            public Values(double a, double b) { FitnessValues = new List<double> { a, b }; }
            public List<double> FitnessValues { get; }
            public int ChromoID { get; set; }
            public int Generation { get; set; }
            public void AssignResult(object result) { }
            public IMultiChromosome CreateNew() => null;
            public IMultiChromosome Clone() => this;
            public void Mutate() { }
            public void Adapt() { }
            public void Crossover(IMultiChromosome pair) { }
            public Task Evaluate(IMultiFitnessFunction fitnessFunction) => Task.FromResult(0);
        }

        /// <summary>
        /// With both objectives minimized, Front is a trade-off where the first value rises as the
        /// second falls. Each Dominated point is worse in both values than some Front point: (3, 9)
        /// than (2, 5), (5, 6) than (4, 3), (8, 4) than (7, 1), and (9, 9) than all of them.
        /// </summary>
        static readonly double[][] Front = { new[] { 1.0, 8 }, new[] { 2.0, 5 }, new[] { 4.0, 3 }, new[] { 7.0, 1 } };
        static readonly double[][] Dominated = { new[] { 3.0, 9 }, new[] { 5.0, 6 }, new[] { 8.0, 4 }, new[] { 9.0, 9 } };

        static void SelectsTheFrontAndGoesOn(PisaWrapper selection)
        {
            using (selection)
            {
                var population = Front.Concat(Dominated).Select(v => (IMultiChromosome)new Values(v[0], v[1])).ToList();
                var front = population.Take(4).ToList();
                // ApplySelection trims the list in place to 4, and the survivors must be exactly
                // the four Front chromosomes.
                selection.ApplySelection(population, 4);
                Assert.Equal(4, population.Count);
                Assert.Equal(new HashSet<IMultiChromosome>(front), new HashSet<IMultiChromosome>(population));

                // (1, 1) dominates every survivor and (9, 8) is dominated, so the second round
                // must keep (1, 1) and drop (9, 8).
                var best = new Values(1, 1);
                population.Add(best);
                population.Add(new Values(9, 8));
                selection.ApplySelection(population, 4);
                Assert.Equal(4, population.Count);
                Assert.Contains(best, population);
                Assert.DoesNotContain(population, c => c.FitnessValues[0] == 9);
            }
        }

        [Fact]
        public void Spea2KeepsTheNonDominated()
        {
            SelectsTheFrontAndGoesOn(new SPEA2(2, 4, 2));
        }

        [Fact]
        public void SpamKeepsTheNonDominated()
        {
            SelectsTheFrontAndGoesOn(new SPAM(2, 4, 2));

            // The selector reads its parameter file with a decimal point, whatever the culture.
            var culture = System.Threading.Thread.CurrentThread.CurrentCulture;
            try
            {
                System.Threading.Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo("de-DE");
                // Under de-DE the decimal separator is a comma, so "1.2" shows that bound is
                // written with a point. The finally block restores the culture for later tests on
                // this thread.
                Assert.Equal("1.2", new SPAM(2, 4, 2).GetParams()["bound"]);
            }
            finally
            {
                System.Threading.Thread.CurrentThread.CurrentCulture = culture;
            }
        }
    }
}
