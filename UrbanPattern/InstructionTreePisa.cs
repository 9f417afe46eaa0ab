/*
 * Encodes a street layout as an InstructionNodeAbsolute list linked by ParentIndex, serving as a
 * chromosome for the PISA-based multi-objective base class. Seeds inside the border's bounding box
 * start TreeDepth generations of random segments. Mutation rewrites angles, lengths or
 * connectivity, and crossover exchanges renumbered subtrees with another instance.
 * CreateStreetNetwork hands the tree and the initial network to StreetPattern to grow a graph.
 * Each instance takes an ID from the base class's shared counter, and shortest-path results arrive
 * through AssignResult.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using OpenTK;
using QuickGraph;
using Tektosyne.Geometry;
using ZalmeVan.Geometry;
using ZalmeVan.Optimization;
using ZalmeVan.Evaluation;

namespace ZalmeVan.UrbanPattern
{
    [Serializable]
    public class InstructionTreePisa : MultiPisaChromosomeBase
    {
        #region properties

        public Vector2d Origin { get; set; }

        

        public ShortestPath ShortestPathes { get; set; }

        public UndirectedGraph<Vector2d, UndirectedEdge<Vector2d>> InitalNetwork { get; set; }

        public UndirectedGraph<Vector2d, UndirectedEdge<Vector2d>> Network { get; set; }

        /// <summary>
        /// Stores the result only when its runtime type is exactly ShortestPath; other types,
        /// subclasses included, are ignored, and a null result throws on GetType.
        /// </summary>
        public override void AssignResult(object result)
        {
                    if (result.GetType() == typeof(ShortestPath))
                    ShortestPathes = (ShortestPath)result;
        }

        public Poly2D Border { get; set; }

        public int TreeDepth { get; set; }

        /// <summary>
        /// Seeds have ParentIndex -1, and every other node points at its parent's Index, which
        /// stops matching list position once crossover renumbers branches.
        /// </summary>
        public List<InstructionNodeAbsolute> Nodes { get; private set; }

        /// <summary>
        /// Largest Index in Nodes, starting from 0, so an empty tree gives 0; crossover uses it as
        /// the renumbering offset.
        /// </summary>
        public long HighestIdx
        {
            get
            {
                long highestIdx = 0;
                foreach (InstructionNodeAbsolute node in Nodes)
                    if (node.Index > highestIdx)
                        highestIdx = node.Index;
                return highestIdx;
            }
        }

        public int MaxSize { get; private set; }

        #endregion

        #region random values

        /// <summary>
        /// Overwritten from ControlParameters whenever CreateTree runs; until then these are the
        /// values Mutate would use.
        /// </summary>
        private int _angleRange = 10;
        private int _lengthRange = 30;
        private int _minLength = 11;
        private int _maxChilds = 4;

        #endregion

        /// <summary>
        /// constructor
        /// </summary>
        public InstructionTreePisa(int treeDepth, UndirectedGraph<Vector2d, UndirectedEdge<Vector2d>> iniNet, Poly2D border, int identity = -1)
        {
            Border = border;
            TreeDepth = treeDepth;
            InitalNetwork = iniNet;
            Initialize();
            // An identity of -1 takes the next value of the shared static m_LastID and advances
            // it; any other value is used unchanged as the ID and leaves the counter alone.
            m_ID = identity == -1 ? MultiPisaChromosomeBase.m_LastID++ : identity;
        }

        /// <summary>
        /// copy constructor
        /// </summary>
        public InstructionTreePisa(InstructionTreePisa source)
        {
            // Nodes are rebuilt through InstructionNodeAbsolute's copy constructor, so later edits to the
            // copy leave the source's node objects untouched.
            Nodes = new List<InstructionNodeAbsolute>();
            foreach (InstructionNodeAbsolute node in source.Nodes)
            {
                InstructionNodeAbsolute sNode = new InstructionNodeAbsolute(node);
                Nodes.Add(sNode);
            }

            // Border and Origin are new instances, while the shortest-path result and both graphs
            // stay shared with the source.
            Border = new Poly2D(source.Border);
            Origin = source.Origin;
            MaxSize = source.MaxSize;
            ShortestPathes = source.ShortestPathes;
            Network = source.Network;
            InitalNetwork = source.InitalNetwork;
            TreeDepth = source.TreeDepth;

            _angleRange = source._angleRange;
            _lengthRange = source._lengthRange;
            _minLength = source._minLength;
            _maxChilds = source._maxChilds;
            // A copy always gets a fresh ID, never the source's ID.
            m_ID = MultiPisaChromosomeBase.m_LastID++;
            m_fitness_values = new List<double>(source.FitnessValues.Count);
            foreach (double fitnessValue in source.FitnessValues)
                m_fitness_values.Add(fitnessValue);
        }



        /// <summary>
        /// create a tree of nodes
        /// </summary>
        public void Initialize()
        {
            // Resets the node list, so Generate replaces the whole tree.
            Nodes = new List<InstructionNodeAbsolute>();
            Origin = new Vector2d(0, 0);
            List<InstructionNodeAbsolute> parents = new List<InstructionNodeAbsolute>();


            int index = 0;
            foreach (Vector2d vertex in InitalNetwork.Vertices)
            {
                // Seeds pass a bounding-box test and are numbered in the order the initial network
                // enumerates its vertices.
                if (TestSeedNode(vertex))
                {
                    InstructionNodeAbsolute startNode = new InstructionNodeAbsolute(index);
                    index++;
                    Vector2d sourceNode = new Vector2d(vertex.X - 0, vertex.Y - 0);
                    startNode.Position = sourceNode;
                    // Angle and Length hold the seed's polar coordinates about (0, 0); for
                    // example, a vertex at (6, 8) gets Length 10.
                    GeoAlgorithms2D.CartesianToPolar(sourceNode, out float sAngle, out float sDistance);
                    startNode.Angle = sAngle;
                    startNode.Length = sDistance;
                    startNode.MaxConnectivity = 4;
                    startNode.ParentIndex = -1;
                    Nodes.Add(startNode);
                    // Three entries per seed give each seed three children in the first
                    // generation.
                    for (int i = 0; i < 3; i++)
                        parents.Add(startNode);
                }

            }
            CreateTree(parents, TreeDepth);
        }

        private bool TestSeedNode(Vector2d node)
        {
            // Axis-aligned test only: a point inside the box but outside a non-rectangular border
            // still passes, and so do points on the box edge.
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

        public override void Generate()
        {
            Initialize();
        }


        /// <summary>
        /// iteratively add branches to patter
        /// </summary>
        /// <param name="parents">the parent branch</param>
        /// <param name="repetitions">coverage steps</param>
        public void CreateTree(List<InstructionNodeAbsolute> parents, int repetitions)
        {
            // On each call, all four ranges come from ControlParameters and replace the field
            // values.
            _angleRange = ControlParameters.AngleRange;
            _lengthRange = ControlParameters.LengthRange;
            _minLength = ControlParameters.MinLength;
            _maxChilds = ControlParameters.MaxChilds;

            List<InstructionNodeAbsolute> currentParents = new List<InstructionNodeAbsolute>();
            // Runs `repetitions` generations; with 5 seeds and repetitions 1, the tree gains 15
            // nodes.
            while (repetitions > 0)
            {
                foreach (InstructionNodeAbsolute parent in parents)
                {
                    // Using Nodes.Count as Index keeps it equal to list position during growth.
                    // Subtracting AngleRange / 2 centres the angle, so 10 gives -5..4; the length
                    // runs from MinLength to MinLength + LengthRange - 1.
                    InstructionNodeAbsolute node = new InstructionNodeAbsolute(Nodes.Count, Rnd.Next(_angleRange) - (_angleRange / 2), Rnd.Next(_lengthRange) + _minLength);
                    node.ParentIndex = parent.Index;
                    // Gives 2 to MaxChilds, since Next(MaxChilds - 1) returns 0 to MaxChilds - 2.
                    node.MaxConnectivity = Rnd.Next(_maxChilds - 1) + 2;
                    
                    double testrand = Rnd.NextDouble();
                    Nodes.Add(node);
                    // Queues 1 to MaxChilds - 1 copies, which becomes the number of children in
                    // the next generation; children of the final generation's queue are never
                    // created.
                    int loop = Rnd.Next(_maxChilds - 1) + 1;
                    for (int i = 0; i < loop; i++)
                        currentParents.Add(node);
                }
                // The queued nodes become the next generation's parents, and a fresh queue starts.
                parents = new List<InstructionNodeAbsolute>();
                parents.AddRange(currentParents);
                currentParents = new List<InstructionNodeAbsolute>();
                repetitions--;
            }

        }

        /// <summary>
        /// find all nodes that are connected to a parent node (recuurence)
        /// </summary>
        public List<InstructionNodeAbsolute> FindBranch(List<InstructionNodeAbsolute> branchNodes, long parIdx)
        {
            // Recursively collects all descendants of parIdx, excluding parIdx itself, into the
            // list passed in, which is also returned; ParentIndex cycles would recurse without
            // end.
            List<InstructionNodeAbsolute> parents = Nodes.FindAll(node => node.ParentIndex == parIdx);
            if (parents.Count > 0)
            {
                branchNodes.AddRange(parents);
                foreach (InstructionNodeAbsolute parent in parents)
                    FindBranch(branchNodes, parent.Index);
            }
            return branchNodes;
        }

        /// <summary>
        /// create streetPattern
        /// </summary>
        public UndirectedGraph<Vector2d, UndirectedEdge<Vector2d>> CreateStreetNetwork()
        {
            // The pattern starts from the border; GrowStreetPatternNew then receives this tree and
            // the initial network, and CleanUp runs after growth, before QGraph is returned.
            StreetPattern streetPattern = new StreetPattern(Border);
            Subdivision subdiv = new Subdivision();
            foreach (UndirectedEdge<Vector2d> edge in InitalNetwork.Edges)
                subdiv.AddEdge(edge.Source.ToPointD(), edge.Target.ToPointD());
            streetPattern.GrowStreetPatternNew(this, InitalNetwork);
            streetPattern.CleanUp();
           
            return streetPattern.QGraph;
        }

        /// <summary>
        /// A new random tree with this depth, network and border, and a newly drawn ID.
        /// </summary>
        public override IMultiChromosome CreateNew()
        {
            return new InstructionTreePisa(TreeDepth, InitalNetwork, Border);
        }

        public override IMultiChromosome Clone()
        {
            // The copy keeps nodes, fitness values and settings but gets a new ID.
            return new InstructionTreePisa(this);
        }

        /// <summary>
        /// mutate a specific range of nodes
        /// </summary>
        public override void Mutate()
        {
            // Candidates are nodes with ParentIndex up to TreeDepth, seeds included.
            List<InstructionNodeAbsolute> nodes = Nodes.FindAll(node => node.ParentIndex <= TreeDepth);
            // Takes 5% of the candidates, rounded up: 21 candidates give 2 mutations.
            int mutationCount = Convert.ToInt16(Math.Ceiling(nodes.Count * 0.05));

            // The draw is made once, so every mutation in a call changes the same attribute: angle
            // with probability 0.25, length 0.25, connectivity 0.5.
            double mutatetype = Rnd.NextDouble();

            for (int i = 0; i < mutationCount && nodes.Count > 2; i++)
            {
                // Picks from list position 2 onward, and repeats are possible.
                InstructionNodeAbsolute node = nodes[Rnd.Next(nodes.Count - 2) + 2];
                if (mutatetype < 0.25)
                {
                    node.Angle = Rnd.Next(_angleRange) - (_angleRange / 2);
                }
                else if (mutatetype < 0.5)
                {
                    node.Length = Rnd.Next(_lengthRange) + _minLength;
                }
                else
                {
                    node.MaxConnectivity = Rnd.Next(_maxChilds - 1) + 2;
                }

            }
        }

        public override void Crossover(IMultiChromosome pair)
        {
            MyCrossover(pair);
        }

        public void MyCrossover(IMultiChromosome pair)
        {
            // A null pair does nothing, and a pair that is not an InstructionTreePisa makes the
            // cast throw.
            InstructionTreePisa p = (InstructionTreePisa)pair;

            if (p != null)
            {
                List<InstructionNodeAbsolute> nodes = Nodes.FindAll(node => node.ParentIndex < TreeDepth);
                if (nodes.Count < 4)
                    return;
                // Picks position 3 or later; a tree with fewer than four candidates is left as it
                // is.
                int n = Rnd.Next(nodes.Count - 3) + 3;
                InstructionNodeAbsolute nRoot = nodes[n];
                long oldRootIdx = nRoot.ParentIndex;
                List<InstructionNodeAbsolute> oldBranch = new List<InstructionNodeAbsolute>();
                // Collects the descendants first, then appends the chosen root.
                oldBranch = FindBranch(oldBranch, nRoot.Index);
                oldBranch.Add(nRoot);

                List<InstructionNodeAbsolute> pNodes = p.Nodes.FindAll(node => node.ParentIndex < p.TreeDepth);
                if (pNodes.Count < 4)
                    return;
                int pn = Rnd.Next(pNodes.Count - 3) + 3;
                InstructionNodeAbsolute pRootNode = pNodes[pn];
                long pNewParentIdx = pRootNode.ParentIndex;
                List<InstructionNodeAbsolute> newBranch = new List<InstructionNodeAbsolute>();
                newBranch = p.FindBranch(newBranch, pRootNode.Index);
                newBranch.Add(pRootNode);

                // Both branches leave their lists before renumbering, so HighestIdx reflects only
                // the remaining nodes.
                foreach (InstructionNodeAbsolute node in oldBranch)
                    if (Nodes.Contains(node))
                        Nodes.Remove(node);


                foreach (InstructionNodeAbsolute node in newBranch)
                    if (p.Nodes.Contains(node))
                        p.Nodes.Remove(node);


                // For example, with a remaining maximum index of 80, an incoming node 12 with
                // parent 9 becomes 92 with parent 89, so internal links survive and cannot collide
                // with existing indices.
                long idxOffset = HighestIdx;
                foreach (InstructionNodeAbsolute node in newBranch)
                {
                    long nIdx = node.Index + idxOffset;
                    node.Index = nIdx;
                    node.ParentIndex = node.ParentIndex + idxOffset;
                }
                Nodes.AddRange(newBranch);
                // Set after the loop because the loop also shifted the root's parent; the branch
                // now hangs from the parent of the removed branch.
                pRootNode.ParentIndex = oldRootIdx;

                // Mirror step for the partner, offset by the partner's own remaining maximum.
                long pidxOffset = p.HighestIdx;
                foreach (InstructionNodeAbsolute node in oldBranch)
                {
                    long pnIdx = node.Index + pidxOffset;
                    node.Index = pnIdx;
                    node.ParentIndex = node.ParentIndex + pidxOffset;
                }
                p.Nodes.AddRange(oldBranch);
                // Attaches the outgoing branch where the partner's branch used to hang.
                nRoot.ParentIndex = pNewParentIdx;

            }
        }   



        /// <summary>
        /// genetic algorithm random number generator
        /// </summary>
        public static Random Rnd = new Random();
    }
}
