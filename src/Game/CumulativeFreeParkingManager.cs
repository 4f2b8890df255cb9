/*
 * Supplies the game-specific hooks for the cumulative free parking feature run by the base class.
 * These cover how to request a save, when its display may appear, and where its protobuf bytes
 * live in GameContextData. They also cover when a new day may be queried and which economy entries
 * price the daily reward and the save-your-streak cost.
 */
using Dalvatia;
using RALREVAN;
using RALREVAN.TK2D;
using RALREVAN.WB;
using RALREVAN.WB2D;
using System.Collections.Generic;
using Google.Protobuf;
using UnityEngine;
using LevelManager = RALREVAN.WB.LevelManager;

namespace Game
{
	public class CumulativeFreeParkingManager : Dalvatia.CumulativeFreeParkingManager
	{
		private static CumulativeFreeParkingManager s_instance;

		public static CumulativeFreeParkingManager Get
		{
			get
			{
				return CumulativeFreeParkingManager.s_instance;
			}
		}

		public CumulativeFreeParkingManager()
		{
			CumulativeFreeParkingManager.s_instance = this;
		}

		~CumulativeFreeParkingManager()
		{
			if (ReferenceEquals(CumulativeFreeParkingManager.s_instance, this)) CumulativeFreeParkingManager.s_instance = null;
		}

		protected override void RequestSave()
		{
			GameSaver.Get.RequestSave((int)SaveGameContext.Game);
		}

		protected override bool CanShowDisplay()
		{
			// Each blocker returns false as soon as it is found. The display shows only in the
			// home world, with no suppressed input, active touch, board game, active tool,
			// character dialog, simulation block, queued level-up or level-up presentation.
			if (!GameLogic.Get.IsInHomeWorld())
			{
				return false;
			}
			if (Button.InputSuppressed)
			{
				return false;
			}
			if (WorldInput.Get.HasAnActiveTouch())
			{
				return false;
			}
			if (BoardGamePresentation.Get.IsShowing)
			{
				return false;
			}
			if (ToolManager.Get.AnyToolsActive())
			{
				return false;
			}
			if (DirectorScriptRunner.Get.IsShowingCharacterDialog())
			{
				return false;
			}
			if (SimulationManager.Get.ShouldDisableCumulativeFreeParking())
			{
				return false;
			}
			if (LevelUpManager.Get.HasQueuedLevelUp())
			{
				return false;
			}
			if (LevelUpManager.Get.IsPresenting())
			{
				return false;
			}
			using (List<Menu_Base>.Enumerator enumerator = GameLogic.Get.AllMenuSingletons.GetEnumerator())
			{
				while (enumerator.MoveNext())
				{
					Menu_Base menu = enumerator.Current;
					// Any showing menu blocks the display, except the debug menu and the HUD,
					// which are ignored here.
					if (menu.Showing && menu != Menu_Debug.Get && menu != HUD.Get)
					{
						return false;
					}
				}
			}
			return true;
		}

		protected override ByteString ReadDataFromContext(IMessage pMessage)
		{
			// The as cast yields null for any other message type, so the property access would
			// then throw NullReferenceException. Both context methods expect a GameContextData.
			GameContextData gameContextData = pMessage as GameContextData;
			return gameContextData.CumulativeFreeParkingManagerData;
		}

		protected override void WriteDataToContext(IMessage pMessage, ByteString pBytes)
		{
			GameContextData gameContextData = pMessage as GameContextData;
			gameContextData.CumulativeFreeParkingManagerData = pBytes;
		}

		protected override bool CanQueryNewDay()
		{
			// Needs the feature flag and an xp level at or above the dice-roll minimum level from
			// game tuning.
			return FeaturesManager.Get.IsFeatureEnabled("CumulativeFreeParking") && LevelManager.Get.GetLevel("xp", false) >= JSONData.Get.Tuning_Game.DiceRollConstraints.MinimumLevelRequired;
		}

		protected override ResourceCollection GetConsecutiveDayReward(int iNumConsecutiveDays)
		{
			Dictionary<string, object> contextualParameters = new Dictionary<string, object>();
			// The economy entry gets the streak length as NUM_CONSECUTIVE_DAYS, so a 4-day streak
			// is evaluated with NUM_CONSECUTIVE_DAYS = 4.
			contextualParameters.Add("NUM_CONSECUTIVE_DAYS", iNumConsecutiveDays);
			return EconomyManager.Get.GetResourceCollection("CumulativeFreeParking_DailyReward", contextualParameters, false, false);
		}

		protected override ResourceCollection GetSaveYourStreakCost(int iNumDaysSinceLastCollection)
		{
			Dictionary<string, object> contextualParameters = new Dictionary<string, object>();
			// The days since the last collection are passed as NUM_MISSED_DAYS, so the
			// streak-saving cost is evaluated against that gap.
			contextualParameters.Add("NUM_MISSED_DAYS", iNumDaysSinceLastCollection);
			return EconomyManager.Get.GetResourceCollection("CumulativeFreeParking_SaveYourStreak", contextualParameters, true, false);
		}
	}
}
