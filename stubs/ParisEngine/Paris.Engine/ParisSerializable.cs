// Stand-in for the game's engine, which is not part of this code.
// Marks a class the editor lists and serializes as a whole.
using System;

namespace Paris.Engine
{
    [AttributeUsage(AttributeTargets.Class)]
    public class ParisSerializable : Attribute
    {
    }
}
