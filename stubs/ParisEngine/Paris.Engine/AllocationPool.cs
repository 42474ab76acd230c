// Stand-in for the game's engine, which is not part of this code.
using System;
using System.Collections.Generic;

namespace Paris.Engine
{
    /// <summary>Hands out objects again once they are inactive.</summary>
    public class AllocationPool<T> where T : class, IPoolable, new()
    {
        private readonly List<T> _objects;

        public AllocationPool(int capacity)
        {
            _objects = new List<T>(capacity);
        }

        public int Count
        {
            get { return _objects.Count; }
        }

        /// <summary>An inactive object of the pool, or a new one; it is returned active.</summary>
        public T CreateObject()
        {
            T obj = _objects.Find(o => !o.Active);
            if (obj == null)
            {
                obj = new T();
                _objects.Add(obj);
            }
            obj.Active = true;
            return obj;
        }

        /// <summary>Lets go of the objects that are not in use.</summary>
        public void ReleaseInactiveObjects()
        {
            _objects.RemoveAll(o => !o.Active);
        }
    }
}
