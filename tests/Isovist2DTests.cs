/*
 * Checks the isovist data helpers. These cover pulling one measure out of a list of per-point
 * dictionaries, serializing the results wrapper with Newtonsoft.Json, and the normal-distribution
 * generator held on Helper.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using Xunit;
using ZalmeVan.Isovist2D;
using ZalmeVan.UrbanPattern;

namespace ZalmeVan.Tests
{
    public class Isovist2DTests
    {
        [Fact]
        public void ConvertersGiveOneMeasuresColumn()
        {
            // Each dictionary holds the measures of one analysis point. The converter returns the
            // chosen measure's values in list order, here the perimeters 8 and 12.
            var measures = new List<Dictionary<AnalysisMeasure, double>>
            {
                new Dictionary<AnalysisMeasure, double> { { AnalysisMeasure.Area, 4 }, { AnalysisMeasure.Perimeter, 8 } },
                new Dictionary<AnalysisMeasure, double> { { AnalysisMeasure.Area, 9 }, { AnalysisMeasure.Perimeter, 12 } },
            };
            Assert.Equal(new[] { 8.0, 12.0 }, AnalysisMeasureConverter.ToArray(measures, AnalysisMeasure.Perimeter));

            var results = new List<Dictionary<ResultsIsovist, double>>
            {
                new Dictionary<ResultsIsovist, double> { { ResultsIsovist.MaxRadial, 3 } },
                new Dictionary<ResultsIsovist, double> { { ResultsIsovist.MaxRadial, 5 } },
            };
            Assert.Equal(new[] { 3.0, 5.0 }, ResultsIsovistConverter.ToArray(results, ResultsIsovist.MaxRadial));
        }

        [Fact]
        public void ResultsWrapperRoundTripsThroughJson()
        {
            // The second constructor argument becomes Precision. The JSON round trip must keep it
            // along with the enum-keyed float values.
            var wrapper = new IsovistResultsWrapper(new List<Dictionary<AnalysisMeasure, float>>
            {
                new Dictionary<AnalysisMeasure, float> { { AnalysisMeasure.Compactness, 0.5f }, { AnalysisMeasure.MinRadial, 2f } }
            }, 0.25f);

            var back = JsonConvert.DeserializeObject<IsovistResultsWrapper>(JsonConvert.SerializeObject(wrapper));

            Assert.Equal(0.25f, back.Precision);
            Assert.Single(back.Results);
            Assert.Equal(0.5f, back.Results[0][AnalysisMeasure.Compactness]);
            Assert.Equal(2f, back.Results[0][AnalysisMeasure.MinRadial]);
        }

        [Fact]
        public void NewNormDistGeneratorDrawsNumbers()
        {
            // Helper.NormDist is static, so the test first replaces it and then draws only from
            // the fresh instance.
            Helper.NewNormDistGenerator();
            var draws = new HashSet<double>();
            double sum = 0;
            for (int i = 0; i < 1000; i++)
            {
                double value = Helper.NormDist.NextDouble();
                draws.Add(value);
                sum += value;
            }
            // All 1000 draws must differ, and their mean must lie within 0.2 of the generator's
            // Mu.
            Assert.Equal(1000, draws.Count);
            Assert.InRange(sum / 1000, Helper.NormDist.Mu - 0.2, Helper.NormDist.Mu + 0.2);
        }
    }
}
