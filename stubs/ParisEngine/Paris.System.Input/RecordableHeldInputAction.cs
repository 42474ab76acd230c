// Stand-in for the game's engine, which is not part of this code.
using System;

namespace Paris.System.Input
{
    /// <summary>A HeldInputAction that the recorder records and plays back (see RecordableInputAction).</summary>
    public class RecordableHeldInputAction : HeldInputAction
    {
    }
}
