/*
 * Adds a single fitness value to InstructionTree so it can run in AForge's single-objective
 * genetic algorithm. Evaluate stores the number from an IFitnessFunction, and Clone and CreateNew
 * return this subtype. Crossover swaps subtrees using the inherited node list and FindBranch, and
 * CompareTo orders trees so that larger fitness comes first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AForge.Genetic;
using ZalmeVan.Geometry;
using ZalmeVan.Optimization;
using QuickGraph;

namespace ZalmeVan.UrbanPattern
{
    /// <summary>
    /// Pattern single-objective genetic chromosome
    /// </summary>
    [Serializable]
    public class InstructionTreeSingle : 
        InstructionTree, IChromosome, IComparable
    {
        #region fields

        /// <summary>
        /// Set only by Evaluate and the copy constructor, and starts at 0.
        /// </summary>
        double fitness;

        #endregion

        #region properties

        public double Fitness
        {
            get { return fitness; }
        }

        #endregion

        #region constructors
        /// <summary>
        /// constructor
        /// </summary>
        public InstructionTreeSingle(int treeDepth, UndirectedGraph<Vector2D, UndirectedEdge<Vector2D>> iniNet, Poly2D border) : base(treeDepth, iniNet, border)
        {}
        #endregion

        public void Evaluate(IFitnessFunction function)
        {
            // Runs synchronously, unlike the inherited multi-objective Evaluate, and stores the
            // value as returned.
            fitness = function.Evaluate(this);
        }

        public IChromosome Clone()
        {
            return new InstructionTreeSingle(this);
        }

        /// <summary>
        /// The base copy constructor copies nodes and settings, and the fitness is carried over as
        /// well.
        /// </summary>
        protected InstructionTreeSingle(InstructionTreeSingle source) :
            base(source)
        {
            fitness = source.fitness;
        }

        public IChromosome CreateNew()
        {
            // Fresh random tree whose fitness starts at 0.
            return new InstructionTreeSingle(TreeDepth, InitalNetwork, Border);
        }

        public void Crossover(IChromosome pair)
        {
            MyCrossoverSingle(pair);
        }

        public void MyCrossoverSingle(IChromosome pair)
        {
            // Casts to InstructionTree, so any InstructionTree can be the partner; a null pair
            // skips the swap, and an unrelated type throws.
            InstructionTree p = (InstructionTree)pair;

            if (p != null)
            {
                List<InstructionNode> nodes = Nodes.FindAll(InstructionNode => InstructionNode.ParentIndex < TreeDepth);
                if (nodes.Count < 4)
                    return;
                // Picks position 3 onward and needs at least four candidates; the chosen root and
                // its descendants move, and their indices shift by the receiving tree's highest
                // index.
                int n = rand.Next(nodes.Count - 3) + 3;
                InstructionNode nRoot = nodes[n];
                long oldRootIdx = nRoot.ParentIndex;
                List<InstructionNode> oldBranch = new List<InstructionNode>();
                oldBranch = FindBranch(oldBranch, nRoot.Index);
                oldBranch.Add(nRoot);

                List<InstructionNode> pNodes = p.Nodes.FindAll(InstructionNode => InstructionNode.ParentIndex < p.TreeDepth);
                if (pNodes.Count < 4)
                    return;
                int pn = rand.Next(pNodes.Count - 3) + 3;
                InstructionNode pRootNode = pNodes[pn];
                long pNewParentIdx = pRootNode.ParentIndex;
                List<InstructionNode> newBranch = new List<InstructionNode>();
                newBranch = p.FindBranch(newBranch, pRootNode.Index);
                newBranch.Add(pRootNode);

                foreach (InstructionNode node in oldBranch)
                    if (Nodes.Contains(node))
                        Nodes.Remove(node);


                foreach (InstructionNode node in newBranch)
                    if (p.Nodes.Contains(node))
                        p.Nodes.Remove(node);


                long idxOffset = HighestIdx;
                foreach (InstructionNode node in newBranch)
                {
                    long nIdx = node.Index + idxOffset;
                    node.Index = nIdx;
                    node.ParentIndex = node.ParentIndex + idxOffset;
                }
                Nodes.AddRange(newBranch);
                // Reattached after the shift so the root hangs where the removed branch was.
                pRootNode.ParentIndex = oldRootIdx;

                long pidxOffset = p.HighestIdx;
                foreach (InstructionNode node in oldBranch)
                {
                    long pnIdx = node.Index + pidxOffset;
                    node.Index = pnIdx;
                    node.ParentIndex = node.ParentIndex + pidxOffset;
                }
                p.Nodes.AddRange(oldBranch);
                nRoot.ParentIndex = pNewParentIdx;
            }
        }

        #region IComparable members

        /// <summary>
        /// Uses reversed order: fitness 0.8 against 0.5 returns -1, so an ascending sort puts the
        /// fitter tree first. Equal values return 0, and an argument that is not an
        /// InstructionTreeSingle throws on the cast.
        /// </summary>
        public int CompareTo(object o)
        {
            double otherFitness = ((InstructionTreeSingle)o).fitness;
            // first comparison criteria -- single fitness value
            if (this.fitness != otherFitness)
            {
                if (this.fitness < otherFitness)
                    return 1;
                else
                    return -1;
            }
            return 0;
        }

        #endregion
    }
}
