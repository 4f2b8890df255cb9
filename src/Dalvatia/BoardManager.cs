/*
 * Tracks the player's position on a looping board of tile IDs from JSONData, saves it through a
 * protobuf restore code, and drives the 3D board view. Show builds the view, three cameras, avatar
 * and light. Hide destroys them and undoes any blur pushes made by TransitionView. Move is a
 * coroutine that takes its timing from the BoardMovement tuning table and runs an avatar hop
 * routine and a camera routine, in an order set by direction. It then commits the new tile index,
 * bumps the move count and asks for a save. Subclasses supply property info, landing rules, save
 * requests and where the restore bytes are stored.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Google.Protobuf;
using RALREVAN;
using RALREVAN.Util;
using Math = RALREVAN.Util.Math;
namespace Dalvatia
{
	public abstract class BoardManager : RALREVAN.GameComponent
	{
		/// <summary>
		/// Counts of houses and hotels on one property tile, as returned by
		/// GatherHouseAndHotelPropertyInfo and looked up by GetPropertyTileInfo.
		/// </summary>
		public class PropertyTileInfo
		{
			public int NumHouses;
			public int NumHotels;
		}

		//////////////////////////////////////////
		// Singleton
		private static BoardManager s_instance;
		/// <summary>
		/// The most recently constructed instance becomes the singleton; the finalizer clears it
		/// only if no newer instance has replaced it.
		/// </summary>
		public BoardManager() { s_instance = this; }
		~BoardManager() { System.Threading.Interlocked.CompareExchange(ref s_instance, null, this);  }
		public static BoardManager Get					{ get { return s_instance; } }
		/// <summary>
		/// Has no setter, so only Move (one increment per completed move) and ReadFromRestoreCode
		/// change the backing field.
		/// </summary>
		public int TotalMovesEver
		{
			get { return m_iTotalMovesEver; }
		}
		/// <summary>
		/// Setting the flag persists it at once through RequestSave, and it travels in the restore
		/// code with the tile index and move total.
		/// </summary>
		public bool				UsedDebugRoll			{ get { return m_bUsedDebugRoll; } set { m_bUsedDebugRoll = value; RequestSave(); } }
		//////////////////////////////////////////
		// Game Save/Load
		protected abstract Dictionary<string, PropertyTileInfo> GatherHouseAndHotelPropertyInfo();
		/// <summary>
		/// Consulted by GetReachableTiles, where a tile failing this test can still pass through
		/// the third-roll special case.
		/// </summary>
		protected abstract bool IsUserAllowedToLandOnTile(string strTile);
		protected abstract void RequestSave();
		/// <summary>
		/// These two decide where in the message the serialized BoardManager_MonopolyData bytes
		/// live; WriteToRestoreCode and ReadFromRestoreCode depend on them agreeing.
		/// </summary>
		protected abstract ByteString ReadDataFromContext(IMessage pMessage);
		protected abstract void WriteDataToContext(IMessage pMessage, ByteString pBytes);

		/// <summary>
		/// Tile ID to house/hotel counts, replaced wholesale each time Show runs and empty before
		/// the first Show.
		/// </summary>
		Dictionary<string, PropertyTileInfo> m_dct_strTileID_to_PropertyInfo = new Dictionary<string, PropertyTileInfo>();

		/// <summary>
		/// Serializes tile index, move total and debug-roll flag into one BoardManager_MonopolyData
		/// and hands its bytes to the subclass.
		/// </summary>
		public void								WriteToRestoreCode(IMessage pMessage, int iMode)
		{
			if (iMode == (int)RestoreCodeMode.Lean)	// we dont want to write these things to the match data
				return;

			var proto = new BoardManager_MonopolyData();
			proto.CurrentBoardTileIndex	= m_iCurrentBoardTileIndex;
			proto.TotalMoves			= m_iTotalMovesEver;
			proto.UsedDebugRoll			= m_bUsedDebugRoll;
			WriteDataToContext(pMessage, proto.ToByteString());
		}

		/// <summary>
		/// Restores the same three fields WriteToRestoreCode saves; it does not rebuild the board
		/// view, so a board already shown keeps its layout until Show or ResetBoard runs.
		/// </summary>
		public void								ReadFromRestoreCode(IMessage pMessage, int iMode)
		{
			if (iMode == (int)RestoreCodeMode.Lean)	// these things are not part of the match data
				return;

			var protoBytes = ReadDataFromContext(pMessage);
			var proto = new BoardManager_MonopolyData();
			// Merging into a fresh message means any field absent from the bytes reads as its
			// protobuf default, for example tile index 0.
			proto.MergeFrom(protoBytes);
			m_iCurrentBoardTileIndex	= proto.CurrentBoardTileIndex;
			m_iTotalMovesEver			= proto.TotalMoves;
			m_bUsedDebugRoll			= proto.UsedDebugRoll;
		}

		//////////////////////////////////////////
		// Game Lifecycle
		public void								Shutdown()
		{

		}


		//////////////////////////////////////////
		// View
		public void								Show()
		{
			// Hide first destroys objects from any earlier Show and pops its blur pushes, so
			// repeated Show calls do not pile up cameras or avatars.
			Hide();

			// Grab the PropertyInfo
			m_dct_strTileID_to_PropertyInfo	= GatherHouseAndHotelPropertyInfo();

			// Initialize the View at the last position we played on, so we can see our last move
			int iStartingBoardPosition			= m_iCurrentBoardTileIndex - 1;
			// Wraps backward: with a 40-entry BoardTiles array and the player on tile 0, the view
			// starts at tile 39.
			if (iStartingBoardPosition < 0)
				iStartingBoardPosition			= JSONData.Get.BoardGame.BoardTiles.Length - 1;

			m_iAvatarStartIndex					= 1;	// base case we just want to see a portion of the board before we land on the first tile
			m_pBoardView						= new BoardView(iStartingBoardPosition);
			// All three cameras start at the same configured position, and MoveCamera later moves
			// them in lockstep.
			m_pBoardCamera						= Prefabs.Get.BoardCamera.InstantiateFromPrefab(JSONData.Get.BoardGame.WorldPositions.BoardCamera.V3);
			m_pBoardGlowCamera					= Prefabs.Get.BoardGlowCamera.InstantiateFromPrefab(JSONData.Get.BoardGame.WorldPositions.BoardCamera.V3);
			m_pBoardTextCamera					= Prefabs.Get.BoardTextCamera.InstantiateFromPrefab(JSONData.Get.BoardGame.WorldPositions.BoardCamera.V3);
			var vAvatarPosition					= JSONData.Get.BoardGame.WorldPositions.BoardAvatar_Start.V3;
			// Only z comes from the start tile, placing the avatar along the board's travel axis;
			// x and y stay as configured.
			vAvatarPosition.z					= m_pBoardView.GetBoardTileWorldPosition(m_iAvatarStartIndex).z;
			m_pBoardAvatar						= Prefabs.Get.BoardAvatar.InstantiateFromPrefab(vAvatarPosition);
			m_pBoardAvatar.transform.localScale	= JSONData.Get.BoardGame.WorldPositions.BoardAvatar_Scale.V3;

			m_pBoardLight						= Prefabs.Get.BoardLight.InstantiateFromPrefab();

			m_pBoardView.ShowGlow(m_iAvatarStartIndex);

			m_pBoardAvatar.Hide();
		}

		public void								Hide()
		{
			// Stopping tracked coroutines first keeps tracked hop, camera and glow routines from
			// touching the objects destroyed below.
			StopAllTrackedCoroutines();
			RALREVANEngine.SafeDestroy(ref m_pBoardView);
			RALREVANEngine.SafeDestroy(ref m_pBoardCamera);
			RALREVANEngine.SafeDestroy(ref m_pBoardGlowCamera);
			RALREVANEngine.SafeDestroy(ref m_pBoardTextCamera);
			RALREVANEngine.SafeDestroy(ref m_pBoardAvatar);
			RALREVANEngine.SafeDestroy(ref m_pBoardLight);

			// Each TransitionView(true) added one push and each TransitionView(false) removed one,
			// so popping the remaining count returns the blur stack to its earlier depth.
			for (int i = 0; i < m_iBlurPushes; ++i)
			{
				BlurManager.Get.PopEnableBlur();
			}
			m_iBlurPushes = 0;
		}

		/// <summary>
		/// Rebuilds only the BoardView and repositions the existing avatar and cameras, so Show
		/// must have run first to create them.
		/// </summary>
		public void								ResetBoard()
		{
			RALREVANEngine.SafeDestroy(ref m_pBoardView);
			// Initialize the View at the last position we played on, so we can see our last move
			int iStartingBoardPosition			= m_iCurrentBoardTileIndex - 1;
			if (iStartingBoardPosition < 0)
				iStartingBoardPosition			= JSONData.Get.BoardGame.BoardTiles.Length - 1;

			m_iAvatarStartIndex					= 1;	// base case we just want to see a portion of the board before we land on the first tile
			m_pBoardView						= new BoardView(iStartingBoardPosition);
			var vAvatarPosition					= JSONData.Get.BoardGame.WorldPositions.BoardAvatar_Start.V3;
			vAvatarPosition.z					= m_pBoardView.GetBoardTileWorldPosition(m_iAvatarStartIndex).z;
			m_pBoardAvatar.transform.position	= vAvatarPosition;

			m_pBoardCamera.transform.position		= JSONData.Get.BoardGame.WorldPositions.BoardCamera.V3;
			m_pBoardGlowCamera.transform.position	= JSONData.Get.BoardGame.WorldPositions.BoardCamera.V3;
			m_pBoardTextCamera.transform.position	= JSONData.Get.BoardGame.WorldPositions.BoardCamera.V3;

			m_pBoardView.ShowGlow(m_iAvatarStartIndex);
		}
		/// <summary>
		/// Final tile is (current + n) mod tile count, so with 40 tiles, 38 + 5 gives 3. A negative
		/// n can make C#'s % negative, which the backward branch wraps.
		/// </summary>
		public IEnumerator						Move(int iNumTilesToMove)
		{
			int iFinalTile									= m_iCurrentBoardTileIndex + iNumTilesToMove;
			iFinalTile										%= JSONData.Get.BoardGame.BoardTiles.Length;
			JSON_BoardGame.Tuning_BoardMove pMaxMoveData	= null;
			JSON_BoardGame.Tuning_BoardMove pMinMoveData	= null;
			int iMaxTileMove								= 0;
			int iMinTileMove								= 0;
			// Entries are visited in enumeration order, and the loop stops at the first key >= n,
			// keeping the entry before it as the lower bound. With keys 2, 6, 12 and n = 8, the
			// bounds are 6 and 12.
			foreach (var kvpCurMove in JSONData.Get.BoardGame.BoardMovement)
			{
				pMaxMoveData					= kvpCurMove.Value;
				iMaxTileMove					= Math.ConvertToInt(kvpCurMove.Key);
				if (iMaxTileMove >= iNumTilesToMove)
					break;
				pMinMoveData					= pMaxMoveData;
				iMinTileMove					= iMaxTileMove;
			}
			// Places n between the two bounding keys: with 6 and 12 and n = 8 the ratio is about
			// 0.33, and every timing below is blended by it.
			float fMoveRatio						= Math.GetInterpolatedValue(0, 1, iMinTileMove, iMaxTileMove, iNumTilesToMove, true);
			// Dividing by the speed multiplier turns it into a time scale, so a multiplier of 2
			// halves every duration.
			float fTimeMult							= 1 / JSONData.Get.BoardGame.BoardMovementSpeedMultiplier;
			float fMinAvatarHopTime					= fTimeMult * pMinMoveData.TotalAvatarHopTime;
			float fMaxAvatarHopTime					= fTimeMult * pMaxMoveData.TotalAvatarHopTime;
			float fAvatarHopTime					= Math.GetInterpolatedValue(fMinAvatarHopTime, fMaxAvatarHopTime, fMoveRatio);
			float fAvatarHopWaitTime				= Math.GetInterpolatedValue(pMinMoveData.TotalAvatarHopWaitTime * fTimeMult, pMaxMoveData.TotalAvatarHopWaitTime * fTimeMult, fMoveRatio);
			float fAvatarMoveExponent				= Math.GetInterpolatedValue(pMinMoveData.AvatarMovementExponent, pMaxMoveData.AvatarMovementExponent, fMoveRatio);
			float fCameraMoveTime					= Math.GetInterpolatedValue(pMinMoveData.CameraMovementTime * fTimeMult, pMaxMoveData.CameraMovementTime * fTimeMult, fMoveRatio);
			float fCameraMoveExponent				= Math.GetInterpolatedValue(pMinMoveData.CameraMovementExponent, pMaxMoveData.CameraMovementExponent, fMoveRatio);
			// Hop speed is tiles per second at each bound, blended by the same ratio.
			float fAvatarHopSpeed					= Math.GetInterpolatedValue(Mathf.Abs(iMinTileMove) / fMinAvatarHopTime, Mathf.Abs(iMaxTileMove) / fMaxAvatarHopTime, fMoveRatio);

			float fDistanceToMove;
			IEnumerator pFirstMoveRoutine, pSecondMoveRoutine;
			// Backward moves prepend |n| tiles to the view and shift the avatar's local start
			// index by the same amount, so it still names the same tile; here the camera leads and
			// the avatar follows.
			if (iNumTilesToMove < 0)
			{
				if (iFinalTile < 0)
					iFinalTile						= JSONData.Get.BoardGame.BoardTiles.Length + iFinalTile;

				m_pBoardView.AddBoardTilesToStart(-iNumTilesToMove);
				m_iAvatarStartIndex					-= iNumTilesToMove;
				var vNextPos						= m_pBoardView.GetBoardTileWorldPosition(iNumTilesToMove + m_iAvatarStartIndex);
				fDistanceToMove						= vNextPos.z - m_pBoardView.GetBoardTileWorldPosition(m_iAvatarStartIndex).z;
				pFirstMoveRoutine					= MoveCamera(fDistanceToMove, fCameraMoveTime, fCameraMoveExponent);
				pSecondMoveRoutine					= MoveAvatarByTiles(iNumTilesToMove, fAvatarHopTime, fAvatarHopSpeed, fAvatarHopWaitTime, fAvatarMoveExponent, -1);
			}
			else
			{
				// Forward moves let the avatar hop first, with the camera following after the
				// delay.
				var vNextPos						= m_pBoardView.GetBoardTileWorldPosition(iNumTilesToMove + m_iAvatarStartIndex);
				fDistanceToMove						= vNextPos.z - m_pBoardView.GetBoardTileWorldPosition(m_iAvatarStartIndex).z;
				pFirstMoveRoutine					= MoveAvatarByTiles(iNumTilesToMove, fAvatarHopTime, fAvatarHopSpeed, fAvatarHopWaitTime, fAvatarMoveExponent, 1);
				pSecondMoveRoutine					= MoveCamera(fDistanceToMove, fCameraMoveTime, fCameraMoveExponent);
			}

			// The second routine starts after the blended MoveDelayTime, so the two overlap; both
			// are awaited before any state changes.
			Coroutine pFirstMoveRunningRoutine = RALREVANEngine.Get.StartCoroutine(TrackCoroutine(pFirstMoveRoutine));
			yield return new WaitForSeconds(Math.GetInterpolatedValue(pMinMoveData.MoveDelayTime * fTimeMult, pMaxMoveData.MoveDelayTime * fTimeMult, fMoveRatio));
			Coroutine pSecondMoveRunningRoutine = RALREVANEngine.Get.StartCoroutine(TrackCoroutine(pSecondMoveRoutine));

			yield return pFirstMoveRunningRoutine;
			yield return pSecondMoveRunningRoutine;
			if (JSONData.Get.BoardGame.Time_PostMove_Delay > 0)
				yield return new WaitForSeconds(JSONData.Get.BoardGame.Time_PostMove_Delay);

			// The tile index, move count and save request are committed only after both routines
			// and the post-move delay have finished.
			m_iCurrentBoardTileIndex							= iFinalTile;
			m_iTotalMovesEver++;
			RequestSave();
		}

		public int								GetCurrentBoardTileIndex()
		{ return m_iCurrentBoardTileIndex; }
		/// <summary>
		/// Compares IDs, so any board entry with the same ID string matches.
		/// </summary>
		public bool								IsOnBoardTile(string strTileID)
		{
			return GetBoardTileID(GetCurrentBoardTileIndex()) == strTileID;
		}

		//////////////////////////////////////////
		// Movement Helpers
		public string							GetBoardTileID(int iTileIndex)
		{
			// Indexes BoardTiles directly with no range check; callers pass 0..Length-1.
			return JSONData.Get.BoardGame.BoardTiles[iTileIndex];
		}
		/// <summary>
		/// Returns the signed distance from the current tile to the tile with this name: forward
		/// (positive) by default, backward (negative) when bBehind is set. With 40 tiles, current
		/// 35 and target 5, forward gives 40-35+5 = 10 and behind gives 5-35 = -30. The first
		/// matching entry decides, and the result is 0 if no entry matches or if that entry is the
		/// current tile.
		/// </summary>
		public int								GetNumTilesToBoardTile(string strTileName, bool bBehind = false)
		{
			bool bFoundBoardTile			= false;
			for (int iBoardTileTest = 0; iBoardTileTest < JSONData.Get.BoardGame.BoardTiles.Length; ++iBoardTileTest)
			{
				string strBoardTileName		= JSONData.Get.BoardGame.BoardTiles[iBoardTileTest];
				int iBoardTileIndex			= iBoardTileTest;
				if (strBoardTileName == strTileName)
				{
					bFoundBoardTile			= true;
					if (iBoardTileIndex == m_iCurrentBoardTileIndex)
						break;
					if (iBoardTileIndex < m_iCurrentBoardTileIndex)
					{ // Target Tile is behind the current tile
						if (bBehind)
							return iBoardTileIndex - m_iCurrentBoardTileIndex;
						return JSONData.Get.BoardGame.BoardTiles.Length - m_iCurrentBoardTileIndex + iBoardTileIndex;
					}
					// else the Target Tile is in front of the current tile
					if (!bBehind)
						return iBoardTileIndex - m_iCurrentBoardTileIndex;
					return iBoardTileIndex - m_iCurrentBoardTileIndex - JSONData.Get.BoardGame.BoardTiles.Length;
				}
			}
			// didnt find a match
			return 0;
		}
		/// <summary>
		/// Keeps candidates whose forward distance lies in [min, max]. A tile passes if the
		/// subclass allows landing, or if this session's roll count is exactly 3 and the distance
		/// is 2 or 12, since &amp;&amp; binds tighter than ||. FreeParking also needs a positive
		/// cumulative amount.
		/// </summary>
		public List<string>								GetReachableTiles(string[] strTilesToCheck, int iMinMoveAmount, int iMaxMoveAmount)
		{
			List<string> lst_strTilesReachable		= new List<string>();
			foreach (var strTileName in strTilesToCheck)
			{
				int iNumTilesAway					= GetNumTilesToBoardTile(strTileName);
				if (iNumTilesAway >= iMinMoveAmount && iNumTilesAway <= iMaxMoveAmount)
				{ // This tile is in range
					if (IsUserAllowedToLandOnTile(strTileName) || DiceRollManager.Get.GetNumRollsThisSession() == 3 && (iNumTilesAway == 2 || iNumTilesAway == 12))
					{
						if (strTileName != "FreeParking" || CumulativeFreeParkingManager.Get.GetCumulativeAmount().GetResourceCountOfOnlyResource() > 0)
							lst_strTilesReachable.Add(strTileName);
					}
				}
			}
			return lst_strTilesReachable;
		}

		/// <summary>
		/// iPropertyIndex is a board index, turned into a tile ID before the lookup in the map Show
		/// filled.
		/// </summary>
		public PropertyTileInfo					GetPropertyTileInfo(int iPropertyIndex)
		{
			string strTileID						= GetBoardTileID(iPropertyIndex);
			return m_dct_strTileID_to_PropertyInfo.TryGetValueOrReturnDefault(strTileID);
		}
		/// <summary>
		/// These category checks read Category straight from the spec, so the current tile ID must
		/// exist in BoardTileSpecManager.
		/// </summary>
		public bool								IsOnChanceTile()
		{
			string strTileID						= GetBoardTileID(GetCurrentBoardTileIndex());
			return BoardTileSpecManager.Get.GetBoardTileSpec(strTileID).Category == "Chance";
		}
		public bool								IsOnCommunityChestTile()
		{
			string strTileID						= GetBoardTileID(GetCurrentBoardTileIndex());
			return BoardTileSpecManager.Get.GetBoardTileSpec(strTileID).Category == "CommunityChest";
		}
		public bool								IsOnRailroadTile()
		{
			string strTileID						= GetBoardTileID(GetCurrentBoardTileIndex());
			return BoardTileSpecManager.Get.GetBoardTileSpec(strTileID).Category == "Railroad";
		}
		public bool								IsOnPropertyTile()
		{
			string strTileID						= GetBoardTileID(GetCurrentBoardTileIndex());
			return BoardTileSpecManager.Get.GetBoardTileSpec(strTileID).Category == "Property";
		}
		/// <summary>
		/// This check and the ones after it compare the raw tile ID rather than the spec's
		/// category.
		/// </summary>
		public bool								IsOnElectricCompany()
		{
			string strTileID						= GetBoardTileID(GetCurrentBoardTileIndex());
			return strTileID == "Electric";
		}
		public bool								IsOnWaterWorks()
		{
			string strTileID						= GetBoardTileID(GetCurrentBoardTileIndex());
			return strTileID == "Water";
		}
		public bool								IsOnFreeParking()
		{
			string strTileID						= GetBoardTileID(GetCurrentBoardTileIndex());
			return strTileID == "FreeParking";
		}
		public bool								IsOnLuxuryTax()
		{
			string strTileID						= GetBoardTileID(GetCurrentBoardTileIndex());
			return strTileID == "LuxuryTax";
		}
		public bool								IsOnIncomeTax()
		{
			string strTileID						= GetBoardTileID(GetCurrentBoardTileIndex());
			return strTileID == "IncomeTax";
		}
		public bool								IsOnJustVisiting()
		{
			string strTileID						= GetBoardTileID(GetCurrentBoardTileIndex());
			return strTileID == "JustVisiting";
		}
		public bool								IsOnGo()
		{
			string strTileID						= GetBoardTileID(GetCurrentBoardTileIndex());
			return strTileID == "Go";
		}

		/// <summary>
		/// Animates the view between its resting pose and an offset, shrunk pose over
		/// Time_BoardView_Transition. Showing pushes one blur and hiding pops one, with
		/// m_iBlurPushes tracking the balance that Hide unwinds.
		/// </summary>
		public IEnumerator						TransitionView(bool bShow)
		{ // Zoom up when showing, zoom back when hiding
			Vector3 vEndPosition;
			Vector3 vStartPosition;
			Vector3 vStartScale;
			Vector3 vEndScale;
			if (bShow)
			{
				vEndPosition	= m_pBoardView.GetViewPosition();
				vStartPosition	= vEndPosition + JSONData.Get.BoardGame.WorldPositions.BoardView_TransitionOffset.V3;
				vStartScale		= JSONData.Get.BoardGame.WorldPositions.BoardView_MinScale.V3;
				vEndScale		= m_pBoardView.GetViewScale();
			}
			else
			{
				vStartPosition	= m_pBoardView.GetViewPosition();
				vEndPosition	= vStartPosition + JSONData.Get.BoardGame.WorldPositions.BoardView_TransitionOffset.V3;
				vEndScale		= JSONData.Get.BoardGame.WorldPositions.BoardView_MinScale.V3;
				vStartScale		= m_pBoardView.GetViewScale();
			}
			if (bShow)
			{
				++m_iBlurPushes;
				BlurManager.Get.PushEnableBlur(JSONData.Get.BoardGame.Time_BoardView_Transition);
			}
			else
			{
				--m_iBlurPushes;
				BlurManager.Get.PopEnableBlur();
			}

			Progressor_0to1 pProg	= new Progressor_0to1(JSONData.Get.BoardGame.Time_BoardView_Transition);
			// The do-while applies at least one progress update and pose before Finished is
			// checked.
			do
			{
				pProg.Update(RALREVANEngine.Get.DeltaTime);
				Vector3 vPosition	= RALREVAN.Util.Math.GetInterpolatedVectorPosition(vStartPosition, vEndPosition, pProg.Progress);
				Vector3 vScale		= RALREVAN.Util.Math.GetInterpolatedVectorPosition(vStartScale, vEndScale, pProg.Progress);

				m_pBoardView.SetViewPosition(vPosition);
				m_pBoardView.SetViewScale(vScale);
				yield return CoroutineCaches.NextFrame;
			} while (!pProg.Finished);
		}

		/// <summary>
		/// Hops the avatar tile by tile, with iTileStep +1 forward or -1 back, splitting total hop
		/// and wait time evenly: 6 tiles and 1.2 s of hop time give 0.2 s per hop. After each hop
		/// the view gains a tile at the end when the hop went toward positive z, or loses one
		/// otherwise.
		/// </summary>
		private IEnumerator						MoveAvatarByTiles(int iNumTiles, float fTotalHopTime, float fHopSpeed, float fTotalHopWaitTime, float fMoveExponent, int iTileStep)
		{
			if (iNumTiles == 0) // base case
				yield break;

			float fDistanceToMove				= 0f;
			int iCurTile						= m_iAvatarStartIndex;
			int iHopCount						= 0;
			while (true)
			{
				Vector3 vNextPos				= m_pBoardView.GetBoardTileWorldPosition(iCurTile + iTileStep);
				fDistanceToMove					= vNextPos.z - m_pBoardView.GetBoardTileWorldPosition(iCurTile).z;

				// The hop sound advances with each hop and caps at clip 12, so later hops reuse
				// the last clip.
				int iSFXIndex					= Mathf.Min(iHopCount + 1, 12);
				int iMarkerMovingAudioClipContext = RALREVAN.AudioManager.Get.GetAudioClipContext("TileTrackMarkerMoving_" + iSFXIndex);
				RALREVAN.AudioManager.Get.PlayAudio(iMarkerMovingAudioClipContext, 1f, 0);

				yield return RALREVANEngine.Get.StartCoroutine(TrackCoroutine(MoveAvatarOneTile(fDistanceToMove, !DebugOptions.Get.QuickBoardMovement ? fTotalHopTime / Mathf.Abs(iNumTiles) : (0.1f/Mathf.Abs(iNumTiles)), fMoveExponent, iCurTile, iTileStep)));
				iCurTile						+= iTileStep;
				iHopCount++;

				// Forward stops once iCurTile reaches start + n. Backward, where Move already
				// raised the start by |n|, stops when it falls to start + n: with start 4 and n =
				// -3 it stops at local tile 1.
				if (fDistanceToMove > 0)
				{
					m_pBoardView.AddBoardTileToEnd();
					if (iCurTile >= iNumTiles + m_iAvatarStartIndex)
						break;
				}
				else
				{
					m_pBoardView.RemoveBoardTileFromEnd();
					if (iCurTile <= (m_iAvatarStartIndex + iNumTiles))
						break;
				}

				// The wait follows every hop except the last, because the break comes first.
				yield return new WaitForSeconds(!DebugOptions.Get.QuickBoardMovement ? fTotalHopWaitTime / Mathf.Abs(iNumTiles) : 0);
			}
		}

		/// <summary>
		/// Lerps the avatar one tile along z with a parabolic lift on y. The left tile's glow fades
		/// out over the crossfade fraction of the hop, and the next tile's glow starts fading in
		/// once progress passes 1 minus that fraction; with a crossfade of 0.25 it begins at 75%.
		/// </summary>
		private IEnumerator						MoveAvatarOneTile(float fDistanceToMove, float fMoveTime, float fMoveExponent, int iCurTile, int iTileStep)
		{
			Vector3 vStart							= m_pBoardAvatar.transform.position;
			Vector3 vEnd							= new Vector3(vStart.x, vStart.y, vStart.z + fDistanceToMove);
			RALREVAN.Progressor_0to1 pProg				= new RALREVAN.Progressor_0to1(fMoveTime);
			bool bTransitionOn						= false;
			float fCrossfade						= JSONData.Get.BoardGame.BoardTileGlow_Crossfade;

			RALREVANEngine.Get.StartCoroutine(TrackCoroutine(m_pBoardView.TransitionGlowOff(iCurTile, fMoveTime * fCrossfade)));

			do
			{
				pProg.Update(RALREVANEngine.Get.DeltaTime);
				if (!bTransitionOn && pProg.Progress > 1.0f - fCrossfade)
				{
					bTransitionOn					= true;
					RALREVANEngine.Get.StartCoroutine(TrackCoroutine(m_pBoardView.TransitionGlowOn(iCurTile + iTileStep, fMoveTime * fCrossfade)));
				}

				Vector3 vCurrent					= Vector3.Lerp(vStart, vEnd, pProg.Progress);
				vCurrent.y							= vCurrent.y + Math.PositionOnParabola(0, JSONData.Get.BoardGame.WorldPositions.BoardAvatar_HopHeight.V3.y, true, pProg.Progress);
				m_pBoardAvatar.transform.position	= vCurrent;
				yield return CoroutineCaches.NextFrame;
			} while (!pProg.Finished);
		}

		/// <summary>
		/// Eases all three cameras together along z on an accelerate-then-decelerate curve shaped
		/// by fMoveExponent; quick debug movement forces 0.1 s.
		/// </summary>
		private IEnumerator						MoveCamera(float fDistanceToMove, float fMoveTime, float fMoveExponent)
		{
			Vector3 vStart							= m_pBoardCamera.transform.position;
			Vector3 vEnd							= vStart;
			vEnd.z									= vEnd.z + fDistanceToMove;
			RALREVAN.Progressor_0to1 pProg				= new RALREVAN.Progressor_0to1(!DebugOptions.Get.QuickBoardMovement ? fMoveTime : 0.1f);
			do
			{
				pProg.Update(RALREVANEngine.Get.DeltaTime);
				float fProgress						= Math.MapToSinusoid(pProg.Progress, fMoveExponent, Math.SinusoidShape.AccelAndDecel);
				Vector3 vCurrent					= Vector3.Lerp(vStart, vEnd, fProgress);

				m_pBoardCamera.transform.position		= vCurrent;
				m_pBoardGlowCamera.transform.position	= vCurrent;
				m_pBoardTextCamera.transform.position	= vCurrent;
				yield return CoroutineCaches.NextFrame;
			} while (!pProg.Finished);
		}

		//////////////////////////////////////////
		// Internal Implementation
		private int m_iBlurPushes;
		// Board
		private BoardView m_pBoardView;
		private GameObject m_pBoardCamera;
		private GameObject m_pBoardGlowCamera;
		private GameObject m_pBoardTextCamera;
		private GameObject m_pBoardAvatar;
		private GameObject m_pBoardLight;
		/// <summary>
		/// The avatar's tile in BoardView's local indexing, not a board index; Show and ResetBoard
		/// set it to 1, and backward moves shift it.
		/// </summary>
		private int m_iAvatarStartIndex;

		/// <summary>
		/// Board index into BoardTiles; Move's modulo and backward wrap keep it within 0..Length-1.
		/// </summary>
		private int m_iCurrentBoardTileIndex;
		private int m_iTotalMovesEver;

		private bool m_bUsedDebugRoll;
	}
}
