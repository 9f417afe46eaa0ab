/*
 * Encodes a candidate street layout as a flat list of InstructionNode records linked by
 * ParentIndex, for a multi-objective optimizer. Initialize picks the initial network's vertices
 * that lie within the border's bounding box as seeds, and CreateTree grows TreeDepth generations
 * of random segments beneath them. Mutate rewrites the angle, length or connectivity of a few
 * nodes. Crossover swaps a random subtree with another tree and renumbers indices so each list
 * stays unique. All instances draw from one static random generator, and Evaluate stores the
 * fitness list returned by the supplied function.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using QuickGraph;
using Tektosyne.Geometry;
using ZalmeVan.Geometry;
using ZalmeVan.Optimization;
using ZalmeVan.Evaluation;

namespace ZalmeVan.UrbanPattern
{
    [Serializable]
    public class InstructionTree : IMultiChromosome
    {
        #region properties

        public Vector2D Origin { get; set; }

        public ShortestPath ShortestPathes { get; set; }

        public UndirectedGraph<Vector2D, UndirectedEdge<Vector2D>> InitalNetwork { get; set; }

        public UndirectedGraph<Vector2D, UndirectedEdge<Vector2D>> Network { get; set; }

        

        
        /// <summary>
        /// Replaced as a whole when Evaluate completes; the copy constructor copies the values into
        /// a new list, so a clone never shares this list with its source.
        /// </summary>
        protected List<double> m_fitness_values = new List<double>();
        public List<double> FitnessValues
        {
            get
            {
                return m_fitness_values;
            }
        }

        public Poly2D Border { get; set; }

        public int TreeDepth { get; set; }

        /// <summary>
        /// Each node refers to its parent's Index through ParentIndex, and seeds carry -1; after
        /// crossover renumbers branches, Index no longer matches list position.
        /// </summary>
        public List<InstructionNode> Nodes { get; private set; }

        /// <summary>
        /// Scans every node and returns the largest Index, or 0 when the list is empty; crossover
        /// adds this as an offset to incoming nodes.
        /// </summary>
        public long HighestIdx
        {
            get
            {
                long heighestIdx = 0;
                foreach (InstructionNode node in Nodes)
                    if (node.Index > heighestIdx)
                        heighestIdx = node.Index;
                return heighestIdx;
            }
        }

        public int MaxSize { get; private set; }

        #endregion

        #region random values

        /// <summary>
        /// Starting values only: CreateTree replaces all four from ControlParameters before
        /// growing, and Mutate uses whatever values were loaded last.
        /// </summary>
        private int _angleRange = 10;
        private int _lengthRange = 30;
        private int _minLength = 11;
        private int _maxChilds = 4;

        #endregion

       

        public InstructionTree(int treeDepth, UndirectedGraph<Vector2D, UndirectedEdge<Vector2D>> iniNet, Poly2D border)
        {
            Border = border;
            TreeDepth = treeDepth;
            InitalNetwork = iniNet;
            Initialize();
        }

        protected InstructionTree(InstructionTree source)
        {
            // Each node goes through InstructionNode's copy constructor into a new object, so
            // mutating or crossing the clone edits its own nodes.
            Nodes = new List<InstructionNode>();
            foreach (InstructionNode node in source.Nodes)
            {
                InstructionNode sNode = new InstructionNode(node);
                Nodes.Add(sNode);
            }

            // Border and Origin get new instances, but ShortestPathes and both graphs are shared
            // by reference with the source.
            Border = new Poly2D(source.Border);
            Origin = new Vector2D(source.Origin);
            MaxSize = source.MaxSize;
            ShortestPathes = source.ShortestPathes;
            Network = source.Network;
            InitalNetwork = source.InitalNetwork;
            TreeDepth = source.TreeDepth;

            _angleRange = source._angleRange;
            _lengthRange = source._lengthRange;
            _minLength = source._minLength;
            _maxChilds = source._maxChilds;
            m_fitness_values = new List<double>(source.FitnessValues.Count);
            foreach (double fitnessValue in source.FitnessValues)
                m_fitness_values.Add(fitnessValue);
        }

        public void Initialize()
        {
            // Discards any existing nodes, so calling it again, as Generate does, yields a
            // completely new random tree.
            Nodes = new List<InstructionNode>();
            Origin = new Vector2D(0, 0);
            List<InstructionNode> parents = new List<InstructionNode>();


            int index = 0;
            foreach (Vector2D startEdge in InitalNetwork.Vertices)
            {
                // Vertices outside the border's bounding box are skipped; seed indices run 0, 1, 2
                // in vertex enumeration order.
                if (TestSeedNode(startEdge))
                {
                    InstructionNode startNode = new InstructionNode(index);
                    index++;
                    Vector2D sourceNode = new Vector2D(startEdge.X - 0, startEdge.Y - 0);
                    startNode.Position = sourceNode.ToPointD();
                    // A seed stores its absolute position in polar form about (0, 0): a vertex at
                    // (3, 4) gets Length 5 and the angle of that vector.
                    GeoAlgorithms2D.CartesianToPolar(sourceNode, out float sAngle, out float sDistance);
                    startNode.Angle = sAngle;
                    startNode.Length = sDistance;
                    startNode.MaxConnectivity = 4;
                    // ParentIndex -1 marks a root with no parent node.
                    startNode.ParentIndex = -1;
                    Nodes.Add(startNode);
                    // Listing the seed three times makes CreateTree give it exactly three
                    // first-generation children.
                    for (int i = 0; i < 3; i++)
                        parents.Add(startNode);
                }

            }
                CreateTree(parents, TreeDepth);
        }

        /// <summary>
        /// test if nodes is inside the borderpoly
        /// </summary>
        private bool TestSeedNode(Vector2D node)
        {
            // Checks only the axis-aligned bounds, not the polygon outline, and points on an edge
            // count as inside; Bottom is treated as the smaller Y and Top as the larger.
            bool isinside = true;
            if (node.X < Border.Left)
            {
                isinside = false;
            }
            else if (node.Y < Border.Bottom)
            {
                isinside = false;
            }
            else if (node.X > Border.Right)
            {
                isinside = false;
            }
            else if (node.Y > Border.Top)
            {
                isinside = false;
            }

            return isinside;
        }

        public void Generate()
        {
            Initialize();
        }


        /// <summary>
        /// iteratively add branches to patter
        /// </summary>
        /// <param name="parents">the parent branch</param>
        /// <param name="repetitions">coverage steps</param>
        public void CreateTree(List<InstructionNode> parents, int repetitions)
        {
            // Reloads the four ranges from ControlParameters on every call, so changes there take
            // effect at the next growth and in later mutations.
            _angleRange = ControlParameters.AngleRange;
            _lengthRange = ControlParameters.LengthRange;
            _minLength = ControlParameters.MinLength;
            _maxChilds = ControlParameters.MaxChilds;


            List<InstructionNode> currentParents = new List<InstructionNode>();

            // Each pass is one generation: every entry of parents, repeated entries included, gets
            // one new child, and those children form the next parents list.
            while (repetitions > 0)
            {
                foreach (InstructionNode parent in parents)
                {
                    // Index equals Nodes.Count, which keeps indices unique and equal to list
                    // positions while growing. With AngleRange 10, LengthRange 30 and MinLength
                    // 11, the angle falls in -5..4 and the length in 11..40.
                    InstructionNode node = new InstructionNode(Nodes.Count, rand.Next(_angleRange) - (_angleRange / 2), rand.Next(_lengthRange) + _minLength);
                    node.ParentIndex = parent.Index;
                    // With MaxChilds 4, rand.Next(3) + 2 gives a connectivity of 2 to 4.
                    node.MaxConnectivity = rand.Next(_maxChilds - 1) + 2;
                    
                    double testrand = rand.NextDouble();
                    
                    Nodes.Add(node);
                    // The new node is queued 1 to MaxChilds - 1 times, so it gets that many
                    // children in the next generation; with MaxChilds 4 that is one to three.
                    int loop = rand.Next(_maxChilds - 1) + 1;
                    for (int i = 0; i < loop; i++)
                        currentParents.Add(node);
                }
                // Copying into a new list keeps the next generation apart from the queue that is
                // refilled during the following pass.
                parents = new List<InstructionNode>();
                parents.AddRange(currentParents);
                currentParents = new List<InstructionNode>();
                repetitions--;
            }

        }

        /// <summary>
        /// find all nodes that are connected to a parent node (recuurence)
        /// </summary>
        public List<InstructionNode> FindBranch(List<InstructionNode> branchNodes, long parIdx)
        {
            // Works depth-first: appends every direct child of parIdx, then recurses into each
            // child, so the result holds all descendants but not the node parIdx itself. It
            // appends to the caller's list and returns that same list, and it relies on
            // ParentIndex links forming no cycle.
            List<InstructionNode> parents = Nodes.FindAll(InstructionNode => InstructionNode.ParentIndex == parIdx);
            if (parents.Count > 0)
            {
                branchNodes.AddRange(parents);
                foreach (InstructionNode parent in parents)
                    FindBranch(branchNodes, parent.Index);
            }
            return branchNodes;
        }

        /// <summary>
        /// create streetPattern
        /// </summary>
        public UndirectedGraph<Vector2D, UndirectedEdge<Vector2D>> CreateStreetNetwork()
        {
            // Builds a StreetPattern from Border, runs CleanUp and returns its QuickGraph graph.
            StreetPattern StreetPattern = new StreetPattern(Border);

            StreetPattern.CleanUp();
           
            return StreetPattern.QGraph;
        }

        public IMultiChromosome CreateNew()
        {
            // A fresh random tree with the same depth, initial network and border; no nodes or
            // fitness values are carried over.
            return new InstructionTree(TreeDepth, InitalNetwork, Border);
        }

        public IMultiChromosome Clone()
        {
            // The copy keeps node values, settings and fitness values; Generation and ResultID are
            // not copied.
            return new InstructionTree(this);
        }

        /// <summary>
        /// mutate a specific range of nodes
        /// </summary>
        public void Mutate()
        {
            // Candidates are nodes whose ParentIndex is at most TreeDepth, which includes seeds
            // with ParentIndex -1.
            List<InstructionNode> nodes = Nodes.FindAll(InstructionNode => InstructionNode.ParentIndex <= TreeDepth);
            // Mutates 5% of the candidates, rounded up: 40 candidates give 2 mutations, and 1 to
            // 20 candidates give 1.
            int mutationCount = Convert.ToInt16(Math.Ceiling(nodes.Count * 0.05));

            // One draw picks the kind of change for the whole call: below 0.25 the angle, below
            // 0.5 the length, otherwise connectivity, so half of all calls change only
            // connectivity.
            double mutatetype = rand.NextDouble();

            for (int i = 0; i < mutationCount; i++)
            {
                // Positions 0 and 1 of the candidate list are never picked, and the same node can
                // be picked more than once.
                InstructionNode node = nodes[rand.Next(nodes.Count - 2) + 2];
                if (mutatetype < 0.25)
                {
                    node.Angle = rand.Next(_angleRange) - (_angleRange / 2);
                }
                else if (mutatetype < 0.5)
                {
                    node.Length = rand.Next(_lengthRange) + _minLength;
                }
                else
                {
                    node.MaxConnectivity = rand.Next(_maxChilds - 1) + 2;
                }

            }
        }

        public void Crossover(IMultiChromosome pair)
        {
            MyCrossover(pair);
        }

        public void MyCrossover(IMultiChromosome pair)
        {
            // A null pair skips the swap; the direct cast throws InvalidCastException for any
            // other chromosome type.
            InstructionTree p = (InstructionTree)pair;

            if (p != null)
            {
                // Candidate subtree roots are nodes whose ParentIndex is below TreeDepth; with
                // fewer than four candidates both trees stay unchanged.
                List<InstructionNode> nodes = Nodes.FindAll(InstructionNode => InstructionNode.ParentIndex < TreeDepth);
                if (nodes.Count < 4)
                    return;
                // Picks list position 3 or later, so the first three candidates are never swapped
                // out.
                int n = rand.Next(nodes.Count - 3) + 3;
                InstructionNode nRoot = nodes[n];
                long oldRootIdx = nRoot.ParentIndex;
                List<InstructionNode> oldBranch = new List<InstructionNode>();
                // The branch holds the root's descendants with the root itself appended last.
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

                // The removed node objects are moved, not copied, into the partner's list further
                // down.
                foreach (InstructionNode node in oldBranch)
                    if (Nodes.Contains(node))
                        Nodes.Remove(node);


                foreach (InstructionNode node in newBranch)
                    if (p.Nodes.Contains(node))
                        p.Nodes.Remove(node);


                // The offset is this tree's highest index after removal. An incoming node with
                // Index 45 and ParentIndex 30 under offset 120 becomes 165 with parent 150, which
                // keeps links inside the branch intact and clear of existing indices.
                long idxOffset = HighestIdx;
                foreach (InstructionNode node in newBranch)
                {
                    long nIdx = node.Index + idxOffset;
                    node.Index = nIdx;
                    node.ParentIndex = node.ParentIndex + idxOffset;
                }
                Nodes.AddRange(newBranch);
                // This must follow the offset loop, which also shifted the root's old parent; it
                // hangs the branch where the removed one used to be.
                pRootNode.ParentIndex = oldRootIdx;

                // Same renumbering in the partner, using its highest index after it lost its own
                // branch.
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




        /// <summary>
        /// not implemented
        /// </summary>
        public void Adapt()
        {
        }


        /// <summary>
        /// genetic algorithm random number generator
        /// </summary>
        protected static AForge.ThreadSafeRandom rand = new AForge.ThreadSafeRandom();

        public void AssignResult(object result)
        {
        }

        /// <summary>
        /// Evaluates the chromosome with the fitness function and keeps its values; the caller
        /// awaits the returned task before it reads FitnessValues.
        /// </summary>
        public async Task Evaluate(IMultiFitnessFunction function, bool calculate = true)
        {
            m_fitness_values = await function.Evaluate(this, calculate);
        }

        public int Generation { get; set; }

        public int ResultID { get; set; }
    }
}
