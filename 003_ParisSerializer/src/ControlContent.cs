/*
 * Read-writers for two menu controls, a looping carousel and a text control with arrow sprites,
 * mapping each property to a fixed binary layout. Read and Write first delegate to the base menu
 * read-writer and then handle the control's own properties, but only when
 * ParisObject.SerializingScope is Game or Default; in any other scope nothing extra is read or
 * written. Rectangles, vectors and colours are flattened into primitives in a fixed order.
 * ID-typed properties go through BinaryContentManager.Singleton. Read must consume exactly what
 * Write produced, field by field, and both must see the same scope.
 */
using System;
using System.Collections.Generic;
using System.IO;

using Paris;
using Paris.Engine;
using Paris.Engine.Graphics;
using Paris.Engine.Graphics.Animations;
using Paris.Engine.Graphics.Font;
using Paris.Engine.Menu;
using Paris.Engine.Menu.Control;
using Paris.Engine.System;
using Paris.System.Input;

using Microsoft.Xna.Framework;


namespace ParisSerializer
{
    /// <summary>
    /// A Carousel control that has a looping element and when it moves it moves as a whole unit
    /// </summary>
    public class CarouselControlReadWriter : MenuObjectReadWriter
    {
        public override string LinkedClass() { return typeof(Paris.Engine.Menu.Control.CarouselControl).FullName; }
        public override int VERSION { get { return -535549832; } }

        public override void Read(BinaryReader reader, ref object obj)
        {
            // A null obj gets a fresh CarouselControl; a supplied instance is filled in place, so
            // the object keeps whatever type the caller created.
            if (obj == null)
                obj = new Paris.Engine.Menu.Control.CarouselControl();

            // Inherited menu-object fields are read before the scope test, so they are present in
            // the stream in every scope.
            base.Read(reader, ref obj); Paris.Engine.Menu.Control.CarouselControl l_CarouselControl = (Paris.Engine.Menu.Control.CarouselControl)obj;

            // SerializingScope is a static value shared by every read. It must be the same as when
            // Write ran, or this block is skipped or consumed wrongly and every later field is
            // misread.
            if (Paris.Engine.ParisObject.SerializingScope == GameObjectAttributes.PropertyScope.Game || Paris.Engine.ParisObject.SerializingScope == GameObjectAttributes.PropertyScope.Default)
            {
                // Properties come in case-insensitive alphabetical order by name, matching Write
                // one for one; a new property inserted anywhere shifts everything after it.
                l_CarouselControl.BackgroundAnimPath = reader.ReadString();
                // The ID is read back through the content manager at the same position where Write
                // called Save, then cast; an object of another type throws InvalidCastException.
                l_CarouselControl.BackgroundSelectedAnim = (AnimationID)BinaryContentManager.Singleton.Read(reader);
                l_CarouselControl.BackgroundUnselectedAnim = (AnimationID)BinaryContentManager.Singleton.Read(reader);
                // The rectangle is four Int32 values in X, Y, Width, Height order. For example,
                // bounds (10, 20, 300, 40) occupy 16 bytes holding 10, 20, 300 and 40.
                int l_CarouselBoundsX = reader.ReadInt32();
                int l_CarouselBoundsY = reader.ReadInt32();
                int l_CarouselBoundsWidth = reader.ReadInt32();
                int l_CarouselBoundsHeight = reader.ReadInt32();
                l_CarouselControl.CarouselBounds = new Rectangle(l_CarouselBoundsX, l_CarouselBoundsY, l_CarouselBoundsWidth, l_CarouselBoundsHeight);
                l_CarouselControl.CarouselItemThreshold = reader.ReadInt32();
                l_CarouselControl.CarouselPartsShownMinimum = reader.ReadInt32();
                // A Vector2 is two Single values, X then Y, eight bytes in all.
                float l_DistanceBetweenPartsX = reader.ReadSingle();
                float l_DistanceBetweenPartsY = reader.ReadSingle();
                l_CarouselControl.DistanceBetweenParts = new Vector2(l_DistanceBetweenPartsX, l_DistanceBetweenPartsY);
                // BinaryReader reads each Boolean from one byte.
                l_CarouselControl.HideOverlayBackground = reader.ReadBoolean();
                l_CarouselControl.IsHorizontal = reader.ReadBoolean();
                l_CarouselControl.MovementSpeed = reader.ReadSingle();
                // The move sound is also restored through the content manager and cast to SoundID.
                l_CarouselControl.MoveSound = (Paris.Engine.Audio.SoundID)BinaryContentManager.Singleton.Read(reader);
                l_CarouselControl.NumberOfItemsToSimulate = reader.ReadInt32();
                l_CarouselControl.OverlayAnim = (AnimationID)BinaryContentManager.Singleton.Read(reader);
                l_CarouselControl.OverlayAnimPath = reader.ReadString();
                float l_OverlayOffsetX = reader.ReadSingle();
                float l_OverlayOffsetY = reader.ReadSingle();
                l_CarouselControl.OverlayOffset = new Vector2(l_OverlayOffsetX, l_OverlayOffsetY);
                // Enums arrive as their Int32 value and are cast back without a range check, so an
                // unknown number yields a TextCase outside its named members.
                l_CarouselControl.OverlayTextCase1 = (TextCase)reader.ReadInt32();
                l_CarouselControl.OverlayTextCase2 = (TextCase)reader.ReadInt32();
                // Each Color is four bytes in R, G, B, A order; opaque white would be 255, 255,
                // 255, 255.
                byte l_OverlayTextColor1R = reader.ReadByte();
                byte l_OverlayTextColor1G = reader.ReadByte();
                byte l_OverlayTextColor1B = reader.ReadByte();
                byte l_OverlayTextColor1A = reader.ReadByte();
                l_CarouselControl.OverlayTextColor1 = new Color(l_OverlayTextColor1R, l_OverlayTextColor1G, l_OverlayTextColor1B, l_OverlayTextColor1A);
                byte l_OverlayTextColor2R = reader.ReadByte();
                byte l_OverlayTextColor2G = reader.ReadByte();
                byte l_OverlayTextColor2B = reader.ReadByte();
                byte l_OverlayTextColor2A = reader.ReadByte();
                l_CarouselControl.OverlayTextColor2 = new Color(l_OverlayTextColor2R, l_OverlayTextColor2G, l_OverlayTextColor2B, l_OverlayTextColor2A);
                // Both overlay fonts are read through the content manager, in the same order Write
                // saved them.
                l_CarouselControl.OverlayTextFont1 = (FontID)BinaryContentManager.Singleton.Read(reader);
                l_CarouselControl.OverlayTextFont2 = (FontID)BinaryContentManager.Singleton.Read(reader);
                float l_OverlayTextOffset1X = reader.ReadSingle();
                float l_OverlayTextOffset1Y = reader.ReadSingle();
                l_CarouselControl.OverlayTextOffset1 = new Vector2(l_OverlayTextOffset1X, l_OverlayTextOffset1Y);
                float l_OverlayTextOffset2X = reader.ReadSingle();
                float l_OverlayTextOffset2Y = reader.ReadSingle();
                l_CarouselControl.OverlayTextOffset2 = new Vector2(l_OverlayTextOffset2X, l_OverlayTextOffset2Y);
                // The unselected text colours follow the offsets and use the same four-byte R, G,
                // B, A layout.
                byte l_OverlayTextUnselectedColor1R = reader.ReadByte();
                byte l_OverlayTextUnselectedColor1G = reader.ReadByte();
                byte l_OverlayTextUnselectedColor1B = reader.ReadByte();
                byte l_OverlayTextUnselectedColor1A = reader.ReadByte();
                l_CarouselControl.OverlayTextUnselectedColor1 = new Color(l_OverlayTextUnselectedColor1R, l_OverlayTextUnselectedColor1G, l_OverlayTextUnselectedColor1B, l_OverlayTextUnselectedColor1A);
                byte l_OverlayTextUnselectedColor2R = reader.ReadByte();
                byte l_OverlayTextUnselectedColor2G = reader.ReadByte();
                byte l_OverlayTextUnselectedColor2B = reader.ReadByte();
                byte l_OverlayTextUnselectedColor2A = reader.ReadByte();
                l_CarouselControl.OverlayTextUnselectedColor2 = new Color(l_OverlayTextUnselectedColor2R, l_OverlayTextUnselectedColor2G, l_OverlayTextUnselectedColor2B, l_OverlayTextUnselectedColor2A);
                l_CarouselControl.OverlayUnselectedAnim = (AnimationID)BinaryContentManager.Singleton.Read(reader);
                // This is the last field of the carousel block; anything read after it belongs to
                // whatever the caller reads next.
                l_CarouselControl.OverlayUseAnchor = reader.ReadBoolean();
            }
        }

        public override void Write(BinaryWriter writer, object obj, bool writeType)
        {
            // The base menu-object data is written first, mirroring the base.Read call that opens
            // Read.
            base.Write(writer, obj, writeType);
            Paris.Engine.Menu.Control.CarouselControl l_CarouselControl = (Paris.Engine.Menu.Control.CarouselControl)obj;

            // This is the same scope test as in Read; the two must stay identical or reader and
            // writer disagree about whether the block exists.
            if (Paris.Engine.ParisObject.SerializingScope == GameObjectAttributes.PropertyScope.Game || Paris.Engine.ParisObject.SerializingScope == GameObjectAttributes.PropertyScope.Default)
            {
                // A null path is written as an empty string, so it loads back as "" rather than
                // null.
                writer.Write(l_CarouselControl.BackgroundAnimPath == null ? "" : l_CarouselControl.BackgroundAnimPath); //String
                // Animation IDs are handed to the content manager's Save, and Read recovers them
                // with the matching Read call at this position.
                BinaryContentManager.Singleton.Save(writer, l_CarouselControl.BackgroundSelectedAnim); //AnimationID
                BinaryContentManager.Singleton.Save(writer, l_CarouselControl.BackgroundUnselectedAnim); //AnimationID
                // The rectangle is written component by component as Int32, in the order Read
                // rebuilds it.
                writer.Write(l_CarouselControl.CarouselBounds.X);
                writer.Write(l_CarouselControl.CarouselBounds.Y);
                writer.Write(l_CarouselControl.CarouselBounds.Width);
                writer.Write(l_CarouselControl.CarouselBounds.Height); //Rectangle
                writer.Write(l_CarouselControl.CarouselItemThreshold); //Int
                writer.Write(l_CarouselControl.CarouselPartsShownMinimum); //Int
                writer.Write(l_CarouselControl.DistanceBetweenParts.X);
                writer.Write(l_CarouselControl.DistanceBetweenParts.Y); //Vector2
                writer.Write(l_CarouselControl.HideOverlayBackground); //Bool
                writer.Write(l_CarouselControl.IsHorizontal); //Bool
                writer.Write(l_CarouselControl.MovementSpeed); //Float
                BinaryContentManager.Singleton.Save(writer, l_CarouselControl.MoveSound); //SoundID
                writer.Write(l_CarouselControl.NumberOfItemsToSimulate); //Int
                BinaryContentManager.Singleton.Save(writer,l_CarouselControl.OverlayAnim); //AnimationID
                writer.Write(l_CarouselControl.OverlayAnimPath == null ? "" : l_CarouselControl.OverlayAnimPath); //String
                writer.Write(l_CarouselControl.OverlayOffset.X);
                writer.Write(l_CarouselControl.OverlayOffset.Y); //Vector2
                // Only the enum's underlying Int32 is stored, not its name, so renumbering
                // TextCase members changes how stored data loads.
                writer.Write((int)l_CarouselControl.OverlayTextCase1); //TextCase Property name: OverlayTextCase1
                writer.Write((int)l_CarouselControl.OverlayTextCase2); //TextCase Property name: OverlayTextCase2
                // Colour channels are written as single bytes, R, G, B, then A.
                writer.Write(l_CarouselControl.OverlayTextColor1.R);
                writer.Write(l_CarouselControl.OverlayTextColor1.G);
                writer.Write(l_CarouselControl.OverlayTextColor1.B);
                writer.Write(l_CarouselControl.OverlayTextColor1.A); //Color
                writer.Write(l_CarouselControl.OverlayTextColor2.R);
                writer.Write(l_CarouselControl.OverlayTextColor2.G);
                writer.Write(l_CarouselControl.OverlayTextColor2.B);
                writer.Write(l_CarouselControl.OverlayTextColor2.A); //Color
                BinaryContentManager.Singleton.Save(writer,l_CarouselControl.OverlayTextFont1); //FontID
                BinaryContentManager.Singleton.Save(writer,l_CarouselControl.OverlayTextFont2); //FontID
                writer.Write(l_CarouselControl.OverlayTextOffset1.X);
                writer.Write(l_CarouselControl.OverlayTextOffset1.Y); //Vector2
                writer.Write(l_CarouselControl.OverlayTextOffset2.X);
                writer.Write(l_CarouselControl.OverlayTextOffset2.Y); //Vector2
                writer.Write(l_CarouselControl.OverlayTextUnselectedColor1.R);
                writer.Write(l_CarouselControl.OverlayTextUnselectedColor1.G);
                writer.Write(l_CarouselControl.OverlayTextUnselectedColor1.B);
                writer.Write(l_CarouselControl.OverlayTextUnselectedColor1.A); //Color
                writer.Write(l_CarouselControl.OverlayTextUnselectedColor2.R);
                writer.Write(l_CarouselControl.OverlayTextUnselectedColor2.G);
                writer.Write(l_CarouselControl.OverlayTextUnselectedColor2.B);
                writer.Write(l_CarouselControl.OverlayTextUnselectedColor2.A); //Color
                BinaryContentManager.Singleton.Save(writer,l_CarouselControl.OverlayUnselectedAnim); //AnimationID
                // The final write of the block, matching the last ReadBoolean in Read.
                writer.Write(l_CarouselControl.OverlayUseAnchor); //Bool
            }
        }

        public override List<string> GetDependencies(object obj)
        {
            List<string> returnValue = base.GetDependencies(obj);

            returnValue.Add(typeof(CarouselControlReadWriter).AssemblyQualifiedName);
            // Besides its own type, this read-writer lists TextCase, the one enum type whose
            // values it writes.
            returnValue.Add(typeof(TextCase).AssemblyQualifiedName);

            return returnValue;
        }
    }

    /// <summary>
    /// A control with highlighted arrows
    /// </summary>
    public class SelectionTextArrowsControlReadWriter : MenuTextControlReadWriter
    {
        public override string LinkedClass() { return typeof(Paris.Engine.Menu.Control.SelectionTextArrowsControl).FullName; }
        public override int VERSION { get { return -780498065; } }

        public override void Read(BinaryReader reader, ref object obj)
        {
            if (obj == null)
                obj = new Paris.Engine.Menu.Control.SelectionTextArrowsControl();

            // The base text-control fields come first, so this class's block sits after everything
            // MenuTextControlReadWriter handles.
            base.Read(reader, ref obj); Paris.Engine.Menu.Control.SelectionTextArrowsControl l_SelectionTextArrowsControl = (Paris.Engine.Menu.Control.SelectionTextArrowsControl)obj;

            // The same Game/Default gate as the carousel applies; in other scopes only the base
            // text-control data is read.
            if (Paris.Engine.ParisObject.SerializingScope == GameObjectAttributes.PropertyScope.Game || Paris.Engine.ParisObject.SerializingScope == GameObjectAttributes.PropertyScope.Default)
            {
                // Layout: left/up animation ID, its offset, right/down animation ID, its offset,
                // then the path string and the orientation flag.
                l_SelectionTextArrowsControl.ArrowLeftUpAnim = (AnimationID)BinaryContentManager.Singleton.Read(reader);
                float l_ArrowLeftUpOffsetX = reader.ReadSingle();
                float l_ArrowLeftUpOffsetY = reader.ReadSingle();
                l_SelectionTextArrowsControl.ArrowLeftUpOffset = new Vector2(l_ArrowLeftUpOffsetX, l_ArrowLeftUpOffsetY);
                l_SelectionTextArrowsControl.ArrowRightDownAnim = (AnimationID)BinaryContentManager.Singleton.Read(reader);
                float l_ArrowRightDownOffsetX = reader.ReadSingle();
                float l_ArrowRightDownOffsetY = reader.ReadSingle();
                l_SelectionTextArrowsControl.ArrowRightDownOffset = new Vector2(l_ArrowRightDownOffsetX, l_ArrowRightDownOffsetY);
                l_SelectionTextArrowsControl.ArrowsAnimPath = reader.ReadString();
                l_SelectionTextArrowsControl.IsHorizontal = reader.ReadBoolean();
            }
        }

        public override void Write(BinaryWriter writer, object obj, bool writeType)
        {
            // The base data is written before the gated block, so it is present in any scope.
            base.Write(writer, obj, writeType);
            Paris.Engine.Menu.Control.SelectionTextArrowsControl l_SelectionTextArrowsControl = (Paris.Engine.Menu.Control.SelectionTextArrowsControl)obj;

            // This must match the condition in Read exactly.
            if (Paris.Engine.ParisObject.SerializingScope == GameObjectAttributes.PropertyScope.Game || Paris.Engine.ParisObject.SerializingScope == GameObjectAttributes.PropertyScope.Default)
            {
                BinaryContentManager.Singleton.Save(writer, l_SelectionTextArrowsControl.ArrowLeftUpAnim); //AnimationID
                writer.Write(l_SelectionTextArrowsControl.ArrowLeftUpOffset.X);
                writer.Write(l_SelectionTextArrowsControl.ArrowLeftUpOffset.Y); //Vector2
                BinaryContentManager.Singleton.Save(writer, l_SelectionTextArrowsControl.ArrowRightDownAnim); //AnimationID
                writer.Write(l_SelectionTextArrowsControl.ArrowRightDownOffset.X);
                writer.Write(l_SelectionTextArrowsControl.ArrowRightDownOffset.Y); //Vector2
                // A null arrows path is written as an empty string.
                writer.Write(l_SelectionTextArrowsControl.ArrowsAnimPath == null ? "" : l_SelectionTextArrowsControl.ArrowsAnimPath); //String
                writer.Write(l_SelectionTextArrowsControl.IsHorizontal); //Bool
            }
        }

        public override List<string> GetDependencies(object obj)
        {
            List<string> returnValue = base.GetDependencies(obj);

            // Appends only its own type; it writes no enum values of its own.
            returnValue.Add(typeof(SelectionTextArrowsControlReadWriter).AssemblyQualifiedName);

            return returnValue;
        }
    }
}
