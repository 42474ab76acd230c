// Stand-in for the game's engine, which is not part of this code.
// Reads and writes objects through the ReadWriter linked to their class, found in the loaded assemblies.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Reflection.Metadata;
using System.Reflection.PortableExecutable;

namespace Paris.Engine
{
    public class BinaryContentManager
    {
        private static readonly NLog.Logger Log = NLog.LogManager.GetCurrentClassLogger();
        private static BinaryContentManager _singleton;

        private readonly Dictionary<string, BinaryReadWriter> _byClass = new Dictionary<string, BinaryReadWriter>();
        private readonly Dictionary<string, BinaryReadWriter> _byName = new Dictionary<string, BinaryReadWriter>();
        private readonly Dictionary<string, Type> _types = new Dictionary<string, Type>();
        private readonly HashSet<Assembly> _scanned = new HashSet<Assembly>();
        private bool _scannedFolder;

        public static BinaryContentManager Singleton
        {
            get { return _singleton ?? (_singleton = new BinaryContentManager()); }
        }

        /// <summary>
        /// Writes obj as: its class's full name, the ReadWriter's full name, then what the ReadWriter writes.
        /// null is written as an empty class name. readWriterType picks the ReadWriter; else the one linked to
        /// obj's class or its nearest base class.
        /// </summary>
        public void Save(BinaryWriter writer, object obj, Type readWriterType = null)
        {
            if (obj == null)
            {
                writer.Write("");
                return;
            }
            Type type = obj.GetType();
            BinaryReadWriter rw = readWriterType != null ? FindByName(readWriterType.FullName) : FindByClass(type);
            if (rw == null)
                throw new InvalidOperationException("No ReadWriter for " + type.FullName);
            writer.Write(type.FullName);
            writer.Write(rw.GetType().FullName);
            rw.BeginWrite(writer, obj);
            rw.Write(writer, obj, true);
            rw.EndWrite(writer, obj);
        }

        /// <summary>Reads back one object that Save wrote: an object of the same class, filled by the same ReadWriter.</summary>
        public object Read(BinaryReader reader)
        {
            string className = reader.ReadString();
            if (className.Length == 0)
                return null;
            string rwName = reader.ReadString();
            BinaryReadWriter rw = FindByName(rwName);
            if (rw == null)
                throw new InvalidDataException("No ReadWriter " + rwName + " for " + className);
            object obj = null;
            Type type = FindType(className);
            if (type != null && !type.IsAbstract && type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null)
                obj = Activator.CreateInstance(type, true);
            rw.BeginRead(reader, ref obj);
            rw.Read(reader, ref obj);
            rw.EndRead(reader, ref obj);
            return obj;
        }

        /// <summary>Reads the one object stored in a file written by Save(fileName, obj).</summary>
        public object Read(string fileName)
        {
            using (BinaryReader reader = new BinaryReader(File.OpenRead(fileName)))
                return Read(reader);
        }

        public void Save(string fileName, object obj)
        {
            string dir = Path.GetDirectoryName(Path.GetFullPath(fileName));
            Directory.CreateDirectory(dir);
            using (BinaryWriter writer = new BinaryWriter(File.Create(fileName)))
                Save(writer, obj, null);
        }

        /// <summary>The ReadWriter linked to the class of this full name, or null.</summary>
        private BinaryReadWriter GetReadWriter(string className)
        {
            lock (_byClass)
            {
                if (!_byClass.TryGetValue(className, out BinaryReadWriter rw) && Scan())
                    _byClass.TryGetValue(className, out rw);
                return rw;
            }
        }

        private BinaryReadWriter FindByClass(Type type)
        {
            for (Type t = type; t != null; t = t.BaseType)
            {
                BinaryReadWriter rw = GetReadWriter(t.FullName);
                if (rw != null)
                    return rw;
            }
            return null;
        }

        private BinaryReadWriter FindByName(string name)
        {
            lock (_byClass)
            {
                if (!_byName.TryGetValue(name, out BinaryReadWriter rw) && Scan())
                    _byName.TryGetValue(name, out rw);
                return rw;
            }
        }

        private Type FindType(string name)
        {
            lock (_byClass)
            {
                if (!_types.TryGetValue(name, out Type type))
                {
                    foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
                    {
                        if ((type = assembly.GetType(name)) != null)
                            break;
                    }
                    _types[name] = type;
                }
                return type;
            }
        }

        /// <summary>
        /// Registers the ReadWriters of assemblies not seen yet: the loaded ones, the ones they reference, and the
        /// ones beside the program that reference this engine (a program need not name its ReadWriters' assembly).
        /// True when there were any.
        /// </summary>
        private bool Scan()
        {
            List<Assembly> pending = new List<Assembly>(AppDomain.CurrentDomain.GetAssemblies());
            if (!_scannedFolder)
            {
                _scannedFolder = true;
                foreach (string file in Directory.GetFiles(AppContext.BaseDirectory, "*.dll"))
                {
                    if (FileReferencesEngine(file))
                        pending.Add(Assembly.LoadFrom(file));
                }
            }
            bool found = false;
            for (int i = 0; i < pending.Count; i++)
            {
                Assembly assembly = pending[i];
                if (assembly.IsDynamic || !_scanned.Add(assembly) || !References(assembly))
                    continue;
                foreach (AssemblyName name in assembly.GetReferencedAssemblies())
                    pending.Add(Assembly.Load(name));
                foreach (Type type in assembly.GetTypes())
                {
                    if (type.IsAbstract || !typeof(BinaryReadWriter).IsAssignableFrom(type) || type.GetConstructor(Type.EmptyTypes) == null)
                        continue;
                    BinaryReadWriter rw = (BinaryReadWriter)Activator.CreateInstance(type);
                    _byName[type.FullName] = rw;
                    string linked = rw.LinkedClass();
                    if (linked != null)
                        _byClass[linked] = rw;
                    found = true;
                }
            }
            if (found)
                Log.Debug("{0} ReadWriters registered", _byName.Count);
            return found;
        }

        /// <summary>Only this assembly and the ones built on it can hold ReadWriters.</summary>
        private static bool References(Assembly assembly)
        {
            Assembly engine = typeof(BinaryReadWriter).Assembly;
            if (assembly == engine)
                return true;
            foreach (AssemblyName name in assembly.GetReferencedAssemblies())
            {
                if (AssemblyName.ReferenceMatchesDefinition(name, engine.GetName()))
                    return true;
            }
            return false;
        }

        /// <summary>Reads the file's metadata, without loading it, for a reference to this engine.</summary>
        private static bool FileReferencesEngine(string file)
        {
            string engine = typeof(BinaryReadWriter).Assembly.GetName().Name;
            try
            {
                using (PEReader pe = new PEReader(File.OpenRead(file)))
                {
                    if (!pe.HasMetadata)
                        return false;
                    MetadataReader metadata = pe.GetMetadataReader();
                    foreach (AssemblyReferenceHandle handle in metadata.AssemblyReferences)
                    {
                        if (metadata.GetString(metadata.GetAssemblyReference(handle).Name) == engine)
                            return true;
                    }
                }
            }
            catch (BadImageFormatException)
            {
                // Not a .NET assembly.
            }
            return false;
        }
    }
}
