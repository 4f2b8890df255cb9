/*
 * Maps raw touch positions into letterbox-free, resolution-scaled coordinates and back; the two
 * conversions undo each other because one applies the offset before the scale and the other after.
 */
using UnityEngine;

namespace RALREVAN.TK2D
{
	public class TouchableViewTouchLocationConverter : RALREVAN.TouchableViewTouchLocationConverter
	{
		/// <summary>
		/// Set by each constructor call, so Get returns the most recently created instance; the
		/// finalizer clears it only if it still points to that object.
		/// </summary>
		private static TouchableViewTouchLocationConverter s_instance;
		public TouchableViewTouchLocationConverter()
		{
			s_instance = this;
		}
		~TouchableViewTouchLocationConverter()
		{
			if (ReferenceEquals(s_instance, this)) s_instance = null;
		}
		public static TouchableViewTouchLocationConverter Get
		{
			get
			{
				return s_instance;
			}
		}
		/// <summary>
		/// With a left bar of 100 and scale x of 2, x 300 becomes 200, then 100.
		/// </summary>
		public override Vector2 GetConvertedTouchLocation(Vector2 vTouchLocation)
		{
			vTouchLocation.x -= LetterBoxManager.Get.GetLeftBarWidth();
			vTouchLocation.y -= LetterBoxManager.Get.GetTopBarHeight();
			Vector2 resolutionScale = MTLTK2D.Get.ResolutionScale;
			vTouchLocation.x /= resolutionScale.x;
			vTouchLocation.y /= resolutionScale.y;
			return vTouchLocation;
		}
		public override Vector2 UnconvertSimulatedTouchPosition(Vector2 vTouchLocation)
		{
			Vector2 resolutionScale = MTLTK2D.Get.ResolutionScale;
			vTouchLocation.x *= resolutionScale.x;
			vTouchLocation.y *= resolutionScale.y;
			vTouchLocation.x += LetterBoxManager.Get.GetLeftBarWidth();
			vTouchLocation.y += LetterBoxManager.Get.GetTopBarHeight();
			return vTouchLocation;
		}
	}
}
