/*
 * Returns groups of points for a requested cluster count, optionally with modified cluster sizes.
 */
using System.Collections.Generic;
using OpenTK;

namespace ZalmeVan.Optimization
{
	public interface IHierarchicalClusterOutput
	{
		IEnumerable<IEnumerable<Vector2d>> Clusters(int clusterCount = 10, bool modifiedClusterSizes = true);
	}
}
