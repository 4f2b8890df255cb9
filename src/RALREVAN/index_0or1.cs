/*
 * Holds one mutable integer position, stored 0-based, and exposes it as either a 0-based or a
 * 1-based value. Equality, hashing and ordering compare only that stored number. The ++ and --
 * operators change the object in place, while +, - and % build new instances.
 */
using System;

namespace RALREVAN
{
	public class Index_0or1
	{
		//+等で利用する、0スタートのインデックス
		private int	m_index_0;		


		/// <summary>
		/// Copies the stored value; a null argument throws NullReferenceException.
		/// </summary>
		public Index_0or1(Index_0or1 iIndex)
		{
			this.m_index_0 = iIndex.m_index_0;
		}

		protected Index_0or1(int index_0)
		{
			this.m_index_0 = index_0;
		}

		//0スタートのインデックスを指定する場合
		public int Index_0
		{
			get { return m_index_0; }
			set { m_index_0 = value; }
		}

		//1スタートのインデックスを指定する場合
		public int Index_1
		{
			get{ return m_index_0 + 1;}
			// There is no range check: setting 1 stores 0, and setting 0 stores -1.
			set{ m_index_0 = value - 1;}
		}

		public override bool Equals(System.Object obj)
		{
			if (obj == null)
			{
				return false;
			}

			// If parameter cannot be cast to Index_0or1 return false.
			Index_0or1 p = obj as Index_0or1;
			if ((System.Object)p == null)
			{
				return false;
			}

			// Return true if the fields match:
			return m_index_0 == p.m_index_0;
		}

		public bool Equals(Index_0or1 pIndex)
		{
			// If parameter is null return false:
			if ((object)pIndex == null)
			{
				return false;
			}

			// Return true if the fields match:
			return m_index_0 == pIndex.m_index_0;
		}

		public override int GetHashCode()
		{
			return m_index_0;
		}

		/// <summary>
		/// The ordering operators read both operands' fields, so a null operand throws, unlike ==.
		/// </summary>
		public static bool operator <(Index_0or1 lhs, Index_0or1 rhs)
		{
			return lhs.m_index_0 < rhs.m_index_0;
		}
		public static bool operator >(Index_0or1 lhs, Index_0or1 rhs)
		{
			return lhs.m_index_0 > rhs.m_index_0;
		}
		public static bool operator <=(Index_0or1 lhs, Index_0or1 rhs)
		{
			return lhs.m_index_0 <= rhs.m_index_0;
		}
		public static bool operator >=(Index_0or1 lhs, Index_0or1 rhs)
		{
			return lhs.m_index_0 >= rhs.m_index_0;
		}
		public static bool operator ==(Index_0or1 lhs, Index_0or1 rhs)
		{
			// This also catches both operands being null, so null == null is true.
			if (System.Object.ReferenceEquals(lhs, rhs))
				return true;

			if ((object)lhs == null || (object)rhs == null)
			{
				return false;
			}

			// Return true if the fields match:
			return lhs.m_index_0 == rhs.m_index_0;
		}
		public static bool operator !=(Index_0or1 lhs, Index_0or1 rhs)
		{
			return !(lhs == rhs);
		}

		/// <summary>
		/// The same instance is returned, so every variable that refers to it sees the change.
		/// </summary>
		public static Index_0or1 operator ++(Index_0or1 index)
		{
			++ index.m_index_0 ;
			return index;
		}
		public static Index_0or1 operator --(Index_0or1 index)
		{
			-- index.m_index_0 ;
			return index;
		}
		public static Index_0or1 operator +(Index_0or1 lhs ,int rhs)
		{
			return new Index_0or1(lhs.m_index_0 + rhs);
		}
		public static Index_0or1 operator -(Index_0or1 lhs ,int rhs)
		{
			return new Index_0or1(lhs.m_index_0 - rhs);
		}
		
		public static Index_0or1 operator %(Index_0or1 lhs, int rhs )
		{
			// C# remainder keeps the dividend's sign, so an index of -1 with rhs 5 gives -1; an
			// rhs of 0 throws DivideByZeroException.
			return new Index_0or1(lhs.m_index_0 % rhs);
		}
	}
}
