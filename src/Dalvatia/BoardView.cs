using RALREVAN;
using RALREVAN.TK2D;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Util = RALREVAN.Util;

namespace Dalvatia
{
	/// <summary>
	/// The visual aspect of the board.
	/// </summary>
    public class BoardView : IDestroyable
    {
        // Private Types
        private class BoardTileVisual : IDestroyable
        {
			/// <summary>
			/// Every sprite, text and property object hangs under TopEdgeStripe except the two
			/// siblings below, so TopEdgeStripe's width and position stand for the whole tile.
			/// </summary>
			public tk2dSprite TopEdgeStripe;
			public tk2dSprite BottomEdgeStripe;
			public tk2dSlicedSprite Background;
			public tk2dSprite Decal;
			public tk2dSprite ColorStrip;
			public tk2dSprite Glow;

			public List<RALREVANText> TextList = new List<RALREVANText>();

			public List<GameObject> PropertyObjects = new List<GameObject>();

			/// <summary>
			/// Releases every piece of the tile. Decal and ColorStrip may be null when the spec has
			/// no texture for them.
			/// </summary>
			public void Destroy()
			{
				MTLTK2D.SafeDestroy(ref TopEdgeStripe);
				MTLTK2D.SafeDestroy(ref BottomEdgeStripe);
				MTLTK2D.SafeDestroy(ref Background);
				MTLTK2D.SafeDestroy(ref Decal);
				MTLTK2D.SafeDestroy(ref ColorStrip);
				MTLTK2D.SafeDestroy(ref Glow);

				RALREVANEngine.SafeDestroyAndClear(TextList);
				RALREVANEngine.SafeDestroyAndClear(PropertyObjects);
			}
        }

		// Private Variables
		private GameObject m_pParentObject = null;

		/// <summary>
		/// Slot 0 is always the leftmost visible tile. Inserting at the start shifts every relative
		/// index by one, so callers must add to m_iNumBoardTilesToShow after doing so.
		/// </summary>
		private List<BoardTileVisual> m_lst_pBoardTileVisuals = new List<BoardTileVisual>();
		private int m_iStartingBoardTileIndex;
		private int m_iNumBoardTilesToShow;

		
		// Public Functions
		public BoardView(int iFirstBoardTileIndex)
        {
			// Set my starting board index.
			m_iStartingBoardTileIndex = iFirstBoardTileIndex;

			// Create the parent board object.
			m_pParentObject = new GameObject("BoardView");
			// The constructor builds tiles 1 to N-1 first and the player's tile 0 last, inserted
			// at the start. Slot 0 then holds relative index 0 and the tiles run in order from
			// there.
			m_pParentObject.transform.position = JSONData.Get.BoardGame.WorldPositions.BoardView_Pos.V3;

			// Determine how many board tiles to show.
			if (!DebugOptions.Get.ShowAllBoardTiles)
			{
				m_iNumBoardTilesToShow = JSONData.Get.BoardGame.NumVisibleBoardTiles;
			}
			else
			{
				// With the debug switch on, this fixed count is used in place of the configured
				// visible count.
				m_iNumBoardTilesToShow = 41;
			}

			// Add starting tiles.
			for (int i = 1; i < m_iNumBoardTilesToShow; ++i)
			{
				// Every tile has to exist before properties are added, because AddPropertiesToTile
				// indexes the list by relative position.
				AddToBoard(false, i);
			}

			// Add the initial player location tile.
			AddToBoard(true, 0);

			// Add any properties.
			for (int i = 0; i < m_iNumBoardTilesToShow; ++i)
			{
				AddPropertiesToTile(i);
			}

			// Flip the orientation so it is facing the player.
			Quaternion qRot = new Quaternion();
			// Tilts the whole board 90 degrees about X so the laid-out row faces the camera.
			qRot.eulerAngles = new Vector3(90.0f, 0.0f, 0.0f);
			m_pParentObject.transform.rotation = qRot;
        }

		/// <summary>
		/// I have been destroyed.
		/// </summary>
		public void Destroy()
		{
			RALREVANEngine.SafeDestroyAndClear(m_lst_pBoardTileVisuals);
			MTLTK2D.SafeDestroy(ref m_pParentObject);
		}

		/// <summary>
		/// Returns the width of the board piece at the given index, taking into account the adjustment for space.
		/// </summary>
		public float GetAdjustedBoardTileWidth(int iRelativeBoardTileIndex)
		{
			// Uses the top stripe's width plus the configured spacing. For example, a 2.0 wide
			// stripe with a -0.1 adjust gives a step of 1.9.
			tk2dSprite pSprite = m_lst_pBoardTileVisuals[iRelativeBoardTileIndex].TopEdgeStripe;

			return pSprite.GetWidth() + JSONData.Get.BoardGame.ScreenPositions.TileStep_DefaultAdjust.V2.x;
		}

		/// <summary>
		/// Gets the board tile world position.
		/// </summary>
		public Vector3 GetBoardTileWorldPosition(int iRelativeBoardTileIndex)
		{
			// Return the current world position.
			return m_lst_pBoardTileVisuals[iRelativeBoardTileIndex].TopEdgeStripe.transform.position;
		}

		/// <summary>
		/// Create a tile at the end of the list.
		/// </summary>
		public void AddBoardTileToEnd()
		{
			// Add the tile at the end.
			AddToBoard(false, m_iNumBoardTilesToShow);

			// Add any properties for the tile if we are not showing all tiles.
			if (!DebugOptions.Get.ShowAllBoardTiles)
			{
				// With ShowAllBoardTiles on, the constructor has already added properties for
				// these tiles, so adding them again here would duplicate them.
				AddPropertiesToTile(m_iNumBoardTilesToShow);
			}

			// Incremented after AddToBoard, because that call uses the old count as the new tile's
			// relative index.
			m_iNumBoardTilesToShow++;
		}

		public void RemoveBoardTileFromEnd()
		{
			// Destroy the game object and remove it from the data.
			m_iNumBoardTilesToShow--;
			// The count is decremented first so it points at the last slot. Calling this on an
			// empty board throws.
			BoardTileVisual pVisual = m_lst_pBoardTileVisuals[m_iNumBoardTilesToShow];
			m_lst_pBoardTileVisuals.RemoveAt(m_iNumBoardTilesToShow);
			RALREVANEngine.SafeDestroy(ref pVisual);
		}

		/// <summary>
		/// Adds the given number of tiles to the start of the board.
		/// </summary>
		public void AddBoardTilesToStart(int iNumTiles)
		{
			// Add each background followed by its properties, as the new tile is always at the start.
			for (int i = -1; i >= -iNumTiles; --i)
			{
				// Each new tile is inserted at slot 0, so its properties are added with
				// bAddToStart to target slot 0 before the next insert moves it. Indices -1, -2 and
				// so on walk backwards from the start index.
				AddToBoard(true, i);
				AddPropertiesToTile(i, true);
			}

			// Set the number of tiles as the starting list changes.
			m_iNumBoardTilesToShow += iNumTiles;

			// Move the starting index back to the new first tile, wrapping at the start of the data.
			m_iStartingBoardTileIndex -= iNumTiles;
			if (m_iStartingBoardTileIndex < 0)
			{
				m_iStartingBoardTileIndex += JSONData.Get.BoardGame.BoardTiles.Length;
			}
		}
		
		/// <summary>
		/// Shows the board tile glow.  Used to indicate current player location.
		/// </summary>
		public void ShowGlow(int iRelativeBoardTileIndex)
		{
			m_lst_pBoardTileVisuals[iRelativeBoardTileIndex].Glow.Show();
		}

		/// <summary>
		/// Hides the board tile glow.  Used to indicate no current player location.
		/// </summary>
		public void HideGlow(int iRelativeBoardTileIndex)
		{
			m_lst_pBoardTileVisuals[iRelativeBoardTileIndex].Glow.Hide();
		}

		/// <summary>
		/// Raises the board tile glow from off to on.  Used to indicate player location transition.
		/// </summary>
		public IEnumerator TransitionGlowOn(int iRelativeBoardTileIndex, float fTime)
		{
			// The glow is shown before the fade starts, so its first frame may draw at the
			// sprite's current alpha before SetAlpha takes effect.
			m_lst_pBoardTileVisuals[iRelativeBoardTileIndex].Glow.Show();

			Progressor_0to1 pProg = new Progressor_0to1(fTime);
			// The do-while always runs at least one frame, even when fTime is zero.
			do
			{
				pProg.Update(RALREVANEngine.Get.DeltaTime);

				m_lst_pBoardTileVisuals[iRelativeBoardTileIndex].Glow.SetAlpha(Util.Math.GetInterpolatedValue(0.0f, 1.0f, pProg.Progress, true));

				yield return CoroutineCaches.NextFrame;
			}
			while (!pProg.Finished);
		}

		/// <summary>
		/// Lowers the board tile glow from on to off.  Used to indicate player location transition.
		/// </summary>
		public IEnumerator TransitionGlowOff(int iRelativeBoardTileIndex, float fTime)
		{
			Progressor_0to1 pProg = new Progressor_0to1(fTime);
			do
			{
				pProg.Update(RALREVANEngine.Get.DeltaTime);

				m_lst_pBoardTileVisuals[iRelativeBoardTileIndex].Glow.SetAlpha(Util.Math.GetInterpolatedValue(1.0f, 0.0f, pProg.Progress, true));

				yield return CoroutineCaches.NextFrame;
			}
			while (!pProg.Finished);

			// The glow is hidden only after its alpha reaches zero, so the fade stays visible.
			m_lst_pBoardTileVisuals[iRelativeBoardTileIndex].Glow.Hide();
		}

		/// <summary>
		/// Adds the tile property, which may or may not be a hotel based on flag.
		/// </summary>
		public void AddTileProperty(int iAbsoluteBoardTileIndex, bool bIsHotel)
		{
			CreateTilePropertyObject(iAbsoluteBoardTileIndex, bIsHotel);
		}

		/// <summary>
		/// Removes the tile properties as the tile is being transitioned to another owner.
		/// </summary>
		public void RemoveTileProperties(int iAbsoluteBoardTileIndex)
		{
			int iRelativeBoardTileIndex = iAbsoluteBoardTileIndex - m_iStartingBoardTileIndex;

			if (iRelativeBoardTileIndex < 0)
			{
				// A single wrap by the board length makes an absolute index below the start index
				// map back into range.
				iRelativeBoardTileIndex += JSONData.Get.BoardGame.BoardTiles.Length;
			}

			RALREVANEngine.SafeDestroyAndClear(m_lst_pBoardTileVisuals[iRelativeBoardTileIndex].PropertyObjects);
		}

		/// <summary>
		/// Sets the board object position and scale in the in game world.
		/// </summary>
		public void SetViewPosition(Vector3 vPosition) { m_pParentObject.transform.position = vPosition; }

		public void SetViewScale(Vector3 vScale) { m_pParentObject.transform.localScale = vScale; }

		/// <summary>
		/// Returns the parent board object position and scale in the in game world.
		/// </summary>
		public Vector3 GetViewPosition() { return m_pParentObject.transform.position; }

		public Vector3 GetViewScale() { return m_pParentObject.transform.localScale; }

		// Private Functions
		private int GetAbsoluteTileIndexFromRelativeIndex(int iRelativeTileIndex)
		{
			int iAbsoluteTileIndex = iRelativeTileIndex + m_iStartingBoardTileIndex;

			// If we end up past the beginning of the data then we need to wrap at the end of the data.
			if (iAbsoluteTileIndex < 0)
			{
				// Adding the board length once handles a wrap of at most one full lap backwards.
				// For example, with 40 tiles, -3 becomes 37.
				iAbsoluteTileIndex = JSONData.Get.BoardGame.BoardTiles.Length + iAbsoluteTileIndex;
			}

			// We need to mod the index to ensure it fits in the data.
			iAbsoluteTileIndex %= JSONData.Get.BoardGame.BoardTiles.Length;

			return iAbsoluteTileIndex;
		}

		private BoardTileSpec GetBoardTileSpecForAbsoluteBoardTileIndex(int iAbsoluteBoardTileIndex)
		{
			// First adjust for looping.
			iAbsoluteBoardTileIndex %= JSONData.Get.BoardGame.BoardTiles.Length;

			// Then determine what we need.
			string sUniqueTileID = JSONData.Get.BoardGame.BoardTiles[iAbsoluteBoardTileIndex];

			// Return the associated Board Tile spec.
			return BoardTileSpecManager.Get.GetBoardTileSpec(sUniqueTileID); 
		}
		
		/// <summary>
		/// Add the tile at the start or end of the board and updates positioning of tiles.
		/// </summary>
		private void AddToBoard(bool bAtStart, int iRelativeBoardTileIndex)
		{
			// Create the new entry.
			BoardTileVisual pVisual = new BoardTileVisual();

			// Determine the absolute tile index to use.
			int iAbsoluteTileIndex = iRelativeBoardTileIndex + m_iStartingBoardTileIndex;

			// If we end up past the beginning of the data then we need to wrap at the end of the data.
			if (iAbsoluteTileIndex < 0)
			{
				// This wraps negatives only. Indices past the end are wrapped by the modulo inside
				// GetBoardTileSpecForAbsoluteBoardTileIndex.
				iAbsoluteTileIndex = JSONData.Get.BoardGame.BoardTiles.Length + iAbsoluteTileIndex;
			}

			// Get the associated Board Tile spec.
			BoardTileSpec pSpec = GetBoardTileSpecForAbsoluteBoardTileIndex(iAbsoluteTileIndex);

			// Set render layer.
			MTLTK2D.Get.PushRenderLayer(LayerMask.NameToLayer("Board"));

			// Create all the objects.  They will all be at relative 0,0,0 for now.
			// Edge Stripes.
			pVisual.TopEdgeStripe = TK2DFactory.Get.CreateSprite(null, pSpec.TopEdgeStripeTexture, 0.0f, m_pParentObject.transform);
			// The bottom stripe reuses the top stripe's texture and is flipped vertically to
			// mirror it.
			pVisual.BottomEdgeStripe = TK2DFactory.Get.CreateSprite(null, pSpec.TopEdgeStripeTexture, 0.0f, m_pParentObject.transform);
			pVisual.BottomEdgeStripe.FlipY = true;

			// Background.
			pVisual.Background = TK2DFactory.Get.CreateSlicedSprite(null, pSpec.BackgroundTexture, JSONData.Get.BoardGame.Borders_BoardTileBackground, 0.0f, m_pParentObject.transform);
			pVisual.Background.anchor = tk2dBaseSprite.Anchor.MiddleCenter;
			// The background is sized from the top stripe's width, so every layer of a tile shares
			// one width.
			pVisual.Background.SetDimensions(pVisual.TopEdgeStripe.GetWidth(), JSONData.Get.BoardGame.Height_BoardTileBackground.Float);

			// Decal.
			if (!string.IsNullOrEmpty(pSpec.DecalTexture))
			{
				pVisual.Decal = TK2DFactory.Get.CreateSprite(null, pSpec.DecalTexture, 0.0f, pVisual.TopEdgeStripe.transform);
			}

			// Color Strip.
			if (!string.IsNullOrEmpty(pSpec.ColorStripTexture))
			{
				pVisual.ColorStrip = TK2DFactory.Get.CreateSprite(null, pSpec.ColorStripTexture, 0.0f, pVisual.TopEdgeStripe.transform);
				pVisual.ColorStrip.SetColor(GetBoardTileSpecForAbsoluteBoardTileIndex(iAbsoluteTileIndex).ColorStripColor);
			}

			MTLTK2D.Get.PopRenderLayer();

			// Glow.
			MTLTK2D.Get.PushRenderLayer(LayerMask.NameToLayer("BoardGlow"));
			// The glow gets its own render layer so it can be drawn separately from the base tile
			// layers.
			pVisual.Glow = TK2DFactory.Get.CreateSprite(null, pSpec.GlowTexture, 0.0f, pVisual.TopEdgeStripe.transform);
			pVisual.Glow.Hide();
			MTLTK2D.Get.PopRenderLayer();

			// Text.
			MTLTK2D.Get.PushRenderLayer(LayerMask.NameToLayer("BoardText"));
			JSON_BoardGame.JSON_BoardTileText[] lst_pTextInfo;
			// A missing entry gives null, which means the tile has no text.
			lst_pTextInfo = JSONData.Get.BoardGame.BoardTileText.TryGetValueOrReturnDefault(pSpec.UniqueTileID);

			// Create any corresponding text.
			if (lst_pTextInfo != null)
			{
				// Loop over them.
				foreach (JSON_BoardGame.JSON_BoardTileText pTextInfo in lst_pTextInfo)
				{
					// Create the text.
					RALREVANText pText = new RALREVANText(JSONData.Get.BoardGame.BoardTileTextConfigs[pTextInfo.FontSize], 0.0f, pVisual.TopEdgeStripe.transform, MTLTK2D.Get.CurrentRenderLayer, pTextInfo.TextKey.LocalizeKey(), false, null);

					// Set alignment and rotation.
					pText.SetAlignment(pTextInfo.Alignment);
					pText.SetRotation_Degrees(pTextInfo.Rotation);
					pText.SetColor(JSONData.Get.BoardGame.BoardTileTextColor.ToColor());

					// Lastly set the position offset.
					pText.SetPositionXY(JSONData.Get.BoardGame.BoardTileTextLocations[pTextInfo.TextLocation].V2);

					// Add it.
					pVisual.TextList.Add(pText);
				}
			}

			MTLTK2D.Get.PopRenderLayer();

			// Position everything.
			Vector3 vFinalPosition;
			if (bAtStart)
			{
				// Position relative to the first tile.
				Vector3 vCurrentPosition = m_lst_pBoardTileVisuals[0].TopEdgeStripe.transform.localPosition;

				// The final width will be the same as the first piece, so we move everything by half that width.
				float fStartY = vCurrentPosition.y - GetAdjustedBoardTileWidth(0) / 2.0f;

				// Add the visual.
				m_lst_pBoardTileVisuals.Insert(0, pVisual);

				// Then offset by the width of the first index actually, as we have added it.
				float fWidth = GetAdjustedBoardTileWidth(0);
				// The left edge of the old first tile, minus half the new tile's width, gives the
				// new tile's center.
				vFinalPosition = new Vector3(0.0f, fStartY - fWidth / 2.0f, 0.0f);
			}
			else
			{
				// Position relative to the last tile.
				int iStart = 0;
				float fStartY = 0.0f;
				float fWidth = 0.0f;
				if (m_lst_pBoardTileVisuals.Count > 0)
				{
					iStart = m_lst_pBoardTileVisuals.Count - 1;
					// The right edge of the current last tile is its center plus half its step.
					fStartY = m_lst_pBoardTileVisuals[iStart].TopEdgeStripe.transform.localPosition.y + GetAdjustedBoardTileWidth(iStart) / 2.0f;
				}

				// Add the visual.
				m_lst_pBoardTileVisuals.Add(pVisual);
				if (m_lst_pBoardTileVisuals.Count > 1)
				{
					iStart = m_lst_pBoardTileVisuals.Count - 1;
					// The very first tile has fWidth 0, so it sits at local y = 0.
					fWidth = GetAdjustedBoardTileWidth(iStart);
				}

				vFinalPosition = new Vector3(0.0f, fStartY + fWidth / 2.0f, 0.0f);
			}

			// Set the relative positions for all objects.
			pVisual.TopEdgeStripe.transform.localPosition = vFinalPosition;
			pVisual.BottomEdgeStripe.transform.localPosition = vFinalPosition;
			// Layers are separated on local Z: background +0.01, color strip -0.01, decal -0.02
			// and glow -0.03. This keeps a fixed draw order.
			pVisual.Background.transform.localPosition = vFinalPosition + new Vector3(0.0f, 0.0f, 0.01f);

			if (pVisual.ColorStrip != null)
			{
				pVisual.ColorStrip.transform.localPosition = new Vector3(0.0f, 0.0f, -0.01f);
			}

			if (pVisual.Decal != null)
			{
				pVisual.Decal.transform.localPosition = new Vector3(0.0f, 0.0f, -0.02f);
			}

			// Glow.
			pVisual.Glow.transform.localPosition = new Vector3(0.0f, 0.0f, -0.03f);

			// Set the relative rotation.
			Quaternion qRot = new Quaternion();
			// Tiles are rotated -90 degrees about Z so their width runs along local Y, the axis
			// they are laid out on.
			qRot.eulerAngles = new Vector3(0.0f, 0.0f, -90.0f);

			pVisual.TopEdgeStripe.transform.localRotation = qRot;
			pVisual.BottomEdgeStripe.transform.localRotation = qRot;
			pVisual.Background.transform.localRotation = qRot;
		}

		/// <summary>
		/// Adds any initial properties to the given tile.
		/// </summary>
		private void AddPropertiesToTile(int iRelativeTileIndex, bool bAddToStart = false)
		{
			// Get the absolute index.
			int iAbsoluteTileIndex = GetAbsoluteTileIndexFromRelativeIndex(iRelativeTileIndex);

			// Determine if this tile has properties on it.
			BoardManager.PropertyTileInfo pProperty = BoardManager.Get.GetPropertyTileInfo(iAbsoluteTileIndex);
			if (pProperty != null)
			{
				// Add any houses.
				for (int i = 0; i < pProperty.NumHouses; ++i)
				{
					CreateTilePropertyObject(iAbsoluteTileIndex, false, bAddToStart);
				}

				for (int i = 0; i < pProperty.NumHotels; ++i)
				{
					CreateTilePropertyObject(iAbsoluteTileIndex, true, bAddToStart);
				}
			}
		}

		/// <summary>
		/// Creates the tile property, which may or may not be a hotel based on flag.
		/// </summary>
		private void CreateTilePropertyObject(int iAbsoluteBoardTileIndex, bool bIsHotel, bool bAddToStart = false)
		{
			int iRelativeBoardTileIndex;
			
			// Determine which relative index to use.
			if (bAddToStart)
			{
				// During AddBoardTilesToStart the tile was just inserted at slot 0, and the start
				// index no longer matches the relative offset.
				iRelativeBoardTileIndex = 0;
			}
			else
			{
				iRelativeBoardTileIndex = iAbsoluteBoardTileIndex - m_iStartingBoardTileIndex;

				if (iRelativeBoardTileIndex < 0)
				{
					iRelativeBoardTileIndex += JSONData.Get.BoardGame.BoardTiles.Length;
				}
			}

			BoardTileVisual pVisual = m_lst_pBoardTileVisuals[iRelativeBoardTileIndex];

			// Determine what object to create and where it lives.
			GameObject pNewPropertyObject;
			Vector3 vPosition;
			if (bIsHotel)
			{
				pNewPropertyObject = Prefabs.Get.Hotel.InstantiateFromPrefab();
				vPosition = JSONData.Get.BoardGame.WorldPositions.Hotel_CenterPos.V3;
			}
			else
			{
				pNewPropertyObject = Prefabs.Get.House.InstantiateFromPrefab();
				vPosition = JSONData.Get.BoardGame.WorldPositions.House_CenterPos.V3;
			}

			// Parent it to the tile.
			pNewPropertyObject.transform.SetParent(pVisual.TopEdgeStripe.transform);

			// Scale it.
			pNewPropertyObject.transform.localScale = JSONData.Get.BoardGame.WorldPositions.Property_Scale.V3;

			// Flip the rotation as it is below.
			pNewPropertyObject.transform.localEulerAngles = new Vector3(90.0f, 180.0f, 0.0f);

			// Now we need to center the property for the given count, as everything is calculated on adding them all.
			pVisual.PropertyObjects.Add(pNewPropertyObject);
			Vector3 vSeparation = JSONData.Get.BoardGame.WorldPositions.Property_Separation.V3;

			// Calculate from the center.
			Vector3 vStartPos = vPosition - vSeparation * (pVisual.PropertyObjects.Count - 1) / 2.0f;
			for (int i = 0; i < pVisual.PropertyObjects.Count; ++i)
			{
				// Calculate the position of this object.
				Vector3 vPropertyPosition = vStartPos + vSeparation * i;
				pVisual.PropertyObjects[i].transform.localPosition = vPropertyPosition;
			}
		}
    }
}
