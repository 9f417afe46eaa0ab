// Stands in for a priority-queue library of this shape, which no served package offers: own code,
// called members only (HierarchicalCluster's Dijkstra).
using System;
using System.Collections.Generic;

namespace PriorityQueue
{
    /// <summary>A binary min-heap ordered by a comparison, whose entries can be updated through their handles.</summary>
    public class PriorityQueue<T>
    {
        /// <summary>The handle of one entry.</summary>
        public class Item
        {
            internal int Position;

            internal Item(T data)
            {
                Data = data;
            }

            public T Data { get; internal set; }
        }

        private readonly List<Item> heap = new List<Item>();
        private readonly Comparison<T> comparison;

        public PriorityQueue(Comparison<T> comparison, IEnumerable<T> items = null)
        {
            this.comparison = comparison;
            if (items != null)
                foreach (T item in items)
                    Enqueue(item);
        }

        public int Count => heap.Count;

        public Item Enqueue(T data)
        {
            var item = new Item(data) { Position = heap.Count };
            heap.Add(item);
            Up(item.Position);
            return item;
        }

        /// <summary>Removes and returns the smallest entry.</summary>
        public T Dequeue()
        {
            if (heap.Count == 0)
                throw new InvalidOperationException("The queue is empty.");
            Item first = heap[0];
            Item last = heap[heap.Count - 1];
            heap.RemoveAt(heap.Count - 1);
            if (heap.Count > 0)
            {
                heap[0] = last;
                last.Position = 0;
                Down(0);
            }
            return first.Data;
        }

        /// <summary>Gives the entry new data and moves it to its new place; returns its handle.</summary>
        public Item Update(Item item, T data)
        {
            item.Data = data;
            Up(item.Position);
            Down(item.Position);
            return item;
        }

        private void Up(int i)
        {
            while (i > 0)
            {
                int parent = (i - 1) / 2;
                if (comparison(heap[i].Data, heap[parent].Data) >= 0)
                    break;
                Swap(i, parent);
                i = parent;
            }
        }

        private void Down(int i)
        {
            while (true)
            {
                int smallest = i, left = 2 * i + 1, right = left + 1;
                if (left < heap.Count && comparison(heap[left].Data, heap[smallest].Data) < 0)
                    smallest = left;
                if (right < heap.Count && comparison(heap[right].Data, heap[smallest].Data) < 0)
                    smallest = right;
                if (smallest == i)
                    break;
                Swap(i, smallest);
                i = smallest;
            }
        }

        private void Swap(int a, int b)
        {
            Item item = heap[a];
            heap[a] = heap[b];
            heap[b] = item;
            heap[a].Position = a;
            heap[b].Position = b;
        }
    }
}
