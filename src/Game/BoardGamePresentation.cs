/*
 * Adapts the Dalvatia board-game presentation to this game by overriding its hooks. Passing Go,
 * going to jail and landing on railroads or free parking are reported to EventHandler as named
 * actions, and WorldView moves the camera to the board's grid position and back. It also opens the
 * hard-currency store for a rushed dice roll, logs the extra-roll purchase and the first action to
 * analytics, and stores its state as BoardGamePresentationData inside the GameContextData message.
 */
using System.Collections;
using Google.Protobuf;
using RALREVAN;
using RALREVAN.WB;
using RALREVAN.WB2D;
using UnityEngine;

namespace Game
{
	public class BoardGamePresentation : Dalvatia.BoardGamePresentation
	{
		private static BoardGamePresentation s_instance;
		
		public BoardGamePresentation()
		{
			s_instance = this;
		}

		static BoardGamePresentation()
		{
		}

		public static BoardGamePresentation Get
		{
			get { return s_instance; }
		}
		
		~BoardGamePresentation()			
		{
			if (ReferenceEquals(s_instance, this)) s_instance = null;
		}

		protected override void Notify_PassedGo()
		{
            // The action names are passed exactly as written. Note the plural in "LandOnRailroads"
            // while its method name is singular.
            EventHandler.Get.Notify_ActionOccurred("PassGo");
		}

		protected override void Notify_GoingToJail()
		{
            EventHandler.Get.Notify_ActionOccurred("GoToJail");
		}

		protected override void Notify_LandedOnRailroad()
		{
            EventHandler.Get.Notify_ActionOccurred("LandOnRailroads");
		}

		protected override void Notify_LandedOnFreeParking()
		{
            EventHandler.Get.Notify_ActionOccurred("LandOnFreeParking");
		}

		protected override IEnumerator Handle_MoveWorldView()
		{
			// Keeps the current world scale and moves to the board's grid position taken from the
			// JSON board-game data, tagged "BoardGame_Start".
			return WorldView.Get.Handle_ScaleAndMoveToLocation(WorldView.Get.GetWorldScale(), Dalvatia.JSONData.Get.BoardGame.BoardGameTransition_WorldGridPos.V2, "BoardGame_Start");
		}

		protected override Vector2 GetOriginalPosition()
		{
			return WorldView.Get.GetPreciseGridLocationAtCenterOfView();
		}
		
		protected override IEnumerator Handle_ReturnToOriginalLocation()
		{
			// Returns to m_vOriginalPosition at the current scale. The field is not declared in
			// this class, and GetOriginalPosition above supplies the view centre as a precise grid
			// location.
			return WorldView.Get.Handle_ScaleAndMoveToLocation(WorldView.Get.GetWorldScale(), m_vOriginalPosition, "BoardGame_ReturnToOriginal");
		}

		protected override string GetResourceDooberContext_RushDiceRoll()
		{
			return "SpentHC_Screen";
		}

		protected override void CreateResourceStore_RushDiceRoll()
		{
			Menu_ResourceStore.Get.Create("hc", "RushRoll");
		}
		
		protected override int GetSpriteDepth_BoardGame_Min()
		{
			return 1718;
		}

		protected override void Notify_DiceRollFinished()
		{
        }

		/// <summary>
		/// Currency_Amount is the negated hc cost, so a 5 hc roll logs -5. Amount_Left is the hc
		/// balance at the moment this runs.
		/// </summary>
		protected override void LogEvent_PurchasedExtraRoll(ResourceCollection pCost)
		{
            AnalyticDataManager.Get.AssignLastActionData("PurchasedExtraRoll", "PurchasedExtraRoll");
            AnalyticsManager.HardCurrencySpend pEventData;
            pEventData = new AnalyticsManager.HardCurrencySpend();
            pEventData.Amount_Left = ResourceManager.Get.GetResourceCount("hc");
            pEventData.Currency_Amount = -pCost.GetResourceCount("hc");
            pEventData.Currency_Name = ResourceSpecManager.Get.GetResourceSpec("hc").UniqueResourceCode;
            pEventData.PrimaryContext = AnalyticDataManager.Get.LastActionPrimaryContext;
            pEventData.SecondaryContext = AnalyticDataManager.Get.LastActionSecondaryContext;
            AnalyticsManager.Get.LogEvent_HardCurrencySpend(pEventData);
		}

		protected override void LogEvent_FirstAction()
		{
			AnalyticDataManager.Get.LogEvent_FirstAction("RolledDice", "RolledDice");
		}

		protected override void RequestSave()
		{
			GameSaver.Get.RequestSave((int)SaveGameContext.Game);
		}

		protected override ByteString ReadDataFromContext(IMessage pMessage)
		{
			// The message must be a GameContextData: for any other type the as-cast gives null and
			// the property access throws a NullReferenceException. WriteDataToContext has the same
			// requirement.
			GameContextData pData = pMessage as GameContextData;
			return pData.BoardGamePresentationData;
		}

		protected override void WriteDataToContext(IMessage pMessage, ByteString pBytes)
		{
			GameContextData pData = pMessage as GameContextData;
			pData.BoardGamePresentationData = pBytes;
		}
	}
}
