namespace ZalmeVan.Optimization
{
    /// <summary>
    /// Marks an algorithm that groups the vertices of a street network; each has a FindClusters
    /// method of its own shape.
    /// </summary>
    public interface IClusterAlgorithm
    {
    }
}
