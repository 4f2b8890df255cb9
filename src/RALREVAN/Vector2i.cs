using UnityEngine;

namespace RALREVAN
{
	/// <summary>
	/// A pair of integer coordinates, used for grid locations and pixel positions.
	/// </summary>
	public struct Vector2i
	{
		public int x;
		public int y;

		public static readonly Vector2i zero = new Vector2i(0, 0);

		public Vector2i(int iX, int iY)
		{
			x = iX;
			y = iY;
		}

		/// <summary>
		/// Each component is truncated toward zero, as the (int) casts of GridMath do.
		/// </summary>
		public Vector2i(Vector2 v)
		{
			x = (int)v.x;
			y = (int)v.y;
		}

		public static implicit operator Vector2(Vector2i v)
		{
			return new Vector2(v.x, v.y);
		}

		public static Vector2i operator +(Vector2i lhs, Vector2i rhs)
		{
			return new Vector2i(lhs.x + rhs.x, lhs.y + rhs.y);
		}

		public static Vector2i operator -(Vector2i lhs, Vector2i rhs)
		{
			return new Vector2i(lhs.x - rhs.x, lhs.y - rhs.y);
		}

		public static Vector2i operator *(Vector2i lhs, int rhs)
		{
			return new Vector2i(lhs.x * rhs, lhs.y * rhs);
		}

		/// <summary>
		/// A division by a float gives the exact, fractional result.
		/// </summary>
		public static Vector2 operator /(Vector2i lhs, float rhs)
		{
			return new Vector2(lhs.x / rhs, lhs.y / rhs);
		}

		public static bool operator ==(Vector2i lhs, Vector2i rhs)
		{
			return lhs.x == rhs.x && lhs.y == rhs.y;
		}

		public static bool operator !=(Vector2i lhs, Vector2i rhs)
		{
			return !(lhs == rhs);
		}

		public override bool Equals(object obj)
		{
			return obj is Vector2i && this == (Vector2i)obj;
		}

		public override int GetHashCode()
		{
			return x * 397 ^ y;
		}

		public override string ToString()
		{
			return string.Format("({0}, {1})", x, y);
		}
	}
}
