// Stand-in for the game's engine, which is not part of this code.
using System;
using System.Collections.Generic;

namespace Paris.Engine
{
    /// <summary>A list of fixed capacity: once full, each Add replaces the oldest item. Index 0 is the oldest.</summary>
    public class CircularList<T>
    {
        private readonly T[] _items;
        private int _start;

        public CircularList(int capacity)
        {
            _items = new T[capacity < 1 ? 1 : capacity];
        }

        public int Count { get; private set; }

        public int Capacity
        {
            get { return _items.Length; }
        }

        public T this[int index]
        {
            get { return _items[(_start + index) % _items.Length]; }
            set { _items[(_start + index) % _items.Length] = value; }
        }

        /// <summary>The newest item.</summary>
        public T Back
        {
            get { return this[Count - 1]; }
        }

        public void Add(T item)
        {
            if (Count < _items.Length)
            {
                this[Count] = item;
                Count++;
            }
            else
            {
                _items[_start] = item;
                _start = (_start + 1) % _items.Length;
            }
        }

        public void Clear()
        {
            Array.Clear(_items, 0, _items.Length);
            _start = 0;
            Count = 0;
        }
    }
}
