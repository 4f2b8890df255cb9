/*
 * Holds one shared instance of each of four equality comparers, for dictionaries keyed by int,
 * byte, float or Vector2i; a caller passes the static field when building the dictionary.
 */
using System.Collections.Generic;

namespace RALREVAN.Util
{
	/// <summary>
	/// Shared equality comparers for dictionaries keyed by value types.
	/// </summary>
	public static class ValueComparers
	{
		public static readonly IntCompare s_IntCompare = new IntCompare();
		public static readonly ByteCompare s_ByteCompare = new ByteCompare();
		public static readonly FloatCompare s_FloatCompare = new FloatCompare();
		public static readonly Vector2iCompare s_Vector2iCompare = new Vector2iCompare();

		public class IntCompare : IEqualityComparer<int>
		{
			public bool Equals(int x, int y) { return x == y; }
			public int GetHashCode(int obj) { return obj; }
		}

		public class ByteCompare : IEqualityComparer<byte>
		{
			public bool Equals(byte x, byte y) { return x == y; }
			public int GetHashCode(byte obj) { return obj; }
		}

		/// <summary>
		/// Floats that round to the same thousandth are equal, so 22.4999f finds 22.5f.
		/// </summary>
		public class FloatCompare : IEqualityComparer<float>
		{
			/// <summary>
			/// Both sides are scaled by 1000 and rounded to a long, so 22.4999f gives 22500 just as
			/// 22.5f does.
			/// </summary>
			public bool Equals(float x, float y) { return Round(x) == Round(y); }
			/// <summary>
			/// Hashing the same rounded long keeps any two floats that Equals calls equal in the
			/// same bucket.
			/// </summary>
			public int GetHashCode(float obj) { return Round(obj).GetHashCode(); }
			private static long Round(float f) { return (long)System.Math.Round(f * 1000.0); }
		}

		public class Vector2iCompare : IEqualityComparer<Vector2i>
		{
			public bool Equals(Vector2i x, Vector2i y) { return x == y; }
			public int GetHashCode(Vector2i obj) { return obj.GetHashCode(); }
		}
	}
}
