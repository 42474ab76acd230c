// Stand-in for the game's engine, which is not part of this code.
using System;

namespace Paris.Engine.Data
{
    /// <summary>An item of an EditorList, known by its ID.</summary>
    public interface IEditorListItem
    {
        string ID { get; }
        string ItemLabel { get; }
    }
}
