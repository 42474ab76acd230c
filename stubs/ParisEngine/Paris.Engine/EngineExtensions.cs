// Stand-in for the game's engine, which is not part of this code.
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace Paris.Engine
{
    /// <summary>Small helpers the game calls on lists and XNA types.</summary>
    public static class EngineExtensions
    {
        /// <summary>Takes the first item out of the list and returns it.</summary>
        public static T PopFront<T>(this List<T> list)
        {
            T item = list[0];
            list.RemoveAt(0);
            return item;
        }

        /// <summary>Takes the last item out of the list and returns it.</summary>
        public static T PopBack<T>(this List<T> list)
        {
            T item = list[list.Count - 1];
            list.RemoveAt(list.Count - 1);
            return item;
        }

        /// <summary>A box relative to an object's origin, mirrored when the object faces left.</summary>
        public static Rectangle Flip(this Rectangle rect, bool facingRight)
        {
            return facingRight ? rect : new Rectangle(-rect.Right, rect.Y, rect.Width, rect.Height);
        }

        /// <summary>A copy of the vector with its Y changed by y.</summary>
        public static Vector2 Dup(this Vector2 value, Func<float, float> y)
        {
            return new Vector2(value.X, y(value.Y));
        }
    }
}
