/*
 * Selection through a PISA selector program: the population's objective values go to the selector
 * through the protocol's files under one prefix (cfg, ini, var, sel, arc, sta), and the
 * individuals that the selector keeps in its archive stay in the list. The selector keeps running
 * between calls; Dispose asks it to end.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;

namespace ZalmeVan.Optimization.SelectionAlgorithms.PISA
{
    [Serializable]
    public abstract class PisaWrapper : IMultiSelectionMethod, IDisposable
    {
        private const int PollMilliseconds = 10;
        private static readonly TimeSpan AnswerTimeout = TimeSpan.FromSeconds(60);

        private readonly int lambda;
        private readonly int mu;
        private readonly int dimension;
        private readonly Dictionary<int, IMultiChromosome> individuals = new Dictionary<int, IMultiChromosome>();
        private int lastId;
        private string prefix;
        [NonSerialized]
        private Process selector;

        protected PisaWrapper(int lambda, int mu, int dimension)
        {
            this.lambda = lambda;
            this.mu = mu;
            this.dimension = dimension;
        }

        /// <summary>The selector's parameters, written to its parameter file one "name value" line each.</summary>
        public abstract Dictionary<string, string> GetParams();

        protected abstract string GetSelectorParamsPath();

        protected abstract string GetSelectorExecutablePath();

        /// <summary>
        /// Hands the chromosomes that the selector has not seen to it (all of them, with an
        /// archive of size, on the first call), waits for its answer and keeps in the list the
        /// chromosomes of its archive.
        /// </summary>
        public void ApplySelection(List<IMultiChromosome> chromosomes, int size)
        {
            if (selector == null)
            {
                prefix = Path.Combine(Path.GetTempPath(), "pisa_" + Guid.NewGuid().ToString("N") + "_");
                File.WriteAllText(prefix + "cfg", string.Format(CultureInfo.InvariantCulture,
                    "alpha {0}\nmu {1}\nlambda {2}\ndim {3}\n", size, mu, lambda, dimension));
                WriteIndividuals("ini", chromosomes);
                WriteState(1);
                string parameterFile = Resolve(GetSelectorParamsPath());
                Directory.CreateDirectory(Path.GetDirectoryName(parameterFile));
                File.WriteAllLines(parameterFile, GetParams().Select(p => p.Key + " " + p.Value));
                selector = Process.Start(new ProcessStartInfo(Resolve(GetSelectorExecutablePath()),
                    string.Format(CultureInfo.InvariantCulture, "\"{0}\" \"{1}\" {2}", parameterFile, prefix, PollMilliseconds / 1000.0))
                {
                    UseShellExecute = false,
                    CreateNoWindow = true
                });
            }
            else
            {
                WriteIndividuals("var", chromosomes.Where(c => !individuals.ContainsValue(c)));
                WriteState(3);
            }
            WaitForState(2);

            List<int> archive = ReadIds("arc");
            ReadIds("sel");
            foreach (int id in individuals.Keys.Except(archive).ToList())
                individuals.Remove(id);
            chromosomes.Clear();
            chromosomes.AddRange(archive.Select(id => individuals[id]));
        }

        /// <summary>Asks the selector to end (state 4) and waits until it has (state 5).</summary>
        public void Dispose()
        {
            if (selector == null)
                return;
            WriteState(4);
            if (!selector.WaitForExit((int)AnswerTimeout.TotalMilliseconds))
                selector.Kill();
            selector.Dispose();
            selector = null;
            foreach (string file in Directory.GetFiles(Path.GetDirectoryName(prefix), Path.GetFileName(prefix) + "*"))
                File.Delete(file);
        }

        private static string Resolve(string path)
        {
            return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, path.Replace('\\', Path.DirectorySeparatorChar));
        }

        private void WriteIndividuals(string file, IEnumerable<IMultiChromosome> chromosomes)
        {
            var lines = new List<string>();
            foreach (IMultiChromosome chromosome in chromosomes)
            {
                int id = ++lastId;
                individuals.Add(id, chromosome);
                lines.Add(id + " " + string.Join(" ", chromosome.FitnessValues.Take(dimension).Select(v => v.ToString("R", CultureInfo.InvariantCulture))));
            }
            File.WriteAllText(prefix + file, (lines.Count * (dimension + 1)) + "\n" + string.Join("\n", lines) + (lines.Count > 0 ? "\n" : "") + "END\n");
        }

        private List<int> ReadIds(string file)
        {
            string[] words = File.ReadAllText(prefix + file).Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
            int count = int.Parse(words[0], CultureInfo.InvariantCulture);
            if (words.Length < count + 2 || words[count + 1] != "END")
                throw new InvalidDataException("The selector's " + file + " file is incomplete.");
            File.WriteAllText(prefix + file, "0");
            return words.Skip(1).Take(count).Select(w => int.Parse(w, CultureInfo.InvariantCulture)).ToList();
        }

        private void WriteState(int state)
        {
            File.WriteAllText(prefix + "sta", state.ToString(CultureInfo.InvariantCulture));
        }

        private void WaitForState(int state)
        {
            Stopwatch waited = Stopwatch.StartNew();
            while (true)
            {
                int current;
                if (int.TryParse(File.ReadAllText(prefix + "sta").Trim(), out current) && current == state)
                    return;
                if (selector.HasExited)
                    throw new InvalidOperationException("The selector program ended without answering.");
                if (waited.Elapsed > AnswerTimeout)
                    throw new TimeoutException("The selector program did not answer.");
                Thread.Sleep(PollMilliseconds);
            }
        }
    }
}
