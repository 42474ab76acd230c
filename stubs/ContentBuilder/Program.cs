// Stand-in for the maker's content editor, which is not part of this code.
// Turns the readable content sources (Content/**/*.xml) into the .pbn files the game loads, through the
// project's ReadWriters. An element named by a class's full name is an object of that class; its attributes
// and its child elements named by a member set that member; a member's child elements are the items of a list
// or array, or the one object it holds. <Item Value="..."/> is a plain list item. An item or object element
// named by the short name of the member's own type (e.g. a nested class: <Frame>) is an object of that type.
// Items of a list of lists (a jagged array such as Tile[][]) are rows, any name: each row's children are its items.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using Microsoft.Xna.Framework;
using Paris.Engine;
using Paris.Engine.Context;

namespace ContentBuilder
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            // Loads the serializer and the game so that their ReadWriters and classes are found.
            Assembly serializer = typeof(ParisSerializer.BatReadWriter).Assembly;
            foreach (AssemblyName name in serializer.GetReferencedAssemblies())
                Assembly.Load(name);
            // The game's classes read the context manager while they are made and filled.
            new ContextManager();
            // So do the settings (a boss makes its damage info with the object): their defaults do here.
            Paris.Engine.Data.EngineSettings.Singleton = new Paris.Engine.Data.EngineSettings();
            Paris.Game.Data.GameSettings.Singleton = new Paris.Game.Data.GameSettings();
            string source = Path.GetFullPath(args[0]);
            string target = Path.GetFullPath(args[1]);
            // Content that loads other content while it is made (a weapon's spell, a template's particle project)
            // reads it from the target: the files are built in path order, the spell templates, then the other
            // templates and the scenes (which load spells and particle projects) after the rest, and the weapons
            // (which load spell templates) last; a file goes with the longest of these folders that holds it.
            ContextManager.ContentFolder = target;
            string[] loaders = { Path.Combine(source, "2d", "Actor2d", "Spells"), Path.Combine(source, "2d", "Actor2d"), Path.Combine(source, "2d", "Level"), Path.Combine(source, "Weapons") };
            foreach (string file in Directory.GetFiles(source, "*.xml", SearchOption.AllDirectories)
                .OrderBy(f => Array.IndexOf(loaders, loaders.Where(l => f.StartsWith(l + Path.DirectorySeparatorChar)).OrderByDescending(l => l.Length).FirstOrDefault()))
                .ThenBy(f => f, StringComparer.Ordinal))
            {
                string relative = Path.GetRelativePath(source, file);
                string output = Path.Combine(target, Path.ChangeExtension(relative, ".pbn"));
                BinaryContentManager.Singleton.Save(output, Build(XDocument.Load(file).Root));
                Console.WriteLine("content: " + relative + " -> " + output);
            }
            return 0;
        }

        /// <summary>Creates the object an element describes and sets its members.</summary>
        public static object Build(XElement element, Type expected = null)
        {
            Type type = expected != null && expected.Name == element.Name.LocalName ? expected : FindType(element.Name.LocalName);
            object obj = Activator.CreateInstance(type, true);
            foreach (XAttribute attribute in element.Attributes())
            {
                MemberInfo member = FindMember(type, attribute.Name.LocalName);
                SetValue(obj, member, Convert(attribute.Value, ValueType(member)));
            }
            foreach (XElement child in element.Elements())
            {
                MemberInfo member = FindMember(type, child.Name.LocalName);
                SetValue(obj, member, BuildValue(child, ValueType(member)));
            }
            return obj;
        }

        private static bool IsCollection(Type type)
        {
            return type.IsArray || type.IsGenericType && typeof(IList).IsAssignableFrom(type);
        }

        private static object BuildValue(XElement element, Type type)
        {
            Type itemType = type.IsArray ? type.GetElementType() : IsCollection(type) ? type.GetGenericArguments()[0] : null;
            if (itemType == null)
            {
                XElement only = element.Elements().FirstOrDefault();
                return only == null ? Convert(element.Value, type) : Build(only, type);
            }
            IList items = (IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(itemType));
            foreach (XElement item in element.Elements())
            {
                if (IsCollection(itemType))
                    items.Add(BuildValue(item, itemType));
                else
                    items.Add(item.Name.LocalName == "Item" ? Convert((string)item.Attribute("Value") ?? item.Value, itemType) : Build(item, itemType));
            }
            if (!type.IsArray)
            {
                return type.IsAssignableFrom(items.GetType()) ? items : Activator.CreateInstance(type, items);
            }
            Array array = Array.CreateInstance(itemType, items.Count);
            items.CopyTo(array, 0);
            return array;
        }

        private static object Convert(string text, Type type)
        {
            if (type == typeof(string))
                return text;
            if (type.IsEnum)
                return Enum.Parse(type, text.Replace('|', ','), true);
            if (type == typeof(Color))
            {
                PropertyInfo named = typeof(Color).GetProperty(text, BindingFlags.Public | BindingFlags.Static);
                if (named != null)
                    return named.GetValue(null);
                int[] c = Numbers(text).Select(v => (int)v).ToArray();
                return new Color(c[0], c[1], c[2], c.Length > 3 ? c[3] : 255);
            }
            if (type == typeof(Vector2))
            {
                float[] v = Numbers(text);
                return new Vector2(v[0], v[1]);
            }
            if (type == typeof(Vector3))
            {
                float[] v = Numbers(text);
                return new Vector3(v[0], v[1], v.Length > 2 ? v[2] : 0f);
            }
            if (type == typeof(Point))
            {
                float[] v = Numbers(text);
                return new Point((int)v[0], (int)v[1]);
            }
            if (type == typeof(Rectangle))
            {
                float[] v = Numbers(text);
                return new Rectangle((int)v[0], (int)v[1], (int)v[2], (int)v[3]);
            }
            if (typeof(IConvertible).IsAssignableFrom(type))
                return global::System.Convert.ChangeType(text, type, CultureInfo.InvariantCulture);
            // Collection IDs and the like are made from their name.
            return Activator.CreateInstance(type, text);
        }

        private static float[] Numbers(string text)
        {
            return text.Split(new[] { ' ', ',' }, StringSplitOptions.RemoveEmptyEntries).Select(s => float.Parse(s, CultureInfo.InvariantCulture)).ToArray();
        }

        private static Type FindType(string name)
        {
            foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
            {
                Type type = assembly.GetType(name);
                if (type != null)
                    return type;
            }
            throw new InvalidDataException("No class " + name);
        }

        private static MemberInfo FindMember(Type type, string name)
        {
            const BindingFlags flags = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance;
            for (Type t = type; t != null; t = t.BaseType)
            {
                MemberInfo member = (MemberInfo)t.GetProperty(name, flags | BindingFlags.DeclaredOnly) ?? t.GetField(name, flags | BindingFlags.DeclaredOnly);
                if (member != null)
                    return member;
            }
            throw new InvalidDataException(type.FullName + " has no member " + name);
        }

        private static Type ValueType(MemberInfo member)
        {
            return member is PropertyInfo p ? p.PropertyType : ((FieldInfo)member).FieldType;
        }

        private static void SetValue(object obj, MemberInfo member, object value)
        {
            if (member is PropertyInfo p)
                p.SetValue(obj, value);
            else
                ((FieldInfo)member).SetValue(obj, value);
        }
    }
}
