using System.Collections.Generic;

namespace ZalmeVan.Optimization
{
	/// <summary>
	/// The interface defines methods, which should be implemented by selection
	/// algorithm. These methods are used by <see cref="Population"/> to get subset of
	/// chromosomes for crossover and to get chromosomes for new population.
	/// </summary>
	public interface IMultiSelectionMethod
	{
		/// <summary>
		/// Apply selection to the specified population.
		/// </summary>
		/// <param name="chromosomes">Population to apply selection to.</param>
		/// <param name="size">Amount of chromosomes to select from the specified population.</param>
		void ApplySelection(List<IMultiChromosome> chromosomes, int size);

	}
}
