/*
 * Shows one card as a menu and animates it as a coroutine. The static factories pick a concrete
 * subclass, which supplies the menu config and the destination point. Show tears down any previous
 * build, creates the menu at a depth and offset based on the card's index, and tints the
 * background by rarity. The move coroutines run MoveCard through TrackCoroutine, so Destroy can
 * stop a move in progress before the base teardown.
 */
using RALREVAN;
using RALREVAN.Util;
using RALREVAN.WB;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using RALREVAN.TK2D;

namespace Game
{
	public abstract class View_Card : RALREVAN.TK2D.Menu_Base
	{
		#region types

		public enum AppearanceContext
		{
			PopupFromInventory,
			BuildingStorage,
		}

		#endregion

		#region methods (abstract)

		abstract protected RALREVAN.TK2D.JSON_AssetMap_TK2D.JSON_MenuConfig GetMenuConfig ();

		abstract protected Vector2 GetDestinationPosition ();
		
		#endregion

		#region public methods

		protected View_Card (CardSpec pCardSpec, int iIndex, AppearanceContext eAppearanceContext)
		{
			m_pCardSpec = pCardSpec;
			m_iIndex = iIndex;
			m_eAppearanceContext = eAppearanceContext;
		}

		/// <summary>
		/// Every card built from a spec and an index is a View_Deed; the context is passed through
		/// unchanged.
		/// </summary>
		public static View_Card CreateCard (CardSpec pCardSpec, int iIndex, AppearanceContext eAppearanceContext)
		{
			return new View_Deed (pCardSpec, iIndex, eAppearanceContext);
		}

		/// <summary>
		/// Storage cards always use index 0, so Show adds no depth step or position offset for
		/// them.
		/// </summary>
		public static View_Card CreateCard (CardSpec pCardSpec, BuildingStorageData pBuildingStorageData)
		{
			return new View_BuildingStorage (pCardSpec, pBuildingStorageData, 0, AppearanceContext.BuildingStorage);
		}

		/// <summary>
		/// Tracked coroutines are stopped first, so a move in progress stops updating the card
		/// before the base teardown runs.
		/// </summary>
		public override void Destroy ()
		{
			StopAllTrackedCoroutines ();

			base.Destroy ();
		}
		
		public virtual void Show ()
		{
			// Destroy is virtual, so a subclass's sprite cleanup also runs here, and each Show
			// starts from a torn-down card. It also stops any tracked move.
			Destroy ();

			// Layer 10 stays pushed while the menu is built and is popped at the end. The menu's
			// base depth is 4625 + 21 * index, so index 2 gives 4667.
			RALREVAN.TK2D.MTLTK2D.Get.PushRenderLayer (10);

			/// general menu setup

			Create ("View Card", 4625 + (21 * m_iIndex), 5255, GetMenuConfig ());

			this.Background.SetColor (CardSpecManager.Get.GetCardRaritySpec (m_pCardSpec.Rarity).Color);

			DisableBackgroundTouchSwallow ();

			// The offset is scaled by the index: card 0 stays put and card 3 shifts by three
			// offsets.
			PositionParent.transform.TranslateXY (JSONData.Get.ScreenPositions_Game.Views.Card.Offset_BetweenCards.V2 * m_iIndex);

			RALREVAN.TK2D.MTLTK2D.Get.PopRenderLayer ();
		}

		#endregion

		#region protected methods

		/// <summary>
		/// The card grows or shrinks from unit scale to CardEndScale while it moves to the
		/// subclass's destination, and it is destroyed once the move ends.
		/// </summary>
		public IEnumerator MoveCardAndDestroy ()
		{
			Vector2 vStartScale = Vector2.one;
			Vector2 vEndScale = new Vector2 (JSONData.Get.Tuning_Game.CardPackPresentation.CardEndScale, JSONData.Get.Tuning_Game.CardPackPresentation.CardEndScale);
			Vector2 vStartPos = PositionParent.transform.GetLocalPositionXY();
			Vector2 vEndPos = GetDestinationPosition();

			// Yielding on the started coroutine makes this one wait for the whole move before
			// Destroy runs.
			yield return RALREVAN.RALREVANEngine.Get.StartCoroutine (TrackCoroutine (MoveCard (vStartScale, vStartPos, vEndScale, vEndPos), string.Empty));

			Destroy ();
		}

		/// <summary>
		/// The end point is read from the card's current position before MoveCard starts, because
		/// the first frame of MoveCard overwrites that position.
		/// </summary>
		public IEnumerator MoveCardFromInventory (Vector2 vInventoryCardPos)
		{
			Vector2 vStartScale = JSONData.Get.Menus_Game.Vault.CardViewMinScale.V2;
			Vector2 vEndScale = Vector2.one;
			Vector2 vStartPos = vInventoryCardPos;
			Vector2 vEndPos = PositionParent.transform.GetLocalPositionXY();

			yield return RALREVAN.RALREVANEngine.Get.StartCoroutine (TrackCoroutine (MoveCard (vStartScale, vStartPos, vEndScale, vEndPos), string.Empty));
		}

		/// <summary>
		/// The move starts from the card's current scale, so a card that was already scaled shrinks
		/// from where it is.
		/// </summary>
		public IEnumerator MoveCardToInventoryAndDestroy (Vector2 vInventoryCardPos)
		{
			Vector2 vStartScale = GetScale();
			Vector2 vEndScale = JSONData.Get.Menus_Game.Vault.CardViewMinScale.V2;
			Vector2 vStartPos = PositionParent.transform.GetLocalPositionXY();
			Vector2 vEndPos = vInventoryCardPos;

			yield return RALREVAN.RALREVANEngine.Get.StartCoroutine (TrackCoroutine (MoveCard (vStartScale, vStartPos, vEndScale, vEndPos), string.Empty));

			Destroy ();
		}

		#endregion

		#region protected properties

		public CardSpec CardSpec
		{
			get
			{
				return m_pCardSpec;
			}
		}

		protected int Index
		{
			get
			{
				return m_iIndex;
			}
		}

		protected AppearanceContext CurrentAppearanceContext
		{
			get
			{
				return m_eAppearanceContext;
			}
		}

		#endregion

		#region private methods

		/// <summary>
		/// The Progressor advances by the frame delta over CardMovementTime. Its progress is eased
		/// with an accelerate-then-decelerate curve, and that eased value drives both lerps. The
		/// do-while always runs at least one frame, and the loop ends on the frame where the
		/// Progressor reports finished. At an eased value of 0.5, the card sits halfway between its
		/// start and end position and scale.
		/// </summary>
		protected IEnumerator MoveCard (Vector2 vStartScale, Vector2 vStartPos, Vector2 vEndScale, Vector2 vEndPos)
		{
			RALREVAN.Progressor_0to1 pProg = new RALREVAN.Progressor_0to1 (JSONData.Get.Tuning_Game.CardPackPresentation.CardMovementTime);

			do {
				pProg.Update (RALREVAN.RALREVANEngine.Get.DeltaTime);

				float fProgress = Math.MapToSinusoid (pProg.Progress, JSONData.Get.Tuning_Game.CardPackPresentation.CardMovementExponent, Math.SinusoidShape.AccelAndDecel);

				PositionParent.transform.SetPositionXY (Vector2.Lerp (vStartPos, vEndPos, fProgress));
				PositionParent.transform.SetScaleXY (Vector2.Lerp (vStartScale, vEndScale, fProgress));

				yield return RALREVAN.CoroutineCaches.NextFrame;
			} while (!pProg.Finished);
		}
		
		#endregion

		#region data

		/// <summary>
		/// These three fields are set only in the constructor.
		/// </summary>
		private CardSpec m_pCardSpec;
		private int m_iIndex;
		private AppearanceContext m_eAppearanceContext;
		
		#endregion
	}
}
