/*
 * Presents a fixed list of fitness values through the IMultiChromosome interface, so the values
 * can sit wherever a chromosome is expected. Only the fitness list, Generation and ChromoID carry
 * data. Mutate and Adapt do nothing, and Clone hands back this same object.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using ZalmeVan.Optimization.SelectionAlgorithms;

namespace ZalmeVan.Optimization.Chromosomes
{
    [Serializable]
    class DummyChromosome : IMultiChromosome
    {
        /// <summary>
        /// Holds the reference the caller passed in, not a copy, so later changes to that list show
        /// through FitnessValues.
        /// </summary>
        private List<double> fitnessValues;
        public DummyChromosome(List<double> values)
        {
            this.fitnessValues = values;
        }
        public void AssignResult(object result)
        {
            throw new NotImplementedException();
        }


        public int Identity
        {
            get { throw new NotImplementedException(); }
        }

        public int Generation { get; set; }

        public int ChromoID { get; set; }

        public List<double> FitnessValues
        {
            get { return this.fitnessValues; }
        }

        public IMultiChromosome CreateNew()
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Returns this instance itself, so a "clone" and the original share one fitness list and
        /// one Generation and ChromoID.
        /// </summary>
        public IMultiChromosome Clone()
        {
            return this;
        }

        public void Mutate()
        {
        }

        /// <summary>
        /// Virtual and empty, so a subclass may override it.
        /// </summary>
        public virtual void Adapt()
        {

        }

        public void Crossover(IMultiChromosome pair)
        {
            throw new NotImplementedException();
        }

        public Task Evaluate(IMultiFitnessFunction fitnessFunction)
        {
            throw new NotImplementedException();
        }

        public bool Equals(IMultiChromosome x, IMultiChromosome y)
        {
            throw new NotImplementedException();
        }

        public int GetHashCode(IMultiChromosome obj)
        {
            throw new NotImplementedException();
        }
    }
}
