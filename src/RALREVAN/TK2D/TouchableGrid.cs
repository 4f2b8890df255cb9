/*
 * Turns a rectangular screen area into a grid of columns and rows and reports touches as cell
 * coordinates. The constructor stores the layout and the callbacks, then Show builds one button
 * covering the whole grid and routes its touch events into the private handlers. Each handler
 * turns the button's latest local touch position into a clamped cell and passes it to the matching
 * caller delegate. Down, move and click share the remembered down cell and last move cell, so move
 * and click results depend on the touch down that came before them.
 */
using System;
using System.Linq;

using UnityEngine;


namespace RALREVAN.TK2D
{
	#region -------------------------------------------------- TouchableGrid --------------------------------------------------

	public class TouchableGrid : IDestroyable
	{
		#region ------------------- Nested
		/// <summary>
		/// Depth offsets for this widget: Grid is 0 and COUNT is 1, so the grid takes a single
		/// sorting slot.
		/// </summary>
		public enum LocalSpriteDepth
		{ 
			Grid,
			COUNT,
			LAST = Grid,
		}
		public class AssetsData : RALREVAN.Util.JSON_Base
		{
			public string WhiteSquare_UpperLeft;
		}
		public class PositionsData : RALREVAN.Util.JSON_Base
		{
			public ScreenVector2 Pos_LeftTop;
			public ScreenVector2 Size_Grid;
		}
		public delegate void del_OneLocation(Vector2i vPos);
		/// <summary>
		/// bFirstTransfer is true when this transfer is the first cell change since the last touch
		/// down.
		/// </summary>
		public delegate void del_TwoLocations_OneBool(Vector2i vPos_Old, Vector2i vPos_New, bool bFirstTransfer);
		#endregion

		#region ------------------- Fields

		GameObject m_pGameObject_Parent;

		// Configuration
		AssetsData m_pAssets;
		PositionsData m_pPositions;
		int m_iNumColumns;
		int m_iNumRows;
		int m_iMinimumSortingDepth;

		// Callbacks:
		del_OneLocation m_OnTouchDown;
		del_OneLocation m_OnTouchMove;
		del_TwoLocations_OneBool m_OnTouchTransfer;
		del_OneLocation m_OnTouchUp;
		del_OneLocation m_OnTouchClick;

		// Gameplay:
		Button m_pButton;						// Invisible button to track touch locations and tie in to our callbacks
		/// <summary>
		/// The first transfer in OnTouchMove also sets this to null, and OnTouchClick compares
		/// against it.
		/// </summary>
		Vector2i? m_vTouchDown = null;			// Location  of most recent TouchDown, null if not started
		Vector2i m_vTouchMove;					// Location  of most recent TouchMove
		Vector2 m_vLastTouchPosition;			// Used to mitigate repeated TouchMove calls with little touch actually occuring
		/// <summary>
		/// When false, only the first cell change after a touch down raises a transfer; later
		/// changes only update m_vTouchMove.
		/// </summary>
		bool m_bMultipleTransfersAllowed;
		#endregion

		#region ------------------- Public Functions

		public TouchableGrid(	GameObject pParent, int iMinimumSortingDepth, AssetsData pAssets, PositionsData pPositions, int iNumColumns, int iNumRows, 
								bool bMultipleTransfersAllowed,
								del_OneLocation			OnTouchDown,
								del_OneLocation			OnTouchMove,
								del_TwoLocations_OneBool OnTouchTransfer,
								del_OneLocation			OnTouchUp,
								del_OneLocation			OnTouchClick
							)
		{
			m_pGameObject_Parent = MTLTK2D.Get.CreateEmptyGameObject("Touchable Grid", pParent);

			// Configuration
			m_iMinimumSortingDepth = iMinimumSortingDepth;
			m_pAssets = pAssets;
			m_pPositions = pPositions;
			m_iNumColumns = iNumColumns;
			m_iNumRows = iNumRows;
			m_bMultipleTransfersAllowed = bMultipleTransfersAllowed;

			// Callbacks
			m_OnTouchDown = OnTouchDown;
			m_OnTouchMove = OnTouchMove;
			m_OnTouchTransfer = OnTouchTransfer;
			m_OnTouchUp = OnTouchUp;
			m_OnTouchClick = OnTouchClick;

			// Must run after the fields are set, because Show reads the assets, the positions and
			// the sorting depth.
			Show();
		}
		public Transform transform { get { return m_pGameObject_Parent.transform; } }
		public void Destroy()
		{
			MTLTK2D.SafeDestroy(ref m_pGameObject_Parent);
		}

		public void SetAlpha(float fAlpha)
		{
			m_pButton.SetAlpha(fAlpha);
		}

		public void SetPressedColor(Color color)
		{
			m_pButton.SetPressedColor(color);
		}

		#endregion

		#region ------------------- Helper Functions
		void Show()
		{
			// Normal and pressed sprites use the same asset, and the handlers passed are this
			// class's private methods, which then call the caller's delegates.
			m_pButton = TK2DFactory.Get.CreateButton(	null, m_pAssets.WhiteSquare_UpperLeft, m_pAssets.WhiteSquare_UpperLeft, null, null,
														m_iMinimumSortingDepth,
														OnTouchDown, OnTouchMove, null, OnTouchUp, OnTouchClick,
														m_pGameObject_Parent.transform);

			m_pButton.SetPositionXY(m_pPositions.Pos_LeftTop.V2);
			m_pButton.SetScaleForSize(m_pPositions.Size_Grid.V2);

			m_pButton.DisableAudioClip_OnClick();
		}

		void OnTouchDown(tk2dUIItem pItem)
		{
			// Caching the raw position makes a following move event at the same spot return early,
			// and m_vTouchMove is seeded with the down cell so the next move is compared against
			// it.
			m_vLastTouchPosition = m_pButton.GetMostRecentLocalTouchPosition();
			m_vTouchDown = GetGridLocationFromTouchPosition(m_vLastTouchPosition);

			if (m_OnTouchDown != null)
			{
				m_OnTouchDown((Vector2i)m_vTouchDown);
			}

			m_vTouchMove = (Vector2i)m_vTouchDown;
		}

		void OnTouchMove(tk2dUIItem pItem)
		{
			Vector2 vTouchPosition = m_pButton.GetMostRecentLocalTouchPosition();
			// Exact position equality filters repeated move events where the touch has not
			// actually moved.
			if (vTouchPosition.Equals(m_vLastTouchPosition))
				return;

			m_vLastTouchPosition = vTouchPosition;
			Vector2i vGridLocation = GetGridLocationFromTouchPosition(vTouchPosition);
			// Staying in the same cell reports a move; reaching a different cell reports a
			// transfer instead.
			if (m_vTouchMove.Equals(vGridLocation))
			{
				if (m_OnTouchMove != null)
				{
					m_OnTouchMove(m_vTouchMove);
				}
			}
			else
			{
				// Transfer from old to new
				if (m_bMultipleTransfersAllowed || m_vTouchDown != null)
				{ 
					if (m_OnTouchTransfer != null)
					{
						m_OnTouchTransfer(m_vTouchMove, vGridLocation, (m_vTouchDown != null));
					}
					m_vTouchDown = null;
				}
				// Updated even when no transfer is reported, so the next comparison uses the
				// newest cell.
				m_vTouchMove = vGridLocation;
			}
		}

		/// <summary>
		/// Reports the cell under the release point and leaves m_vTouchDown unchanged.
		/// </summary>
		void OnTouchUp(tk2dUIItem pItem)
		{
			Vector2i vGridLocation = GetGridLocationFromTouchPosition(m_pButton.GetMostRecentLocalTouchPosition());
			if (m_OnTouchUp != null)
			{
				m_OnTouchUp(vGridLocation);
			}
		}

		void OnTouchClick(tk2dUIItem pItem)
		{
			Vector2i vGridLocation = GetGridLocationFromTouchPosition(m_pButton.GetMostRecentLocalTouchPosition());
			// The click callback depends on the down cell still being stored, which a transfer
			// sets to null.
			if (vGridLocation.Equals(m_vTouchDown))
			{
				if (m_OnTouchClick != null)
				{
					m_OnTouchClick(vGridLocation);
				}
			}
		}

		/// <summary>
		/// Divides each coordinate by the cell size and clamps before truncating; e.g. width 400
		/// over 4 columns gives cells of 100, so x 250 becomes 2, x 450 clamps to 3 and x -20
		/// clamps to 0.
		/// </summary>
		Vector2i GetGridLocationFromTouchPosition(Vector2 vTouchPosition)
		{
			return new Vector2i((int)Mathf.Clamp(vTouchPosition.x / (m_pPositions.Size_Grid.V2.x / m_iNumColumns), 0, m_iNumColumns - 1),
								(int)Mathf.Clamp(vTouchPosition.y / (m_pPositions.Size_Grid.V2.y / m_iNumRows), 0, m_iNumRows - 1));
		}
		#endregion
	}
	#endregion
}
