// Stands in for the PISA selector programs (spea2, spam), which cannot be had here: one program
// that speaks the PISA file protocol and selects for both names by SPEA2's environmental
// selection (strength, raw fitness and density, archive truncation by nearest distances) and
// binary tournaments. Own code written from the protocol.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;

namespace PisaSelector
{
    public static class Program
    {
        static string prefix;

        /// <summary>selector paramfile fileprefix pollseconds</summary>
        public static int Main(string[] args)
        {
            Dictionary<string, string> parameters = ReadPairs(args[0]);
            prefix = args[1];
            int poll = (int)(double.Parse(args[2], CultureInfo.InvariantCulture) * 1000);
            Dictionary<string, string> cfg = ReadPairs(prefix + "cfg");
            int alpha = int.Parse(cfg["alpha"]), mu = int.Parse(cfg["mu"]), dim = int.Parse(cfg["dim"]);
            string seed;
            var random = new Random(parameters.TryGetValue("seed", out seed) ? (int)long.Parse(seed, CultureInfo.InvariantCulture) : 0);
            var archive = new Dictionary<int, double[]>();
            while (true)
            {
                string state = File.Exists(prefix + "sta") ? File.ReadAllText(prefix + "sta").Trim() : "";
                if (state == "1" || state == "3")
                {
                    foreach (var individual in ReadIndividuals(state == "1" ? "ini" : "var", dim))
                        archive[individual.Key] = individual.Value;
                    Dictionary<int, double> fitness = Fitness(archive);
                    foreach (int id in Truncate(archive, fitness, alpha))
                        archive.Remove(id);
                    fitness = Fitness(archive);
                    List<int> ids = archive.Keys.ToList();
                    var selected = new List<int>();
                    for (int i = 0; i < mu && ids.Count > 0; i++)
                    {
                        int a = ids[random.Next(ids.Count)], b = ids[random.Next(ids.Count)];
                        selected.Add(fitness[a] <= fitness[b] ? a : b);
                    }
                    WriteIds("arc", ids);
                    WriteIds("sel", selected);
                    File.WriteAllText(prefix + "sta", "2");
                }
                else if (state == "4")
                {
                    File.WriteAllText(prefix + "sta", "5");
                    return 0;
                }
                Thread.Sleep(poll);
            }
        }

        static Dictionary<string, string> ReadPairs(string file)
        {
            return File.ReadAllLines(file).Select(l => l.Split((char[])null, StringSplitOptions.RemoveEmptyEntries))
                .Where(w => w.Length >= 2).ToDictionary(w => w[0], w => w[1]);
        }

        static Dictionary<int, double[]> ReadIndividuals(string file, int dim)
        {
            string[] words = File.ReadAllText(prefix + file).Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
            int count = int.Parse(words[0], CultureInfo.InvariantCulture);
            var result = new Dictionary<int, double[]>();
            for (int i = 1; i + dim < count + 1; i += dim + 1)
                result[int.Parse(words[i], CultureInfo.InvariantCulture)] =
                    words.Skip(i + 1).Take(dim).Select(w => double.Parse(w, CultureInfo.InvariantCulture)).ToArray();
            File.WriteAllText(prefix + file, "0");
            return result;
        }

        static void WriteIds(string file, List<int> ids)
        {
            File.WriteAllText(prefix + file, ids.Count + "\n" + string.Join("\n", ids) + (ids.Count > 0 ? "\n" : "") + "END\n");
        }

        static bool Dominates(double[] a, double[] b)
        {
            return a.Zip(b, (x, y) => x <= y).All(t => t) && a.Zip(b, (x, y) => x < y).Any(t => t);
        }

        static double Distance(double[] a, double[] b)
        {
            return Math.Sqrt(a.Zip(b, (x, y) => (x - y) * (x - y)).Sum());
        }

        /// <summary>SPEA2 fitness: raw fitness (strengths of the dominators) plus density from the k-th nearest distance; below 1 is non-dominated.</summary>
        static Dictionary<int, double> Fitness(Dictionary<int, double[]> population)
        {
            var strength = population.ToDictionary(p => p.Key, p => population.Count(q => Dominates(p.Value, q.Value)));
            int k = (int)Math.Sqrt(population.Count);
            return population.ToDictionary(p => p.Key, p =>
            {
                double raw = population.Where(q => Dominates(q.Value, p.Value)).Sum(q => strength[q.Key]);
                List<double> distances = population.Where(q => q.Key != p.Key).Select(q => Distance(p.Value, q.Value)).OrderBy(d => d).ToList();
                double kth = distances.Count == 0 ? 0 : distances[Math.Min(k, distances.Count) - 1];
                return raw + 1.0 / (kth + 2);
            });
        }

        /// <summary>
        /// The ids to drop so that alpha remain: all non-dominated ones are kept, filled up with the
        /// fittest dominated ones; too many non-dominated ones are thinned by removing, one at a
        /// time, the one nearest to another (ties broken by the next nearest distances).
        /// </summary>
        static List<int> Truncate(Dictionary<int, double[]> population, Dictionary<int, double> fitness, int alpha)
        {
            List<int> kept = population.Keys.Where(id => fitness[id] < 1).ToList();
            if (kept.Count < alpha)
                kept.AddRange(population.Keys.Where(id => fitness[id] >= 1).OrderBy(id => fitness[id]).Take(alpha - kept.Count));
            while (kept.Count > alpha)
            {
                int crowded = kept.OrderBy(id => kept.Where(o => o != id).Select(o => Distance(population[id], population[o])).OrderBy(d => d).ToList(),
                    Comparer<List<double>>.Create((a, b) =>
                    {
                        for (int i = 0; i < a.Count; i++)
                            if (a[i] != b[i]) return a[i].CompareTo(b[i]);
                        return 0;
                    })).First();
                kept.Remove(crowded);
            }
            return population.Keys.Except(kept).ToList();
        }
    }
}
