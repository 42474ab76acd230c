// Stand-in for the game's engine, which is not part of this code.
using System;
using Microsoft.Xna.Framework;

namespace Paris.Engine.Types
{
    /// <summary>A position kept in a list that the maker's editor edits.</summary>
    public class PropertyVector2
    {
        public float X;
        public float Y;

        public PropertyVector2()
        {
        }

        public PropertyVector2(float x, float y)
        {
            X = x;
            Y = y;
        }

        public Vector2 Vector
        {
            get { return new Vector2(X, Y); }
            set { X = value.X; Y = value.Y; }
        }
    }
}
