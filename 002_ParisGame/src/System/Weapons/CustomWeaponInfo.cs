/*
 * Describes a player-drawn weapon: a 16×48 grid of palette indices, four stat point bytes, a
 * damage type and a spell name, all bound to a UGC item whose ID becomes the weapon ID. Editing
 * calls such as SetColor and Clear only mark the grid dirty. Render then rebuilds a 48×48 texture
 * with three 16-wide strips (palette colours, white silhouette, normalised grey intensity), and
 * the same pass measures the frame rectangle, height and attack box. Submit serialises the weapon
 * through CustomWeaponInfoReadWriter, renders a sideways preview onto the workshop background, and
 * hands both files to the UGC item. Reading clamps over-budget stats through Validate and marks
 * the texture dirty.
 */
using System.Linq;
using System;
using System.IO;
using Paris.Engine;
using Paris.Engine.Graphics;
using Paris.Engine.System.Localisation;
using Paris.Game.Data;
using Paris.System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using NLog;
using Paris;
using Paris.Engine.Context;
using Paris.Engine.System;
using Paris.Engine.System.UGC;
using Paris.Game.Combat;
using Microsoft.Xna.Framework.Content;

namespace Paris.Game.System.Weapons
{
	public class CustomWeaponInfo : WeaponInfo
	{
		#region Accessors
		public override string ID => _ugcItem.ID;
		public bool Submitting { get { return _ugcItem.Submitting; } }
		public string CustomSpell { get; set; } = "";
		public byte[] Colors => _weaponColors;
		/// <summary>
		/// Players other than the item's owner see the name with profane words masked. The masked
		/// text is cached after the first computation, and the setter clears that cache so a
		/// renamed weapon is masked again.
		/// </summary>
		public override string Name { get
			{
				if (_ugcItem != null && !_ugcItem.Owner)
				{
					if (_safeName.Length == 0)
					{
						_safeName = Paris.Engine.System.Helper.ProfanityCheck.MaskProfanityWordsInText(_name);
					}
					return _safeName;
				}
				return _name;
			} set
			{
				_name = value;
				_safeName = "";
			}
		}
		public byte DMGPoints { get; set; }
		public byte SpeedPoints { get; set; }
		public byte ThrowDMGPoints { get; set; }
		public byte DurabilityPoints { get; set; }

		/// <summary>
		/// The stat getters look up their tables by point count, clamped to the table range, so a
		/// corrupt byte such as 200 reads the last entry; the setters discard values so the points
		/// stay the only source.
		/// </summary>
		public override int Damage
		{
			get
			{
				int dmg = CustomWeaponData.DAMAGE_VALUES[ParisMath.Clamp((int)DMGPoints, 0, CustomWeaponData.DAMAGE_VALUES.Length - 1)];
				return dmg;
			}
			set { }
		}
		public override int Durability
		{
			get
			{
				int dur = CustomWeaponData.DURABILITY_VALUES[ParisMath.Clamp((int)DurabilityPoints, 0, CustomWeaponData.DURABILITY_VALUES.Length - 1)];
				return dur;
			}
			set { }
		}
		public override float Speed
		{
			get
			{
				float spd = CustomWeaponData.SPEED_VALUES[ParisMath.Clamp((int)SpeedPoints, 0, CustomWeaponData.SPEED_VALUES.Length - 1)];
				return spd;
			}
			set { }
		}
		public override float ThrownDamageModifier
		{
			get
			{
				float thrownDmg = CustomWeaponData.THROWN_DAMAGE_VALUES[ParisMath.Clamp((int)ThrowDMGPoints, 0, CustomWeaponData.THROWN_DAMAGE_VALUES.Length - 1)];
				return thrownDmg;
			}
			set { }
		}
		public Texture2D WeaponTexture => _weaponTexture;
		public override int Height => _height;
		public Vector2 Pivot { get; set; } = Vector2.Zero;
		public float Scale { get; set; } = 1;
		public Rectangle FrameRect => _frameRect;
		/// <summary>
		/// The pivot expressed relative to the frame rectangle that the last texture rebuild
		/// measured.
		/// </summary>
		public Vector2 FrameRelativePivot => Pivot - ParisMath.Origin2D(_frameRect);
		#endregion
		#region Members
		public const string WEAPON_FILENAME = "Weapon.pbn";
		public const string UGC_TAG = "BlacksmithWeapon";
		public const int PREVIEW_SCALE = 5;

		/// <summary>
		/// One palette index per cell of the 16-wide, 48-tall grid, stored row by row, so cell (x,
		/// y) is at x + y * 16.
		/// </summary>
		private byte[] _weaponColors = new byte[16 * 48];
		private Texture2D _weaponTexture;
		private bool _weaponDirty;
		private UGCItem _ugcItem = new UGCItem("UGC");
		private string _safeName = "";
		private string _name = UGC_TAG;
		private Rectangle _frameRect;
		private Rectangle _attackBox;
		private int _height;
		#endregion
		
		public CustomWeaponInfo()
		{
			// Three 16-pixel strips side by side: normal, flash silhouette and contrast intensity,
			// which Render selects by source offset.
			_weaponTexture = new Texture2D(Renderer.Singleton.GraphicsDevice, 16 * 3, 48);
			_ugcItem.Tags.Add(UGC_TAG);
			AssignDefaultSounds();
		}

		public Rectangle GetAttackBox(Vector2 pos, bool horizontalFlipped, float rot)
		{
			return ParisMath.TransformBox(_attackBox, pos, Scale, rot, horizontalFlipped, false);
		}

		public void Tick(float deltaTime)
		{
			_ugcItem.Tick(deltaTime);
		}

		/// <summary>
		/// Ignored while a submission is running. The description lists each stat as a row of
		/// asterisks, one per point.
		/// </summary>
		public void Submit()
		{
			if (!_ugcItem.Submitting)
			{
				_ugcItem.Title = _name;
				_ugcItem.Description = string.Format(LocManager.Singleton.GetString("mnuBlacksmithWpnDescription"),
					new string('*', DMGPoints), new string('*', SpeedPoints), new string('*', ThrowDMGPoints), new string('*', DurabilityPoints),
					GetWeaponTypeLoc(DamageType), LocManager.Singleton.GetString(CustomSpell));
				
				string wpnFile = CustomWeaponInfo.WEAPON_FILENAME;
				byte[] wpnContent = null;
				using (MemoryStream stream = new MemoryStream())
				{
					using (BinaryWriter writer = new BinaryWriter(stream))
					{
						BinaryContentManager.Singleton.Save(writer, this, typeof(CustomWeaponInfoReadWriter));
					}
					wpnContent = stream.ToArray();
				}

				string previewFile = wpnFile.Replace(".pbn", "preview.png");
				byte[] img = null;
				Point previewSize = new Point(48 * PREVIEW_SCALE, 16 * PREVIEW_SCALE);
				// onSide turns the weapon onto its side, giving a 240×80 image for a scale of 5
				// from the 16×48 grid.
				Color[] previewColorData = GenerateTextureData(previewSize, PREVIEW_SCALE, true);

				Texture2D previewTexture = new Texture2D(Renderer.Singleton.GraphicsDevice,
						WeaponManager.Singleton.SteamWorkshopBackground.Width, WeaponManager.Singleton.SteamWorkshopBackground.Height);
				Color[] previewPixelData = new Color[previewTexture.Width * previewTexture.Height];
				WeaponManager.Singleton.SteamWorkshopBackground.GetData(previewPixelData);
				for (int y = 0; y < previewSize.Y; y++)
				{
					for (int x = 0; x < previewSize.X; x++)
					{
						// Centres the preview on the background; only opaque preview pixels
						// overwrite it, so the background shows through empty cells.
						int previewDataX = previewTexture.Width / 2 - previewSize.X / 2 + x;
						int previewDataY = previewTexture.Height / 2 - previewSize.Y / 2 + y;
						Color col = previewColorData[y * previewSize.X + x];
						if (col.A > 0)
						{
							previewPixelData[previewDataY * previewTexture.Width + previewDataX] = col;
						}
					}
				}
				previewTexture.SetData(previewPixelData);

				using (MemoryStream stream = new MemoryStream())
				{
					previewTexture.SaveAsPng(stream, previewTexture.Width, previewTexture.Height);
					img = stream.ToArray();
				}
				
				_ugcItem.Files.Clear();
				_ugcItem.Files.Add(new UGCItem.UGCFileInfo(wpnFile, wpnContent));
				_ugcItem.Files.Add(new UGCItem.UGCFileInfo(previewFile, img));

				_ugcItem.Submit("");
			}
		}
		
		/// <summary>
		/// Expands each grid cell into a scale×scale block. With onSide, weapon rows become columns
		/// counted from the right edge, and weapon columns become rows. With generateFiltered, it
		/// also fills the silhouette strip (+16) and the intensity strip (+32), and records the
		/// bounds used for the frame and attack box.
		/// </summary>
		private Color[] GenerateTextureData(Point textureSize, int scale = 1, bool onSide = false, bool generateFiltered = false)
		{
			int spriteSheetWidth = 16;
			if (generateFiltered)
			{
				spriteSheetWidth *= 3;
			}
			Color[] colorData = new Color[spriteSheetWidth * 48 * scale * scale];

			// Scan weapon to find content bounds (don't count color index 0 as it's empty)
			int left = int.MaxValue;
			int right = int.MaxValue;
			int top = int.MaxValue;
			int bottom = (int)Pivot.Y;
			int bottomWithSword = int.MaxValue;

			float minIntensity = 1;
			float maxIntensity = 0;

			for (int y = 0; y < 48; ++y)
			{
				for (int x = 0; x < 16; ++x)
				{
					int weaponDataColoridx = x + y * 16;
					for (int i = 0; i < scale; i++)
					{
						for (int j = 0; j < scale; j++)
						{
							int index = 0;
							int pixelOffsetX = x * scale + i;
							int pixelOffsetY = y * scale + j;
							if (onSide)
							{
								pixelOffsetY = textureSize.X - 1 - pixelOffsetY;
								index = pixelOffsetY + pixelOffsetX * textureSize.X;
							}
							else
							{
								index = pixelOffsetX + pixelOffsetY * textureSize.X;
							}

							Color col = CustomWeaponData.PALETTE[(int)_weaponColors[weaponDataColoridx]];
							colorData[index] = col;
							if (generateFiltered)
							{
								// The +16 and +32 offsets only land in the right strip when the
								// row width is 48, as it is for the scale-1 upright call in
								// RefreshTextureForRender.
								colorData[index + 16] = col.A > 0 ? Color.White : Color.Transparent;
								float intens = col.ToVector3().Length();
								minIntensity = Math.Min(minIntensity, intens);
								maxIntensity = Math.Max(maxIntensity, intens);
							}

							if (col.A > 0)
							{
								// Left, right and top only count opaque cells above the pivot row,
								// while bottomWithSword counts every opaque row.
								if (y < Pivot.Y)
								{
									if (left == int.MaxValue || x < left)
									{
										left = x;
									}
									if (right == int.MaxValue || x > right)
									{
										right = x;
									}
									if (top == int.MaxValue || y < top)
									{
										top = y;
									}
								}
								if (bottomWithSword == int.MaxValue || y > bottomWithSword)
								{
									bottomWithSword = y;
								}
							}
						}
					}
				}
			}

			if (generateFiltered)
			{
				// Scales intensities to 0..1 across the weapon, and every cell counts toward the
				// min and max. When all colours share one intensity, the factor is 0 and the whole
				// strip becomes black with the original alpha.
				float ddf = maxIntensity != minIntensity ? Math.Max(1 / (maxIntensity - minIntensity), 0) : 0;
				for (int y = 0; y < 48; ++y)
				{
					for (int x = 0; x < 16; ++x)
					{
						int weaponDataColoridx = x + y * 16;
						for (int i = 0; i < scale; i++)
						{
							for (int j = 0; j < scale; j++)
							{
								int index = 0;
								int pixelOffsetX = x * scale + i;
								int pixelOffsetY = y * scale + j;
								if (onSide)
								{
									pixelOffsetY = textureSize.X - 1 - pixelOffsetY;
									index = pixelOffsetY + pixelOffsetX * textureSize.X;
								}
								else
								{
									index = pixelOffsetX + pixelOffsetY * textureSize.X;
								}

								Color col = CustomWeaponData.PALETTE[(int)_weaponColors[weaponDataColoridx]];
								float normCol = ((col.ToVector3().Length() - minIntensity) * ddf);
								colorData[index + 32] = new Color(normCol, normCol, normCol, col.A / 255.0f);
							}
						}
					}
				}
			}

			if (generateFiltered)
			{
				// Example with pivot (8, 40) and opaque cells in columns 6–9, rows 10–45. Height
				// is 35, the attack box is (-2, -30, 3, 30) relative to the pivot, and the frame
				// is (6, 10, 3, 35).
				_height = bottomWithSword - top;
				_attackBox = new Rectangle(left - (int)Pivot.X, top - (int)Pivot.Y, right - left, bottom - top);
				_frameRect = new Rectangle(left, top, right - left, bottomWithSword - top);
			}

			return colorData;
		}

		public void SetDirty()
		{
			_weaponDirty = true;
		}

		public void RefreshTextureForRender()
		{
			if (_weaponDirty)
			{
				// The rebuild also refreshes _height, _attackBox and _frameRect, so those values
				// are current only after a render or refresh has happened since the last edit.
				_weaponTexture.SetData(GenerateTextureData(new Point(_weaponTexture.Width, _weaponTexture.Height), 1, false, true));
				_weaponDirty = false;
			}
		}

		public void Render(Vector2 pos, bool horizontalFlipped, float rot, Color color, WeaponRenderMode renderMode, float priority)
		{
			RefreshTextureForRender();

			float visualRot = rot;
			Vector2 visualPivot = Pivot;
			Vector2 sourceOffset = Vector2.Zero;
			Vector2 size = new Vector2(16, 48);
			if (horizontalFlipped)
			{
				visualRot = -rot;
				// Flipping mirrors the pivot inside the 16-pixel width and negates the rotation so
				// the drawn weapon swings the other way.
				visualPivot.X = size.X - visualPivot.X;
			}
			switch (renderMode)
			{
				case WeaponRenderMode.Normal:
				{
					sourceOffset.X = 0 * (int)size.X;
					break;
				}
				case WeaponRenderMode.Flash:
				{
					sourceOffset.X = 1 * (int)size.X;
					break;
				}
				case WeaponRenderMode.Contrast:
				{
					sourceOffset.X = 2 * (int)size.X;
					break;
				}
			}

			Renderer.Singleton.DrawTexture(_weaponTexture, sourceOffset, size , pos, size * this.Scale,
					visualRot, visualPivot, horizontalFlipped ? SpriteEffects.FlipHorizontally : SpriteEffects.None, color, priority);
		}	

		public void Clear()
		{
			for (int i = 0; i < _weaponColors.Length; i++)
			{
				_weaponColors[i] = 0;
			}
			_weaponDirty = true;
		}

		/// <summary>
		/// pos is a grid coordinate with x in 0..15 and y in 0..47; values outside that range land
		/// on the wrong cell or fall outside the array.
		/// </summary>
		public void SetColor(Vector2 pos, byte colorIndex)
		{
			int index = (int)((pos.Y * 16) + pos.X);
			_weaponColors[index] = colorIndex;
			_weaponDirty = true;
		}

		/// <summary>
		/// The total is the four stat points, plus the spell's value, plus one for every full three
		/// rows between the topmost opaque cell and the pivot. For example, points 3+2+1+4 with a
		/// top row of 10 and a pivot row of 40 give 10 + spell + 10.
		/// </summary>
		public int CalculateValue()
		{
			// Fundamental value.
			int val = DMGPoints;
			val += SpeedPoints;
			val += ThrowDMGPoints;
			val += DurabilityPoints;

			// Spell value.
			int id = CustomWeaponData.GetSpellIDFromName(CustomSpell);
			val += CustomWeaponData.AVAILABLE_SPELLS[id].CustomWeaponValue;

			// Topmost pixel.
			int top = int.MaxValue;
			for (int y = 0; y < 48 && top == int.MaxValue; y++)
			{
				for (int x = 0; x < 16 && top == int.MaxValue; x++)
				{
					int index = x + y * 16;
					Color col = CustomWeaponData.PALETTE[_weaponColors[index]];
					if (col.A > 0)
					{
						top = y;
					}
				}
			}

			if (top != int.MaxValue)
			{
				// Distance between topmost pixel and pivot point.
				int dist = (int)Pivot.Y - top;
				if (dist > 0)
				{
					val += (int)Math.Truncate((float)dist / 3.0f);
				}
			}

			return val;
		}

		/// <summary>
		/// Over budget, only the four stat points are reset to zero; the spell and the drawing stay
		/// as they are.
		/// </summary>
		public void Validate()
		{
			// Not within allowance.
			if(CalculateValue() > 50)
			{
				DMGPoints = 0;
				SpeedPoints = 0;
				ThrowDMGPoints = 0;
				DurabilityPoints = 0;
			}
		}
		/// <summary>
		/// Makes sure the item carries the blacksmith tag, so that the UGC queries and the
		/// ItemAdded check in WeaponManager recognise it.
		/// </summary>
		public void SetUGCItem(UGCItem itm)
		{
			_ugcItem = itm;
			if(!itm.Tags.Contains(UGC_TAG))
			{
				itm.Tags.Add(UGC_TAG);
			}
		}
	}

	public class CustomWeaponInfoReadWriter : BinaryReadWriter
	{
		private const int CURRENT_VERSION = 1;

		/// <summary>
		/// Fields are read in exactly the order Write emits them. The version number is read and
		/// skipped, and the spell object is resolved from the stored spell name.
		/// </summary>
		public override void Read(BinaryReader reader, ref object obj)
		{
			base.Read(reader, ref obj);
			if (obj == null)
			{
				obj = new CustomWeaponInfo();
			}
			CustomWeaponInfo info = (CustomWeaponInfo)obj;

			reader.ReadInt32();
			for (int i = 0; i < info.Colors.Length; i++)
			{
				info.Colors[i] = reader.ReadByte();
			}
			info.Name = reader.ReadString();
			info.Pivot = Paris.Engine.System.Helper.Helpers.ReadVector2(reader);
			info.DMGPoints = reader.ReadByte();
			info.SpeedPoints = reader.ReadByte();
			info.ThrowDMGPoints = reader.ReadByte();
			info.DurabilityPoints = reader.ReadByte();
			info.DamageType = (WeaponType)reader.ReadByte();
			info.CustomSpell = reader.ReadString();
			int idx = CustomWeaponData.GetSpellIDFromName(info.CustomSpell);
			info.Spell = CustomWeaponData.AVAILABLE_SPELLS[idx].GameObjectTemplate;

			info.Validate();
			// Marks the grid dirty so the texture and bounds are rebuilt from the loaded colours
			// on the next render.
			info.SetDirty();
		}

		public override void Write(BinaryWriter writer, object obj, bool writeType)
		{
			base.Write(writer, obj, writeType);
			CustomWeaponInfo info = (CustomWeaponInfo)obj;

			writer.Write(CURRENT_VERSION);
			foreach (byte v in info.Colors)
			{
				writer.Write(v);
			} 
			writer.Write(info.Name);
			Paris.Engine.System.Helper.Helpers.Write(writer, info.Pivot);
			writer.Write(info.DMGPoints);
			writer.Write(info.SpeedPoints);
			writer.Write(info.ThrowDMGPoints);
			writer.Write(info.DurabilityPoints);
			writer.Write((byte)info.DamageType);
			writer.Write(info.CustomSpell);
		}
	}
}
