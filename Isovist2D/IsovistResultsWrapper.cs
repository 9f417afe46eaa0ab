/*
 * Holds isovist results as float-valued measure dictionaries plus a precision value, in a shape
 * Json.NET can build through its constructor and write back through the public properties.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace ZalmeVan.Isovist2D
{
    public class IsovistResultsWrapper
    {
        private float m_precision;
        private List<Dictionary<AnalysisMeasure, float>> m_results;

        /// <summary>
        /// Json.NET calls this when deserializing, matching the parameter names results and
        /// precision to the JSON property names.
        /// </summary>
        [JsonConstructor]
        public IsovistResultsWrapper(List<Dictionary<AnalysisMeasure, float>> results, float precision)
        {
            this.m_precision = precision;
            this.m_results = results;
        }

        public List<Dictionary<AnalysisMeasure, float>> Results
        {
            get => this.m_results;
            set => this.m_results = value;
        }

        public float Precision { get => this.m_precision; set => this.m_precision = value; }
    }
}
