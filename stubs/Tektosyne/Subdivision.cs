// Stands in for the Tektosyne library, which is not served here: own code, called members only.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Tektosyne.Geometry
{
    /// <summary>One direction of an edge of a Subdivision; its twin runs the other way.</summary>
    public class SubdivisionEdge
    {
        public int Key { get; internal set; }
        public PointD Origin { get; internal set; }
        public PointD Destination { get; internal set; }
        public SubdivisionEdge Twin { get; internal set; }

        public LineD ToLine() => new LineD(Origin, Destination);
    }

    /// <summary>Orders points by Y, then X.</summary>
    public class PointDComparerY : IComparer<PointD>
    {
        public int Compare(PointD a, PointD b)
        {
            int result = a.Y.CompareTo(b.Y);
            return result != 0 ? result : a.X.CompareTo(b.X);
        }
    }

    /// <summary>
    /// A planar graph of PointD vertices and straight edges that never cross. Each edge is kept
    /// as two directed edges with keys of their own.
    /// </summary>
    [Serializable]
    public class Subdivision
    {
        private readonly SortedDictionary<int, SubdivisionEdge> _edges = new SortedDictionary<int, SubdivisionEdge>();
        private int _nextKey;

        /// <summary>Each vertex with one of the edges that leave it (null for a lone vertex).</summary>
        public SortedList<PointD, SubdivisionEdge> Vertices { get; } = new SortedList<PointD, SubdivisionEdge>(new PointDComparerY());

        public IEnumerable<PointD> Nodes => Vertices.Keys;

        public bool Contains(PointD q) => Vertices.ContainsKey(q);

        public double GetDistance(PointD source, PointD target) => (target - source).Length;

        public IList<PointD> GetNeighbors(PointD q) =>
            _edges.Values.Where(e => e.Origin == q).Select(e => e.Destination).ToList();

        /// <summary>The vertex nearest to q.</summary>
        public PointD GetNearestNode(PointD q) => Vertices.Keys[FindNearestVertex(q)];

        /// <summary>The index in Vertices of the vertex nearest to q; -1 when there is none.</summary>
        public int FindNearestVertex(PointD q)
        {
            int best = -1;
            double bestDistance = double.MaxValue;
            for (int i = 0; i < Vertices.Count; i++)
            {
                double distance = GetDistance(q, Vertices.Keys[i]);
                if (distance < bestDistance)
                {
                    bestDistance = distance;
                    best = i;
                }
            }
            return best;
        }

        /// <summary>The directed edge nearest to q, and its distance; null when there are no edges.</summary>
        public SubdivisionEdge FindNearestEdge(PointD q, out double distance)
        {
            SubdivisionEdge best = null;
            double bestSquared = double.MaxValue;
            foreach (SubdivisionEdge edge in _edges.Values)
            {
                double squared = edge.ToLine().DistanceSquared(q);
                if (squared < bestSquared)
                {
                    bestSquared = squared;
                    best = edge;
                }
            }
            distance = best == null ? double.MaxValue : Math.Sqrt(bestSquared);
            return best;
        }

        /// <summary>The directed edge from origin to destination, or null.</summary>
        public SubdivisionEdge FindEdge(PointD origin, PointD destination) =>
            _edges.Values.FirstOrDefault(e => e.Origin == origin && e.Destination == destination);

        public SubdivisionEdge AddEdge(PointD start, PointD end)
        {
            return AddEdge(start, end, out _, out _);
        }

        /// <summary>
        /// Adds the edge from start to end and gives the keys of its two directions. An edge of no
        /// length, one that repeats an existing edge, or one that crosses or touches another edge
        /// anywhere but at a shared vertex is refused: no edge, null, and -1 in both keys.
        /// </summary>
        public SubdivisionEdge AddEdge(PointD start, PointD end, out int startKey, out int endKey)
        {
            startKey = endKey = -1;
            if (start == end || FindEdge(start, end) != null || !IsFree(new LineD(start, end), null))
                return null;
            var edge = new SubdivisionEdge { Key = _nextKey++, Origin = start, Destination = end };
            var twin = new SubdivisionEdge { Key = _nextKey++, Origin = end, Destination = start, Twin = edge };
            edge.Twin = twin;
            _edges.Add(edge.Key, edge);
            _edges.Add(twin.Key, twin);
            if (!Vertices.ContainsKey(start) || Vertices[start] == null) Vertices[start] = edge;
            if (!Vertices.ContainsKey(end) || Vertices[end] == null) Vertices[end] = twin;
            startKey = edge.Key;
            endKey = twin.Key;
            return edge;
        }

        /// <summary>Removes the edge with this key (either direction) and any vertex left without edges.</summary>
        public bool RemoveEdge(int key)
        {
            SubdivisionEdge edge;
            if (!_edges.TryGetValue(key, out edge))
                return false;
            _edges.Remove(edge.Key);
            _edges.Remove(edge.Twin.Key);
            UpdateVertex(edge.Origin);
            UpdateVertex(edge.Destination);
            return true;
        }

        /// <summary>
        /// Moves the vertex at this index of Vertices to target, with its edges. Refused when target
        /// is already a vertex or when a moved edge would cross another.
        /// </summary>
        public bool MoveVertex(int index, PointD target)
        {
            if (index < 0 || index >= Vertices.Count || Vertices.ContainsKey(target))
                return false;
            PointD source = Vertices.Keys[index];
            List<SubdivisionEdge> moved = _edges.Values.Where(e => e.Origin == source).ToList();
            HashSet<SubdivisionEdge> ignore = new HashSet<SubdivisionEdge>(moved.Concat(moved.Select(e => e.Twin)));
            foreach (SubdivisionEdge edge in moved)
            {
                if (edge.Destination == target || !IsFree(new LineD(target, edge.Destination), ignore, source))
                    return false;
            }
            foreach (SubdivisionEdge edge in moved)
            {
                edge.Origin = target;
                edge.Twin.Destination = target;
            }
            SubdivisionEdge first = Vertices[source];
            Vertices.Remove(source);
            Vertices.Add(target, first);
            return true;
        }

        /// <summary>One line per edge, from the origin of its lower key.</summary>
        public LineD[] ToLines() =>
            _edges.Values.Where(e => e.Key < e.Twin.Key).Select(e => e.ToLine()).ToArray();

        /// <summary>
        /// Builds a subdivision of the lines, split where they cross; points closer than epsilon
        /// become one vertex.
        /// </summary>
        public static Subdivision FromLines(LineD[] lines, double epsilon)
        {
            var vertices = new List<PointD>();
            Func<PointD, PointD> snap = p =>
            {
                foreach (PointD v in vertices)
                    if ((v - p).Length <= epsilon) return v;
                vertices.Add(p);
                return p;
            };
            var cuts = lines.Select(l => new List<PointD> { snap(l.Start), snap(l.End) }).ToList();
            for (int i = 0; i < lines.Length; i++)
            {
                for (int j = i + 1; j < lines.Length; j++)
                {
                    LineIntersection crossing = lines[i].Intersect(lines[j]);
                    if (crossing.Exists)
                    {
                        PointD shared = snap(crossing.Shared.Value);
                        cuts[i].Add(shared);
                        cuts[j].Add(shared);
                    }
                }
            }
            var result = new Subdivision();
            for (int i = 0; i < lines.Length; i++)
            {
                LineD line = lines[i];
                List<PointD> points = cuts[i].Distinct()
                    .OrderBy(p => (p.X - line.Start.X) * (line.End.X - line.Start.X) + (p.Y - line.Start.Y) * (line.End.Y - line.Start.Y))
                    .ToList();
                for (int k = 0; k + 1 < points.Count; k++)
                {
                    if (result.FindEdge(points[k], points[k + 1]) == null)
                        result.AddEdge(points[k], points[k + 1]);
                }
            }
            return result;
        }

        private bool IsFree(LineD line, HashSet<SubdivisionEdge> ignore, PointD? moving = null)
        {
            foreach (SubdivisionEdge edge in _edges.Values)
            {
                if (edge.Key > edge.Twin.Key || (ignore != null && ignore.Contains(edge)))
                    continue;
                LineD other = edge.ToLine();
                bool sharesVertex = other.Start == line.Start || other.Start == line.End || other.End == line.Start || other.End == line.End;
                LineIntersection crossing = line.Intersect(other);
                if (crossing.Shared == null)
                {
                    if (Collinear(line, other) && Overlaps(line, other))
                        return false;
                    continue;
                }
                // Edges that are not parallel and share a vertex meet only there.
                if (crossing.Exists && !sharesVertex)
                    return false;
            }
            foreach (PointD vertex in Vertices.Keys)
            {
                if (vertex != line.Start && vertex != line.End && vertex != moving && line.DistanceSquared(vertex) == 0)
                    return false;
            }
            return true;
        }

        private static bool Collinear(LineD a, LineD b)
        {
            double ax = a.End.X - a.Start.X, ay = a.End.Y - a.Start.Y;
            return ax * (b.Start.Y - a.Start.Y) - ay * (b.Start.X - a.Start.X) == 0;
        }

        private static bool Overlaps(LineD a, LineD b)
        {
            double ax = a.End.X - a.Start.X, ay = a.End.Y - a.Start.Y;
            double length2 = ax * ax + ay * ay;
            Func<PointD, double> along = p => ((p.X - a.Start.X) * ax + (p.Y - a.Start.Y) * ay) / length2;
            double u0 = along(b.Start), u1 = along(b.End);
            return Math.Max(u0, u1) > 0 && Math.Min(u0, u1) < 1;
        }

        private void UpdateVertex(PointD vertex)
        {
            SubdivisionEdge leaving = _edges.Values.FirstOrDefault(e => e.Origin == vertex);
            if (leaving == null) Vertices.Remove(vertex);
            else Vertices[vertex] = leaving;
        }
    }
}
