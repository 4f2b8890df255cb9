using System.Collections.Generic;

namespace RALREVAN
{
	public static class Extensions_Randomization
	{
		/// <summary>
		/// A member picked at random; an empty list gives the default value.
		/// </summary>
		public static T GetRandomMember<T>(this IList<T> lst)
		{
			if (lst.Count == 0)
			{
				return default(T);
			}
			return lst[Util.Math.GetRandomValueInRange(0, lst.Count - 1)];
		}

		/// <summary>
		/// Both ends are included.
		/// </summary>
		public static int GetRandomValueInRange(this Range<int> range)
		{
			return Util.Math.GetRandomValueInRange(range.Min, range.Max);
		}

		/// <summary>
		/// Puts the members in a random order, in place.
		/// </summary>
		public static void Shuffle<T>(this IList<T> lst)
		{
			for (int i = lst.Count - 1; i > 0; --i)
			{
				int iSwap = Util.Math.GetRandomValueInRange(0, i);
				T temp = lst[i];
				lst[i] = lst[iSwap];
				lst[iSwap] = temp;
			}
		}
	}
}
