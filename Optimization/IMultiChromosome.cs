using System.Collections.Generic;
using System.Threading.Tasks;

namespace ZalmeVan.Optimization
{
	/// <summary>
	/// Interface for a multiple objective chromosome instance
	/// </summary>
	public interface IMultiChromosome
	{
		/// <summary>
		/// List with fitness values for each objective
		/// </summary>
		List<double> FitnessValues { get; }

		/// <summary>
		/// Manual fitness assignment
		/// </summary>
		void AssignResult(object result);

		/// <summary>
		/// Chromosome ID
		/// </summary>
		int ChromoID { get; set; }

		/// <summary>
		/// Multi-Chromosome generation ID
		/// </summary>
		int Generation { get; set; }

		IMultiChromosome CreateNew();

		/// <summary>
		/// Clone a Multi-Chromosome
		/// </summary>
		IMultiChromosome Clone();

		/// <summary>
		/// Mutate a Multi-Chromosome using a variety of methods
		/// </summary>
		void Mutate();

		/// <summary>
		/// Called, when population changed, so, using information from parent 
		/// chromosomes, chromosome should adapt
		/// </summary>
		void Adapt();

		/// <summary>
		/// Method perorming the crossover logic
		/// </summary>
		/// <param name="pair">Paired chromosome</param>
		void Crossover(IMultiChromosome pair);

		/// <summary>
		/// Method perorming the evaluation of the Multi-Chromosome
		/// </summary>
		Task Evaluate(IMultiFitnessFunction fitnessFunction);

	}

}
