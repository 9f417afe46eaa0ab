/*
 * Chooses whether solar or isovist results are shown.
 */
namespace ZalmeVan.Optimization
{
	public enum VisualOptions
	{
		SolarResults,
		IsovistResults
	}
}
