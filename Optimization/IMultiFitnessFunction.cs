using System.Collections.Generic;
using System.Threading.Tasks;

namespace ZalmeVan.Optimization
{
	public interface IMultiFitnessFunction
	{

		/// <summary>
		/// This method performs to calculate the assigned fitness functions for this Multi-Chromosome
		/// </summary>
		Task<List<double>> Evaluate(IMultiChromosome multi_Chromosome);

		/// <summary>
		/// Number of dimensions
		/// </summary>
		int Dimensions { get; }

		/// <summary>
		/// Calculation methods
		/// </summary>
		CalculationType.Method RunVia { get; set; }
	}
}
