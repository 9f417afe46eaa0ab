// Stands in for the GeoJSON.Net library, which is not served here: own code, called members only.
// Json.NET writes these objects as GeoJSON.
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;

namespace GeoJSON.Net.Geometry
{
    /// <summary>A position on the earth; GeoJSON writes it as [longitude, latitude].</summary>
    public class GeographicPosition
    {
        public GeographicPosition(double latitude, double longitude)
        {
            Latitude = latitude;
            Longitude = longitude;
        }

        public double Latitude { get; }
        public double Longitude { get; }
    }

    public class LineString
    {
        private readonly List<GeographicPosition> positions;

        public LineString(IEnumerable<GeographicPosition> coordinates)
        {
            positions = coordinates.ToList();
        }

        [JsonProperty("type")]
        public string Type => "LineString";

        [JsonProperty("coordinates")]
        public IEnumerable<double[]> Coordinates => positions.Select(p => new[] { p.Longitude, p.Latitude });
    }
}

namespace GeoJSON.Net.Feature
{
    public class Feature
    {
        public Feature(GeoJSON.Net.Geometry.LineString geometry, IDictionary<string, object> properties = null)
        {
            Geometry = geometry;
            Properties = properties ?? new Dictionary<string, object>();
        }

        [JsonProperty("type")]
        public string Type => "Feature";

        [JsonProperty("geometry")]
        public GeoJSON.Net.Geometry.LineString Geometry { get; }

        [JsonProperty("properties")]
        public IDictionary<string, object> Properties { get; }
    }
}
