// Stand-in for the game's GTA.Math vectors: plain value types with the members the mod calls.
using System;

namespace GTA.Math
{
    public struct Vector2
    {
        public float X, Y;

        public Vector2(float x, float y)
        {
            X = x;
            Y = y;
        }
    }

    public struct Vector3
    {
        public float X, Y, Z;

        public Vector3(float x, float y, float z)
        {
            X = x;
            Y = y;
            Z = z;
        }

        public static Vector3 Zero => new Vector3(0f, 0f, 0f);

        /// <summary>
        /// Internal in this stub; the library's Length is public.
        /// </summary>
        internal float Length() => (float)System.Math.Sqrt(X * X + Y * Y + Z * Z);

        /// <summary>Angle in degrees between two vectors (0 when either is zero).</summary>
        public static float Angle(Vector3 from, Vector3 to)
        {
            float lengths = from.Length() * to.Length();
            if (lengths == 0f) return 0f;
            double cos = (from.X * to.X + from.Y * to.Y + from.Z * to.Z) / lengths;
            return (float)(System.Math.Acos(System.Math.Max(-1.0, System.Math.Min(1.0, cos))) * 180.0 / System.Math.PI);
        }

        /// <summary>The heading of the vector in the game's sense: 0 is north (+Y), counting counter-clockwise.</summary>
        public float ToHeading()
        {
            double h = System.Math.Atan2(-X, Y) * 180.0 / System.Math.PI;
            return (float)(h < 0 ? h + 360.0 : h);
        }

        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.X + b.X, a.Y + b.Y, a.Z + b.Z);
        public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.X - b.X, a.Y - b.Y, a.Z - b.Z);
        public static bool operator ==(Vector3 a, Vector3 b) => a.X == b.X && a.Y == b.Y && a.Z == b.Z;
        public static bool operator !=(Vector3 a, Vector3 b) => !(a == b);
        public override bool Equals(object obj) => obj is Vector3 v && v == this;
        public override int GetHashCode() => X.GetHashCode() ^ Y.GetHashCode() * 7 ^ Z.GetHashCode() * 13;
        /// <summary>
        /// Prints (x, y, z) with at most two decimals in invariant culture, unlike the library's
        /// X:… Y:… Z:… form.
        /// </summary>
        public override string ToString() => string.Format(System.Globalization.CultureInfo.InvariantCulture, "({0:0.##}, {1:0.##}, {2:0.##})", X, Y, Z);
    }
}
