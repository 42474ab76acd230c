// Stand-in for the game's engine, which is not part of this code.
// Math helpers; those on XNA types can also be called as extension methods.
using System;
using Microsoft.Xna.Framework;
using Paris.Engine;

namespace Paris
{
    public static class ParisMath
    {
        // Constants. The files spell some of them in several ways: each spelling is an alias of one value.
        public const float PI = MathHelper.Pi;
        public const float Deg180Rad = PI;

        public const float TWO_PI = MathHelper.TwoPi;
        public const float TwoPi = TWO_PI;
        public const float TWOPI = TWO_PI;

        public const float HALF_PI = MathHelper.PiOver2;
        public const float PI_OVER_2 = HALF_PI;
        public const float Deg90Rad = HALF_PI;

        public const float PI_OVER_4 = MathHelper.PiOver4;

        /// <summary>The random source used when the caller gives none.</summary>
        public static MersenneTwister DefaultRandomizer = new MersenneTwister((uint)Environment.TickCount);

        // Random numbers
        public static float GetRandom()
        {
            return DefaultRandomizer.GetRandom();
        }

        public static float GetRandom(MersenneTwister random)
        {
            return random.GetRandom();
        }

        public static float GetRandom(float min, float max)
        {
            return DefaultRandomizer.GetRandom(min, max);
        }

        public static float GetRandom(MersenneTwister random, float min, float max)
        {
            return random.GetRandom(min, max);
        }

        /// <summary>An integer from min to max, both included.</summary>
        public static int GetRandom(int min, int max)
        {
            return GetRandom(DefaultRandomizer, min, max);
        }

        public static int GetRandom(MersenneTwister random, int min, int max)
        {
            return random.GetRandom(min, max);
        }

        public static Vector3 GetRandom(Vector3 min, Vector3 max)
        {
            return new Vector3(GetRandom(min.X, max.X), GetRandom(min.Y, max.Y), GetRandom(min.Z, max.Z));
        }

        /// <summary>A point inside the rectangle.</summary>
        public static Vector2 GetRandom(Rectangle rect, MersenneTwister random = null)
        {
            random = random ?? DefaultRandomizer;
            return new Vector2(random.GetRandom(rect.Left, rect.Right), random.GetRandom(rect.Top, rect.Bottom));
        }

        public static int GetRandomInt()
        {
            return GetRandomInt(DefaultRandomizer);
        }

        /// <summary>A non-negative integer.</summary>
        public static int GetRandomInt(MersenneTwister random)
        {
            return (int)(random.GetRandomInt() >> 1);
        }

        /// <summary>An integer from min to max, both included, other than exclude (when another one exists).</summary>
        public static int GetRandomExclude(MersenneTwister random, int min, int max, int exclude)
        {
            if (max <= min)
                return min;
            bool excluded = exclude >= min && exclude <= max;
            int value = GetRandom(random, min, excluded ? max - 1 : max);
            return excluded && value >= exclude ? value + 1 : value;
        }

        // Scalars
        public static float Clamp(this float value, float min, float max)
        {
            return value < min ? min : (value > max ? max : value);
        }

        public static int Clamp(int value, int min, int max)
        {
            return value < min ? min : (value > max ? max : value);
        }

        public static double Clamp(double value, double min, double max)
        {
            return value < min ? min : (value > max ? max : value);
        }

        public static Vector2 Clamp(Vector2 value, Vector2 min, Vector2 max)
        {
            return Vector2.Clamp(value, min, max);
        }

        public static Vector3 Clamp(Vector3 value, Vector3 min, Vector3 max)
        {
            return Vector3.Clamp(value, min, max);
        }

        /// <summary>The point moved inside the rectangle.</summary>
        public static Vector2 Clamp(this Vector2 value, Rectangle rect)
        {
            return new Vector2(Clamp(value.X, rect.Left, rect.Right), Clamp(value.Y, rect.Top, rect.Bottom));
        }

        public static Vector3 Clamp(this Vector3 value, Rectangle rect)
        {
            return new Vector3(Clamp(value.X, rect.Left, rect.Right), Clamp(value.Y, rect.Top, rect.Bottom), value.Z);
        }

        public static float Lerp(float from, float to, float amount)
        {
            return from + (to - from) * amount;
        }

        public static Vector2 Lerp(Vector2 from, Vector2 to, float amount)
        {
            return Vector2.Lerp(from, to, amount);
        }

        public static Vector3 Lerp(Vector3 from, Vector3 to, float amount)
        {
            return Vector3.Lerp(from, to, amount);
        }

        public static float Cube(float value)
        {
            return value * value * value;
        }

        public static float Floor(float value)
        {
            return (float)global::System.Math.Floor(value);
        }

        public static Vector2 Floor(Vector2 value)
        {
            return new Vector2((float)global::System.Math.Floor(value.X), (float)global::System.Math.Floor(value.Y));
        }

        /// <summary>value modulo divisor, never negative.</summary>
        public static int PositiveModulo(int value, int divisor)
        {
            int result = value % divisor;
            return result < 0 ? result + divisor : result;
        }

        public static float PositiveModulo(float value, float divisor)
        {
            float result = value % divisor;
            return result < 0 ? result + divisor : result;
        }

        public static float DegreeToRadian(float degrees)
        {
            return MathHelper.ToRadians(degrees);
        }

        // Angles and directions
        public static float Angle(this Vector2 direction)
        {
            return (float)global::System.Math.Atan2(direction.Y, direction.X);
        }

        public static float Angle(this Vector3 direction)
        {
            return (float)global::System.Math.Atan2(direction.Y, direction.X);
        }

        /// <summary>Signed angle from one direction to the other, in -PI..PI.</summary>
        public static float AngleBetween(Vector2 from, Vector2 to)
        {
            return MathHelper.WrapAngle(Angle(to) - Angle(from));
        }

        public static float AngleBetween(Vector3 from, Vector3 to)
        {
            return MathHelper.WrapAngle(Angle(to) - Angle(from));
        }

        public static Vector2 Vector2FromAngle(this float angle)
        {
            return new Vector2((float)global::System.Math.Cos(angle), (float)global::System.Math.Sin(angle));
        }

        public static Vector3 Vector3FromAngle(this float angle)
        {
            return new Vector3((float)global::System.Math.Cos(angle), (float)global::System.Math.Sin(angle), 0f);
        }

        /// <summary>X mirrored unless facing right.</summary>
        public static Vector2 InvertFacing(this Vector2 value, bool facingRight)
        {
            return facingRight ? value : new Vector2(-value.X, value.Y);
        }

        public static Vector3 InvertFacing(this Vector3 value, bool facingRight)
        {
            return facingRight ? value : new Vector3(-value.X, value.Y, value.Z);
        }

        public static Point InvertFacing(this Point value, bool facingRight)
        {
            return facingRight ? value : new Point(-value.X, value.Y);
        }

        public static float InvertFacing(this float value, bool facingRight)
        {
            return facingRight ? value : -value;
        }

        /// <summary>The rectangle mirrored around x = 0 unless facing right.</summary>
        public static Rectangle InvertFacing(this Rectangle rect, bool facingRight)
        {
            return facingRight ? rect : new Rectangle(-rect.Right, rect.Y, rect.Width, rect.Height);
        }

        /// <summary>Whether something flipped (facing left) at position should flip to face the target.</summary>
        public static bool GetFlipToTarget(this Vector3 position, Vector3 target)
        {
            return target.X < position.X;
        }

        public static bool GetFlipToTarget(this Vector2 position, Vector2 target)
        {
            return target.X < position.X;
        }

        public static bool IsFacingTarget(Vector3 position, bool horizontalFlipped, Vector3 target)
        {
            return horizontalFlipped ? target.X <= position.X : target.X >= position.X;
        }

        public static bool IsFacingTarget(Vector2 position, bool horizontalFlipped, Vector2 target)
        {
            return horizontalFlipped ? target.X <= position.X : target.X >= position.X;
        }

        // Vectors
        public static Vector3 ToVector3(this Vector2 value)
        {
            return new Vector3(value.X, value.Y, 0f);
        }

        public static Vector3 ToVector3(this Point value)
        {
            return new Vector3(value.X, value.Y, 0f);
        }

        public static Vector2 ToVector2(this Vector3 value)
        {
            return new Vector2(value.X, value.Y);
        }

        public static Vector2 ToVector2(this Point value)
        {
            return new Vector2(value.X, value.Y);
        }

        public static Point ToPoint(this Vector2 value)
        {
            return new Point((int)value.X, (int)value.Y);
        }

        public static Point ToPoint(this Vector3 value)
        {
            return new Point((int)value.X, (int)value.Y);
        }

        public static Vector2 WithX(this Vector2 value, float x)
        {
            return new Vector2(x, value.Y);
        }

        public static Vector3 WithX(this Vector3 value, float x)
        {
            return new Vector3(x, value.Y, value.Z);
        }

        public static Vector2 WithY(this Vector2 value, float y)
        {
            return new Vector2(value.X, y);
        }

        public static Vector3 WithY(this Vector3 value, float y)
        {
            return new Vector3(value.X, y, value.Z);
        }

        public static Vector2 Offset(this Vector2 value, Vector2 offset)
        {
            return value + offset;
        }

        public static Vector2 Offset(this Vector2 value, float x, float y)
        {
            return new Vector2(value.X + x, value.Y + y);
        }

        public static Vector3 Offset(this Vector3 value, Vector3 offset)
        {
            return value + offset;
        }

        public static Vector3 Offset(this Vector3 value, Vector2 offset)
        {
            return new Vector3(value.X + offset.X, value.Y + offset.Y, value.Z);
        }

        public static Vector3 Offset(this Vector3 value, float x, float y)
        {
            return new Vector3(value.X + x, value.Y + y, value.Z);
        }

        // Rectangles
        public static Rectangle OffsetExt(this Rectangle rect, Vector2 offset)
        {
            return new Rectangle(rect.X + (int)offset.X, rect.Y + (int)offset.Y, rect.Width, rect.Height);
        }

        public static Rectangle OffsetExt(this Rectangle rect, Vector3 offset)
        {
            return new Rectangle(rect.X + (int)offset.X, rect.Y + (int)offset.Y, rect.Width, rect.Height);
        }

        public static Rectangle OffsetExt(this Rectangle rect, Point offset)
        {
            return new Rectangle(rect.X + offset.X, rect.Y + offset.Y, rect.Width, rect.Height);
        }

        public static Rectangle OffsetExt(this Rectangle rect, float x, float y)
        {
            return new Rectangle(rect.X + (int)x, rect.Y + (int)y, rect.Width, rect.Height);
        }

        /// <summary>The rectangle offset by the object's position.</summary>
        public static Rectangle OffsetExt(this Rectangle rect, GameObject2d owner)
        {
            return OffsetExt(rect, owner.Position2D);
        }

        public static Rectangle InflateExt(this Rectangle rect, float horizontal, float vertical)
        {
            return new Rectangle(rect.X - (int)horizontal, rect.Y - (int)vertical, rect.Width + 2 * (int)horizontal, rect.Height + 2 * (int)vertical);
        }

        public static Vector2 Origin2D(this Rectangle rect)
        {
            return new Vector2(rect.X, rect.Y);
        }

        public static Vector2 Size(Rectangle rect)
        {
            return new Vector2(rect.Width, rect.Height);
        }

        public static bool Contains(Rectangle rect, Vector2 point)
        {
            return rect.Contains(point);
        }

        public static bool Contains(this Rectangle rect, Vector3 point)
        {
            return rect.Contains(new Vector2(point.X, point.Y));
        }

        /// <summary>The smallest rectangle holding the rectangle and the point.</summary>
        public static Rectangle Union(this Rectangle rect, Vector2 point)
        {
            return Rectangle.Union(rect, new Rectangle((int)global::System.Math.Floor(point.X), (int)global::System.Math.Floor(point.Y), 1, 1));
        }

        public static Rectangle Union(this Rectangle rect, Vector3 point)
        {
            return Union(rect, new Vector2(point.X, point.Y));
        }

        public static bool IntersectsCircle(this Rectangle rect, Vector2 center, float radius)
        {
            float x = Clamp(center.X, rect.Left, rect.Right);
            float y = Clamp(center.Y, rect.Top, rect.Bottom);
            return (center.X - x) * (center.X - x) + (center.Y - y) * (center.Y - y) <= radius * radius;
        }

        public static bool IntersectsCircle(this Rectangle rect, Vector3 center, float radius)
        {
            return IntersectsCircle(rect, new Vector2(center.X, center.Y), radius);
        }

        /// <summary>A point of a frame: scaled, mirrored when flipped, rotated, then moved to position.</summary>
        public static Vector2 TransformPoint(Vector2 point, Vector2 position, Vector2 scale, float rotation, bool horizontalFlipped, bool verticalFlipped)
        {
            Vector2 p = point * scale;
            if (horizontalFlipped)
                p.X = -p.X;
            if (verticalFlipped)
                p.Y = -p.Y;
            if (rotation != 0f)
                p = Vector2.Transform(p, Matrix.CreateRotationZ(rotation));
            return p + position;
        }

        public static Vector2 TransformPoint(Vector2 point, Vector2 position, float scale, float rotation, bool horizontalFlipped, bool verticalFlipped)
        {
            return TransformPoint(point, position, new Vector2(scale), rotation, horizontalFlipped, verticalFlipped);
        }

        /// <summary>The box of a frame transformed like TransformPoint: the bounds of its four corners.</summary>
        public static Rectangle TransformBox(Rectangle box, Vector2 position, Vector2 scale, float rotation, bool horizontalFlipped, bool verticalFlipped)
        {
            Vector2 a = TransformPoint(new Vector2(box.Left, box.Top), position, scale, rotation, horizontalFlipped, verticalFlipped);
            Vector2 b = TransformPoint(new Vector2(box.Right, box.Top), position, scale, rotation, horizontalFlipped, verticalFlipped);
            Vector2 c = TransformPoint(new Vector2(box.Left, box.Bottom), position, scale, rotation, horizontalFlipped, verticalFlipped);
            Vector2 d = TransformPoint(new Vector2(box.Right, box.Bottom), position, scale, rotation, horizontalFlipped, verticalFlipped);
            Vector2 min = Vector2.Min(Vector2.Min(a, b), Vector2.Min(c, d));
            Vector2 max = Vector2.Max(Vector2.Max(a, b), Vector2.Max(c, d));
            return new Rectangle((int)global::System.Math.Floor(min.X), (int)global::System.Math.Floor(min.Y), (int)global::System.Math.Ceiling(max.X - min.X), (int)global::System.Math.Ceiling(max.Y - min.Y));
        }

        public static Rectangle TransformBox(Rectangle box, Vector2 position, float scale, float rotation, bool horizontalFlipped, bool verticalFlipped)
        {
            return TransformBox(box, position, new Vector2(scale), rotation, horizontalFlipped, verticalFlipped);
        }
    }
}
