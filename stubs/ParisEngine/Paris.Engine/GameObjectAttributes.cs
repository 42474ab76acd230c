// Stand-in for the game's engine, which is not part of this code.
// Marks the properties of engine and game objects for the editor and tells the ReadWriters which fields a scope holds.
using System;

namespace Paris.Engine
{
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field | AttributeTargets.Class, AllowMultiple = true)]
    public class GameObjectAttributes : Attribute
    {
        /// <summary>
        /// Which part of an object a property belongs to. The ReadWriters test ParisObject.SerializingScope against a
        /// pair of spellings, "the whole object or this part"; every spelling is an alias of one of four values.
        /// </summary>
        public enum PropertyScope
        {
            // The whole object, no filter: the scope every save and load runs under.
            All = 0,
            None = All,
            Both = All,
            Common = All,
            COMMON = All,
            Default = All,
            Full = All,
            Engine = All,
            Game = All,
            GAME = All,
            AllProperties = All,
            All_Properties = All,
            SerializeAll = All,
            StatsAndAssets = All,
            CONSTRUCT = All,
            Cafe = All,
            DESIGNER = All,
            Design = All,
            LevelEditor = All,
            LevelState = All,
            Schema = All,
            serializable = All,

            // Fields of the class: shared by every object made from one template.
            Class = 1,
            CLASS = Class,
            ClassOnly = Class,
            Type = Class,
            Prefab = Class,
            PREFAB = Class,
            PrefabOnly = Class,
            Template = Class,
            Asset = Class,
            AssetsOnly = Class,
            StatsOnly = Class,
            Static = Class,
            Global = Class,
            Specific = Class,
            Data = Class,
            Graphic = Class,
            CoreEngine = Class,
            ParisOnly = Class,
            Only_Game_Properties = Class,
            NonCatProperties = Class,
            GAMECODE = Class,
            SHARED = Class,
            RUNTIME = Class,
            Server = Class,
            SimulationServer = Class,
            Network = Class,
            Content = Class,
            Quest = Class,
            Serpent = Class,
            Public = Class,
            GameObjectAttribute = Class,
            Component = Class,
            External = Class,
            ExaScape = Class,
            Build = Class,
            Object = Class,
            General = Class,

            // Fields of one placed object in a level.
            Instance = 2,
            INSTANCE = Instance,
            InstanceOnly = Instance,
            Local = Instance,
            Level = Instance,
            LEVEL = Instance,
            LevelOnly = Instance,
            LevelData = Instance,
            LevelSceneStatic = Instance,
            Scene = Instance,
            Map = Instance,
            WorldOnly = Instance,
            PerObject = Instance,
            Gameplay = Instance,
            Normal = Instance,
            INITIAL_VALUE = Instance,
            SerializeFiltered = Instance,
            Client = Instance,
            Client_Only = Instance,
            Only_Temp_Properties = Instance,
            BROADCAST = Instance,

            // Fields only the editor shows and edits.
            Editor = 4,
            Edit = Editor,
            Editable = Editor,
            EditorAndSerialization = Editor,
            InEditMode = Editor,
            PropertyEditor = Editor,
            property_tool = Editor,
            Tool = Editor,
            RuntimeEditableOnly = Editor,
        }

        public GameObjectAttributes()
            : this(PropertyScope.All)
        {
        }

        public GameObjectAttributes(PropertyScope scope)
        {
            Scope = scope;
        }

        public PropertyScope Scope { get; private set; }
    }
}
