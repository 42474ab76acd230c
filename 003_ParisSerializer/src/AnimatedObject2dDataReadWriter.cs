/*
 * Serializes AnimatedObject2dData, a tree of animations, frames and per-frame lists, as one flat
 * binary stream. Unlike the game-object writers it applies no SerializingScope check, so every
 * field is always written and read. Each list is preceded by its Int32 count, and Read walks the
 * same nesting as Write, rebuilding each Animation, Frame, AnchorPoint and HitBox before adding it
 * to its parent. Frame messages are the only items delegated to BinaryContentManager.Singleton.
 * The field order inside a frame is fixed, so a change in Write needs the identical change in
 * Read.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Paris;
using Paris.Engine;
using Paris.System;
using Paris.Engine.Graphics.Animations;
using System.IO;
using Paris.Engine.Graphics;
using Paris.Engine.Effects;
using Paris.Engine.GameObject;
using Paris.Engine.Physic;
using Paris.Engine.Gameplay;
using Paris.Engine.Data;
using Paris.Engine.System;



namespace ParisSerializer
{
  public class AnimatedObject2dDataReadWriter : BinaryReadWriter
    {     
      public override string LinkedClass()
      {
          return "Paris.Engine.Graphics.Animations.AnimatedObject2dData";
      }

      public override int VERSION
      {
          get
          {
              return 486425907;
          }
      }

      public override void Read(BinaryReader reader, ref object obj)
      {
          if (obj == null)
          {
              obj = new Paris.Engine.Graphics.Animations.AnimatedObject2dData();
          }

          // The base part of the stream is consumed first, so the animation count follows whatever
          // it reads.
          base.Read(reader, ref obj);

            Paris.Engine.Graphics.Animations.AnimatedObject2dData casted_obj = (Paris.Engine.Graphics.Animations.AnimatedObject2dData)obj;
          {
            // Read appends to the object's lists; if a filled object is passed in, the loaded
            // animations follow the existing ones.
            int animationCount = reader.ReadInt32();
            for (int i = 0; i < animationCount; i++)
            {
              Paris.Engine.Graphics.Animations.AnimatedObject2dData.Animation animation = new Paris.Engine.Graphics.Animations.AnimatedObject2dData.Animation();
// Per animation the stream holds CycleOnLastFrame, the frame count, the frames, and last the
// animation's Name.
animation.CycleOnLastFrame = reader.ReadBoolean();
int frameCount = reader.ReadInt32();
for (int i_0 = 0; i_0 < frameCount; i_0++)
{
	Paris.Engine.Graphics.Animations.AnimatedObject2dData.Frame frame = new Paris.Engine.Graphics.Animations.AnimatedObject2dData.Frame();
	{
	  // Per frame the order is anchor points, attack boxes, Duration, messages, Pos, Rect,
	  // TextureID, then vulnerability boxes.
	  int anchorPointCount = reader.ReadInt32();
	  for (int i_1 = 0; i_1 < anchorPointCount; i_1++)
	  {
	    Paris.Engine.Graphics.Animations.AnimatedObject2dData.AnchorPoint anchorPoint = new Paris.Engine.Graphics.Animations.AnimatedObject2dData.AnchorPoint();
anchorPoint.Name = reader.ReadString();

// An anchor point is its Name followed by two Single values for the point.
float x_ = reader.ReadSingle();

float y_ = reader.ReadSingle();
anchorPoint.Point = (new Microsoft.Xna.Framework.Vector2(x_, y_));

frame.AnchorPoints.Add(anchorPoint);
	  }
	}
	{
	  int attackBoxCount = reader.ReadInt32();
	  for (int i_2 = 0; i_2 < attackBoxCount; i_2++)
	  {
	    Paris.Engine.Graphics.Animations.AnimatedObject2dData.HitBox attackBox = new Paris.Engine.Graphics.Animations.AnimatedObject2dData.HitBox();
{
// A hitbox stores its Box as four Int32 values before its Name, the opposite order from an anchor
// point.
int x_ = reader.ReadInt32();

int y_ = reader.ReadInt32();

int width_ = reader.ReadInt32();

int height_ = reader.ReadInt32();
attackBox.Box = (new Microsoft.Xna.Framework.Rectangle(x_, y_, width_, height_));
}
attackBox.Name = reader.ReadString();

frame.AttackBoxes.Add(attackBox);
	  }
	}

frame.Duration = reader.ReadSingle();
	{
	  int messageCount = reader.ReadInt32();
	  for (int i_3 = 0; i_3 < messageCount; i_3++)
	  {
	   // Each message is read through BinaryContentManager.Singleton, which must consume exactly
	   // what the matching Save call wrote at this position.
	   AnimationMessage message = (AnimationMessage)BinaryContentManager.Singleton.Read(reader);

frame.Messages.Add(message);
	  }
	}

// The suffixed names are needed because nested blocks in this loop already declare x_ and y_, and
// C# forbids reusing a name from an inner scope in the enclosing one.
float x_0 = reader.ReadSingle();

float y_0 = reader.ReadSingle();
frame.Pos = (new Microsoft.Xna.Framework.Vector2(x_0, y_0));

int x_1 = reader.ReadInt32();

int y_1 = reader.ReadInt32();

int width_0 = reader.ReadInt32();

int height_0 = reader.ReadInt32();
frame.Rect = (new Microsoft.Xna.Framework.Rectangle(x_1, y_1, width_0, height_0));

// TextureID is a single byte in the stream.
frame.TextureID = reader.ReadByte();
	{
	  int vulnerabilityBoxCount = reader.ReadInt32();
	  for (int i_4 = 0; i_4 < vulnerabilityBoxCount; i_4++)
	  {
	    Paris.Engine.Graphics.Animations.AnimatedObject2dData.HitBox vulnerabilityBox = new Paris.Engine.Graphics.Animations.AnimatedObject2dData.HitBox();
{
int x_ = reader.ReadInt32();

int y_ = reader.ReadInt32();

int width_ = reader.ReadInt32();

int height_ = reader.ReadInt32();
vulnerabilityBox.Box = (new Microsoft.Xna.Framework.Rectangle(x_, y_, width_, height_));
}
vulnerabilityBox.Name = reader.ReadString();

frame.VulnerabilityBoxes.Add(vulnerabilityBox);
	  }
	}

animation.Frames.Add(frame);
}

// The animation's Name comes after all of its frames.
animation.Name = reader.ReadString();

casted_obj.Animations.Add(animation);
            }
          }

// After the animations come BaseTextureCount, ShaderPalette and the counted list of texture file
// names.
casted_obj.BaseTextureCount = reader.ReadInt32();

casted_obj.ShaderPalette = reader.ReadString();
          {
            int textureFilenameCount = reader.ReadInt32();
            for (int i_5 = 0; i_5 < textureFilenameCount; i_5++)
            {
              string textureFilename = reader.ReadString();

casted_obj.TextureFilenames.Add(textureFilename);
            }
          }
            }
      public override void Write(BinaryWriter writer, object obj, bool writeType)
      {
          
            base.Write(writer, obj, writeType);

            Paris.Engine.Graphics.Animations.AnimatedObject2dData casted_obj = (Paris.Engine.Graphics.Animations.AnimatedObject2dData)obj;
          {
            // Counts are taken from the live lists, so each count matches the items written right
            // after it.
            writer.Write(casted_obj.Animations.Count);
            for (int i = 0; i < casted_obj.Animations.Count; i++)
            {

writer.Write(casted_obj.Animations[i].CycleOnLastFrame);
writer.Write(casted_obj.Animations[i].Frames.Count);
for (int i_0 = 0; i_0 < casted_obj.Animations[i].Frames.Count; i_0++)
{
	{
	  writer.Write(casted_obj.Animations[i].Frames[i_0].AnchorPoints.Count);
	  for (int i_1 = 0; i_1 < casted_obj.Animations[i].Frames[i_0].AnchorPoints.Count; i_1++)
	  {
// Null names are written as empty strings; after a round trip they read back as "".
writer.Write(((casted_obj.Animations[i].Frames[i_0].AnchorPoints[i_1].Name == null ) ? "" : casted_obj.Animations[i].Frames[i_0].AnchorPoints[i_1].Name));

writer.Write(casted_obj.Animations[i].Frames[i_0].AnchorPoints[i_1].Point.X);

writer.Write(casted_obj.Animations[i].Frames[i_0].AnchorPoints[i_1].Point.Y);
	  }
	}
	{
	  writer.Write(casted_obj.Animations[i].Frames[i_0].AttackBoxes.Count);
	  for (int i_2 = 0; i_2 < casted_obj.Animations[i].Frames[i_0].AttackBoxes.Count; i_2++)
	  {
writer.Write(casted_obj.Animations[i].Frames[i_0].AttackBoxes[i_2].Box.X);

writer.Write(casted_obj.Animations[i].Frames[i_0].AttackBoxes[i_2].Box.Y);

writer.Write(casted_obj.Animations[i].Frames[i_0].AttackBoxes[i_2].Box.Width);

writer.Write(casted_obj.Animations[i].Frames[i_0].AttackBoxes[i_2].Box.Height);
writer.Write(((casted_obj.Animations[i].Frames[i_0].AttackBoxes[i_2].Name == null ) ? "" : casted_obj.Animations[i].Frames[i_0].AttackBoxes[i_2].Name));
	  }
	}

writer.Write(casted_obj.Animations[i].Frames[i_0].Duration);
	{
	  writer.Write(casted_obj.Animations[i].Frames[i_0].Messages.Count);
	  for (int i_3 = 0; i_3 < casted_obj.Animations[i].Frames[i_0].Messages.Count; i_3++)
	  {
	    // Messages are saved through the shared content manager rather than inline, matching the
	    // Read call that casts the result to AnimationMessage.
	    BinaryContentManager.Singleton.Save(writer, casted_obj.Animations[i].Frames[i_0].Messages[i_3], null);
	  }
	}

writer.Write(casted_obj.Animations[i].Frames[i_0].Pos.X);

writer.Write(casted_obj.Animations[i].Frames[i_0].Pos.Y);


writer.Write(casted_obj.Animations[i].Frames[i_0].Rect.X);

writer.Write(casted_obj.Animations[i].Frames[i_0].Rect.Y);

writer.Write(casted_obj.Animations[i].Frames[i_0].Rect.Width);

writer.Write(casted_obj.Animations[i].Frames[i_0].Rect.Height);
// TextureID must occupy one byte here to match the ReadByte in Read.
writer.Write(casted_obj.Animations[i].Frames[i_0].TextureID);
	{
	  writer.Write(casted_obj.Animations[i].Frames[i_0].VulnerabilityBoxes.Count);
	  for (int i_4 = 0; i_4 < casted_obj.Animations[i].Frames[i_0].VulnerabilityBoxes.Count; i_4++)
	  {
writer.Write(casted_obj.Animations[i].Frames[i_0].VulnerabilityBoxes[i_4].Box.X);

writer.Write(casted_obj.Animations[i].Frames[i_0].VulnerabilityBoxes[i_4].Box.Y);

writer.Write(casted_obj.Animations[i].Frames[i_0].VulnerabilityBoxes[i_4].Box.Width);

writer.Write(casted_obj.Animations[i].Frames[i_0].VulnerabilityBoxes[i_4].Box.Height);
writer.Write(((casted_obj.Animations[i].Frames[i_0].VulnerabilityBoxes[i_4].Name == null ) ? "" : casted_obj.Animations[i].Frames[i_0].VulnerabilityBoxes[i_4].Name));
	  }
	}
}
// Name is the last value written for an animation, after the frame loop closes.
writer.Write(((casted_obj.Animations[i].Name == null ) ? "" : casted_obj.Animations[i].Name));

            }
          }

writer.Write(casted_obj.BaseTextureCount);

writer.Write(((casted_obj.ShaderPalette == null ) ? "" : casted_obj.ShaderPalette));
          {
            writer.Write(casted_obj.TextureFilenames.Count);

for(int i = 0; i < casted_obj.TextureFilenames.Count; i++)
{
	// Null filenames become empty strings, so the count written above still matches the number of
	// strings.
	writer.Write(((casted_obj.TextureFilenames[i] == null ) ? "" : casted_obj.TextureFilenames[i]));
}
          }
            }
        public override List<string> GetDependencies (object obj)
        {
          Paris.Engine.Graphics.Animations.AnimatedObject2dData casted_obj = (Paris.Engine.Graphics.Animations.AnimatedObject2dData)obj;
          
          // This writer's own assembly-qualified name is appended to the list from
          // BinaryReadWriter.
          List<string> deps = base.GetDependencies(obj);
          
          deps.Add(typeof(AnimatedObject2dDataReadWriter).AssemblyQualifiedName);

                return deps; 
        }

    }
}
