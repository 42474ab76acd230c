// Stand-in for the game's engine, which is not part of this code.
using System;
using System.Collections;
using System.Collections.Generic;

namespace Paris.Engine
{
    /// <summary>Keeps the last Capacity items put in, oldest first.</summary>
    public class CircularBuffer<T> : IEnumerable<T>
    {
        private readonly Queue<T> _items;

        /// <param name="overwrite">When full, Put drops the oldest item (else the new item is not kept).</param>
        public CircularBuffer(int capacity, bool overwrite)
        {
            Capacity = capacity;
            Overwrite = overwrite;
            _items = new Queue<T>(capacity);
        }

        public int Capacity { get; private set; }
        public bool Overwrite { get; private set; }

        public int Count
        {
            get { return _items.Count; }
        }

        public void Put(T item)
        {
            if (_items.Count >= Capacity)
            {
                if (!Overwrite)
                    return;
                _items.Dequeue();
            }
            _items.Enqueue(item);
        }

        public void Clear()
        {
            _items.Clear();
        }

        public IEnumerator<T> GetEnumerator()
        {
            return _items.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
