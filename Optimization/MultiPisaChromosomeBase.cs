using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace ZalmeVan.Optimization
{
    /// <summary>The base of the chromosomes that PISA selection works on: an ID, a generation and fitness values.</summary>
    [Serializable]
    public abstract class MultiPisaChromosomeBase : IMultiChromosome
    {
        /// <summary>The last ID given out; each new chromosome takes the next.</summary>
        public static int m_LastID;

        protected int m_ID;
        protected List<double> m_fitness_values = new List<double>();

        public List<double> FitnessValues => m_fitness_values;

        public int ChromoID
        {
            get { return m_ID; }
            set { m_ID = value; }
        }

        public int Generation { get; set; }

        public abstract void AssignResult(object result);

        public abstract void Generate();

        public abstract IMultiChromosome CreateNew();

        public abstract IMultiChromosome Clone();

        public abstract void Mutate();

        public virtual void Adapt()
        {
        }

        public abstract void Crossover(IMultiChromosome pair);

        /// <summary>Evaluates the chromosome with the fitness function and keeps its values.</summary>
        public async Task Evaluate(IMultiFitnessFunction fitnessFunction)
        {
            m_fitness_values = await fitnessFunction.Evaluate(this);
        }
    }
}
