// Stand-in for the game's engine, which is not part of this code.
using System;
using System.ComponentModel;

namespace Paris.Engine
{
    /// <summary>Lets a property grid (the maker's editor) unfold a game object's properties.</summary>
    public class GameObject2dConverter : ExpandableObjectConverter
    {
    }
}
