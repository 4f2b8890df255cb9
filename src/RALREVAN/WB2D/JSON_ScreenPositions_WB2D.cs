/*
 * Holds screen-space layout settings for three 2D views: pedestrian-flow point and path widths,
 * person debug text, marker and placeholder offsets, and production-good bubble placement. Each
 * group is a nested JSON_Base subclass that the root class references through a field.
 */
using System.Collections.Generic;
using UnityEngine;

using RALREVAN.Util;
using static RALREVAN.TK2D.RALREVANText;

namespace RALREVAN.WB2D {

	public class JSON_ScreenPositions_WB2D : JSON_Base {

		public ScreenPositions_PedFlowView2D PedFlowView2D;
		public ScreenPositions_PersonView_2D PersonView_2D;

		/// <summary>
		/// A list rather than a single group, so each production-good bubble entry carries its own
		/// offset and scale.
		/// </summary>
		public List<ScreenPositions_ProductionGoodBubble> ProductionGoodBubbles;

		public class ScreenPositions_PedFlowView2D : JSON_Base {
			public ScreenVector2 Size_Point;

			public ScreenVector2 Width_Path;
			public ScreenVector2 Offset_PathFromPoint;

			public ScreenVector2 Width_PathWithCrossing;
			public ScreenVector2 Width_CrossingSegment;
		}

		public class ScreenPositions_PersonView_2D : JSON_Base {

			public ScreenPositions_PersonView_2D_DebugText DebugText;
			public class ScreenPositions_PersonView_2D_DebugText : JSON_Base {
				public ScreenVector2 Offset_Text_FromPerson;
				public ScreenVector2 Offset_Background_FromPerson;
			}

			public ScreenPositions_PersonView_2D_Marker Marker;
			public class ScreenPositions_PersonView_2D_Marker : JSON_Base {
				public ScreenVector2 Size;
				public ScreenVector2 Offset_FromPerson;
			}

			/// <summary>
			/// The placeholder's text settings use a text configuration object rather than a
			/// ScreenVector2.
			/// </summary>
			public JSON_TextConfig TextConfig_PlaceholderText;
			public ScreenVector2 Offset_PlaceholderBackground;
			public ScreenVector2 ExtraSize_PlaceholderBackground;
		}

		public class ScreenPositions_ProductionGoodBubble : JSON_Base {
			public ScreenVector2 Offset;
			/// <summary>
			/// A plain float, unlike the ScreenVector2 values used everywhere else in this class.
			/// </summary>
			public float Scale;
		}
	}

}
