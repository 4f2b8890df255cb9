using System;
using System.Collections.Generic;
using System.Collections;
using RALREVAN.TK2D;
using RALREVAN.WB;
using Google.Protobuf;
using UnityEngine;
using RALREVAN;
using LevelManager = RALREVAN.WB.LevelManager;

namespace Game
{
	/// <summary>
	/// After a restore under changed balance, works out the XP, order and card changes, presents
	/// them in menus and applies them when each menu is dismissed.
	/// </summary>
	public class TuningChangeManager : RALREVAN.GameComponent
	{
		#region Properties

		private static TuningChangeManager s_instance;
		public TuningChangeManager() { s_instance = this; }
		public static TuningChangeManager Get { get { return s_instance; } }
		~TuningChangeManager() { if (ReferenceEquals(s_instance, this)) s_instance = null; }

		#endregion // Properties

		#region Variables

		// We use the term *Ratio* in reference to the fill-level of the xp-bar. Ratios range
		// from 0 to 1, with a decimal place value representing the actual fill. For example,
		// a ratio of 1.5 is filled through the first level, but we're halfway through the
		// next. 

		private LevelManager.XPTransitionInfo m_pXPTransitionInfo;
		private Menu_TuningChange.Context m_eContext_XP;

		private List<BuildingObject> m_lst_pBuildingsWithInvalidOrders;
		private bool m_bProductionQueueContainsLockedGood;
		private Dictionary<ResourceOrderBoard, List<int>> m_dct_pResourceOrderBoard_to_lst_iResourceOrderIndicesWithInvalidOrders;
		/// <summary>
		/// This run's newly locked cards per level; null when there is nothing to show. The
		/// persistent map survives saves so these cards are not shown again.
		/// </summary>
		private SortedDictionary<int, HashSet<string>> m_dct_iLevel_to_strCardIDsNewlyLocked_ThisRun;
		private SortedDictionary<int, HashSet<string>> m_dct_iLevel_to_strCardIDsNewlyLocked_Persistent = new SortedDictionary<int, HashSet<string>>();

		private bool m_bReadyToAllowLevelUpPresentation;

		private long m_iStartingXP;
		private long m_iDesiredXP;
		private float m_fStartingBarRatio;
		private float m_fEndingBarRatio;

		// The way the swatch alterations work, SwatchRealms ordered by level. Since we're guaranteeing
		// that a run of the app will adjust one level, we can just check for if any of the
		// swatches has been processed.
		private bool m_bProcessedInflation = true; // If during the first run there's a manipulation of the swatches,
												   // that surely means they were manipulated AFTER our inflation one,
												   // since it comes right after that, so set this to true initially.

		private TouchBlocker m_pTouchBlocker = new TouchBlocker();

		#endregion // Variables

		#region Methods
		/// <summary>
		/// Call before ShouldShow and Present. This may modify the caller's dictionary in place,
		/// removing cards already recorded in the persistent map and any level that ends up empty.
		/// </summary>
		public void GatherInfo(SortedDictionary<int, HashSet<string>> dct_iLevel_to_strCardIDsNewlyLocked)
		{
			// First, make sure that we don't consider cards (when restoring) that may have been unlocked since we fixated on
			// them (unlocker of which will be restored anyway).
			if (dct_iLevel_to_strCardIDsNewlyLocked != null)
			{
				foreach (KeyValuePair<int, HashSet<string>> iLevelPair_PersistentUnlocks in m_dct_iLevel_to_strCardIDsNewlyLocked_Persistent)
				{
					HashSet<string> strIDList2Remove_ThisRun = dct_iLevel_to_strCardIDsNewlyLocked
							.TryGetValueOrReturnDefault(iLevelPair_PersistentUnlocks.Key);
					if (strIDList2Remove_ThisRun != null)
					{
						foreach (string strCardID in iLevelPair_PersistentUnlocks.Value)
						{
							strIDList2Remove_ThisRun.Remove(strCardID);
						}

						if (strIDList2Remove_ThisRun.Count == 0)
						{
							dct_iLevel_to_strCardIDsNewlyLocked.Remove(iLevelPair_PersistentUnlocks.Key);
						}
					}
				}
			}

			if (dct_iLevel_to_strCardIDsNewlyLocked != null
					&& dct_iLevel_to_strCardIDsNewlyLocked.Count > 0)
			{
				m_dct_iLevel_to_strCardIDsNewlyLocked_ThisRun = dct_iLevel_to_strCardIDsNewlyLocked;
			}
			else
			{
				m_dct_iLevel_to_strCardIDsNewlyLocked_ThisRun = null;
			}

			Dictionary<string, LevelManager.XPTransitionInfo> dct_strResourceID_to_pXPTransitionInfo = LevelManager.Get.DetermineNecessaryXPTransitions();
			if (dct_strResourceID_to_pXPTransitionInfo != null)
			{
				// Only the "xp" resource is used. The branches below dereference the result, so
				// the xp entry must exist whenever the dictionary is non-null.
				m_pXPTransitionInfo = dct_strResourceID_to_pXPTransitionInfo.TryGetValueOrReturnDefault("xp");

                if (m_pXPTransitionInfo.iLevel_Calculated < m_pXPTransitionInfo.iLevel_Restored)
                {
                    // The player lost a level, so just show him the existing menu and apply the restored ratio. No move-value bar filling.
                    m_eContext_XP = Menu_TuningChange.Context.XPChange_NoLevelUp;
                    GatherXPInfo();
                }
				else if (m_pXPTransitionInfo.iLevel_Calculated > m_pXPTransitionInfo.iLevel_Restored)
				{
					// The player has leveled up, so just show him the existing menu and overridden bar fill, and the level up menu after.
					m_eContext_XP = Menu_TuningChange.Context.XPChange_LevelUp;
                    GatherXPInfo();
                }
				else if (m_pXPTransitionInfo.fRatioToNextLevel_Restored.HasValue == true
						&& m_pXPTransitionInfo.iXPToNextLevel_Restored.HasValue == true)
				{
					if (m_pXPTransitionInfo.fRatioToNextLevel_Calculated < m_pXPTransitionInfo.fRatioToNextLevel_Restored.Value
							|| m_pXPTransitionInfo.iXPToNextLevel_Calculated > m_pXPTransitionInfo.iXPToNextLevel_Restored.Value)
					{
						// The player lost xp amounts that didn't bump him down a level.
						m_eContext_XP = Menu_TuningChange.Context.XPChange_NoLevelUp;
                        GatherXPInfo();
                    }
					else
					{
						// There is no change for the player, so just don't assign a context.
						m_eContext_XP = Menu_TuningChange.Context.NONE;
					}
				}
				else
				{
					// This happens when restoring from old cloud versions where level transitions weren't captured.
					m_eContext_XP = Menu_TuningChange.Context.XPChange_Unknown;
				}
			}
			else
			{
				// This happens when there's nothing to report 
				m_eContext_XP = Menu_TuningChange.Context.NONE;
			}
            
			// The higher of the two levels is used, so orders and goods are judged against the
			// level the player ends up keeping.
			int iNewLevel = (m_pXPTransitionInfo == null
					? LevelManager.Get.GetLevel("xp", false)
					: Math.Max(m_pXPTransitionInfo.iLevel_Calculated, m_pXPTransitionInfo.iLevel_Restored));

			m_dct_pResourceOrderBoard_to_lst_iResourceOrderIndicesWithInvalidOrders
				= ResourceOrderBoardManager.Get.GetInvalidResourceOrders(iNewLevel);
			m_lst_pBuildingsWithInvalidOrders
				= BuildingOrderManager.Get.GetBuildingsWithInvalidOrders(iNewLevel);
			m_bProductionQueueContainsLockedGood
				= ProductionStructureManager.Get.CheckForLockedGoodsInQueues(iNewLevel, false);

			// Both XP changes that gathered XP info get the overridden bar; the unknown context does not.
			if (m_eContext_XP == Menu_TuningChange.Context.XPChange_LevelUp
                    || m_eContext_XP == Menu_TuningChange.Context.XPChange_NoLevelUp)
			{
				HUD.Get.LevelBar.SetBarOverrideRatioFunction(GetOverriddenLevelBarRatio);
				HUD.Get.LevelBar.UpdateXPDisplay(true, true);
			}

			// To address boards having infected with the landmark addition during the v5.22.32 bug.
			if (!m_bProcessedInflation
                && (ActionTracker.Get.GetNumberOfTimesActionHasOccurred("ProcessedInflation") == 0))
			{
				m_eContext_XP = Menu_TuningChange.Context.Inflation;
			}

			// For debugging
			if (DebugOptions.Get.AlwaysGiveTuningChangeRewards)
			{
				m_eContext_XP = Menu_TuningChange.Context.Inflation;
			}
		}

		/// <summary>
		/// Battle-mode saves carry no tuning data. Only levels at or above the current level are
		/// written; lower ones are already passed and dropped.
		/// </summary>
		public void WriteToRestoreCode(Google.Protobuf.IMessage pMessage, int iMode)
		{
			if (iMode == (int)RestoreCodeMode.Lean)
			{
				return;
			}

			// We need to preserve values for upcoming level ups. Otherwise, if we
			// use cheats or crash during the boom time between boards, ending up
			// back in the home world (effectively *after* the presentation), we could
			// lose the bonus levels forever, along with the card unlocks.

			GameContextData pGame = pMessage as GameContextData;
			TuningChangeManagerData pData = new TuningChangeManagerData();

			int iOldLevel = LevelManager.Get.GetLevel("xp", false);
			List<int> lst_iLevels = new List<int>();
			foreach (KeyValuePair<int, HashSet<string>> iLevelPair_PersistentUnlocks in m_dct_iLevel_to_strCardIDsNewlyLocked_Persistent)
			{
				if (iLevelPair_PersistentUnlocks.Key >= iOldLevel)
				{
					// Levels and CardIDs are parallel lists: entry i of one matches entry i of the
					// other.
					pData.Levels.Add(iLevelPair_PersistentUnlocks.Key);
					NewlyLockedCardsData pNLCD = new NewlyLockedCardsData();
					pData.CardIDs.Add(pNLCD);
					foreach (string strCardID in iLevelPair_PersistentUnlocks.Value)
					{
						pNLCD.CardIDs.Add(strCardID);
					}
				}
			}

			pData.ProcessedInflation = m_bProcessedInflation;

			pGame.TuningChangeManagerData = pData.ToByteString();
		}
		
		public void ReadFromRestoreCode(Google.Protobuf.IMessage pMessage, int iMode)
		{
			if (iMode == (int)RestoreCodeMode.Lean)
			{
				return;
			}

			// The map is cleared even outside the home world, so restoring outside it leaves the
			// map empty.
			m_dct_iLevel_to_strCardIDsNewlyLocked_Persistent.Clear();

			// This is only relevant to when the player is in the tuning of the home world. So, if the player restores
			// right into this run, the following code won't be executed (the original value from a cloud restore will
			// be there).
			if (GameLogic.Get.IsInHomeWorld() == true)
			{
				GameContextData pGame = pMessage as GameContextData;
				
				if (pGame.TuningChangeManagerData != null)
				{
					TuningChangeManagerData pData = new TuningChangeManagerData();
					pData.MergeFrom(pGame.TuningChangeManagerData);
					
					// Depends on the parallel-list layout written in WriteToRestoreCode. A
					// duplicate level would make Add throw.
					for (int i_iPrevious = pData.Levels.Count, i = 0; i < i_iPrevious; ++i)
					{
						int iLevel = pData.Levels[i];
						HashSet<string> strNewlyLockedCards = new HashSet<string>();
						m_dct_iLevel_to_strCardIDsNewlyLocked_Persistent.Add(iLevel, strNewlyLockedCards);
						for (int j = 0, j_iPrevious = pData.CardIDs[i].CardIDs.Count; j < j_iPrevious; ++j)
						{
							strNewlyLockedCards.Add(pData.CardIDs[i].CardIDs[j]);
						}
					}

					m_bProcessedInflation = pData.ProcessedInflation;
				}
				else
				{
					// This is important for a Cloud restore (which we don't need to do anything about) and for an old
					// local version restore (which we do need to do something about).
					m_bProcessedInflation = false;
				}
			}
		}

		public bool ShouldShow()
		{
			return (m_eContext_XP != Menu_TuningChange.Context.NONE
					|| m_lst_pBuildingsWithInvalidOrders != null
					|| m_dct_pResourceOrderBoard_to_lst_iResourceOrderIndicesWithInvalidOrders != null
					|| m_bProductionQueueContainsLockedGood == true
					|| (m_dct_iLevel_to_strCardIDsNewlyLocked_ThisRun != null));
		}

		/// <summary>
		/// A coroutine that blocks touch for its whole run; the order is XP menu, then item menu,
		/// then inflation menu, each waiting until it closes.
		/// </summary>
		public IEnumerator Present()
		{
			m_pTouchBlocker.BlockTouch();

			if (m_eContext_XP == Menu_TuningChange.Context.XPChange_LevelUp ||
			    m_eContext_XP == Menu_TuningChange.Context.XPChange_NoLevelUp ||
			    m_eContext_XP == Menu_TuningChange.Context.XPChange_Unknown)
			{
				Menu_TuningChange.Get.Create(m_eContext_XP, OnTuningChangeMenuDismissed_XPChange);
				while (Menu_TuningChange.Get.Showing == true)
				{
					yield return CoroutineCaches.NextFrame;
				}

				// The bar must finish animating to the override ratio before the override is
				// removed, otherwise it jumps.
				while (HUD.Get.LevelBar.IsCaughtUp() == false)
				{
					yield return CoroutineCaches.NextFrame;
				}

				HUD.Get.LevelBar.SetBarOverrideRatioFunction(null);
				HUD.Get.LevelBar.UpdateXPDisplay(true, true);

				// Since the presentation occurs before you see the new level up menu, we have to make sure not to show it
				// before the level bar has come to a complete stop after this first menu.
				while (LevelUpManager.Get.HasQueuedLevelUp() == true
						|| RALREVAN.WB.Menu_LevelUp.Get.Showing == true)
				{
					yield return CoroutineCaches.NextFrame;
				}
			}

			if ((m_lst_pBuildingsWithInvalidOrders != null)
					|| (m_dct_pResourceOrderBoard_to_lst_iResourceOrderIndicesWithInvalidOrders != null)
					|| (m_bProductionQueueContainsLockedGood == true)
					|| (m_dct_iLevel_to_strCardIDsNewlyLocked_ThisRun != null))
			{
				Menu_TuningChange.Get.Create(Menu_TuningChange.Context.ItemChange, OnTuningChangeMenuDismissed_ItemChange);
				while (Menu_TuningChange.Get.Showing == true)
				{
					yield return CoroutineCaches.NextFrame;
				}
			}

			if (m_eContext_XP == Menu_TuningChange.Context.Inflation)
			{
				Menu_TuningChange.Get.Create(Menu_TuningChange.Context.Inflation, OnTuningChangeMenuDismissed_Inflation);
				while (Menu_TuningChange.Get.Showing == true)
				{
					yield return CoroutineCaches.NextFrame;
				}
			}

			m_pTouchBlocker.UnblockTouch();
		}

		public void CleanupForNoPresentation()
		{
			LevelManager.Get.ClearRestoreInfo();
		}

		public bool ReadyToAllowLevelUpPresentation()
		{
			return m_bReadyToAllowLevelUpPresentation;
		}

		public void Shutdown()
		{
			// Touch is released here as well, so stopping Present partway does not leave input
			// blocked.
			m_pTouchBlocker.UnblockTouch();

			m_pXPTransitionInfo = null;
			m_eContext_XP = Menu_TuningChange.Context.NONE;

			m_lst_pBuildingsWithInvalidOrders = null;
			m_bProductionQueueContainsLockedGood = false;
			m_dct_iLevel_to_strCardIDsNewlyLocked_ThisRun = null;
			m_dct_pResourceOrderBoard_to_lst_iResourceOrderIndicesWithInvalidOrders = null;

			m_bReadyToAllowLevelUpPresentation = false;

			m_iStartingXP = 0;
			m_iDesiredXP = 0;
			m_fStartingBarRatio = 0;
			m_fEndingBarRatio = 0;
		}

        private void GatherXPInfo()
        {
            m_iStartingXP = ResourceManager.Get.GetResourceCount("xp", false);

            // Worked example: restored ratio 0.5 with the level spanning 1000 to 2000 preserves
            // 1500 XP; the final value is never below the current XP.
            int iOldLevel = System.Math.Max(m_pXPTransitionInfo.iLevel_Restored, m_pXPTransitionInfo.iLevel_Calculated);
            long iOldStartingXPForLevel = LevelRequirementsManager.Get.GetExperienceRequiredForLevel(iOldLevel, "xp");
            long iOldEndingXPForLevel = LevelRequirementsManager.Get.GetExperienceRequiredForLevel(iOldLevel + 1, "xp");

            if (m_pXPTransitionInfo.fRatioToNextLevel_Restored.HasValue == true
                    && m_pXPTransitionInfo.iXPToNextLevel_Restored.HasValue == true)
            {
                long iPreservedXPAboveCurrentLevel = iOldStartingXPForLevel
                        + (long)(m_pXPTransitionInfo.fRatioToNextLevel_Restored * (iOldEndingXPForLevel - iOldStartingXPForLevel));
                long iPreservedXPUntilTheEndOfTheLevel = iOldEndingXPForLevel - m_pXPTransitionInfo.iXPToNextLevel_Restored.Value;
                m_iDesiredXP = System.Math.Max(m_iStartingXP, System.Math.Max(iPreservedXPAboveCurrentLevel, iPreservedXPUntilTheEndOfTheLevel));
            }
            else
            {
                // With no restored values, the target sits one XP below the next level, i.e. just
                // short of levelling up.
                m_iDesiredXP = iOldEndingXPForLevel - 1;
            }

            int iNewLevel = LevelRequirementsManager.Get.GetLevelForExperience(m_iDesiredXP, "xp");
            long iNewStartingXPForLevel = LevelRequirementsManager.Get.GetExperienceRequiredForLevel(iNewLevel, "xp");
            long iNewEndingXPForLevel = LevelRequirementsManager.Get.GetExperienceRequiredForLevel(iNewLevel + 1, "xp");
            // Assumes the next level needs more XP than this one; equal thresholds would divide by
            // zero.
            m_fEndingBarRatio = (float)(m_iDesiredXP - iNewStartingXPForLevel) / (iNewEndingXPForLevel - iNewStartingXPForLevel);

            if (m_pXPTransitionInfo.fRatioToNextLevel_Restored.HasValue == true)
            {
                m_fStartingBarRatio = m_pXPTransitionInfo.fRatioToNextLevel_Restored.Value;
            }
            else
            {
                m_fStartingBarRatio = m_fEndingBarRatio;
            }

            if (m_pXPTransitionInfo.iLevel_Calculated > m_pXPTransitionInfo.iLevel_Restored)
            {
                // Each gained level adds 1, e.g. two levels gained turns a ratio of 0.3 into 2.3,
                // so the bar fills through two full levels.
                m_fEndingBarRatio += (m_pXPTransitionInfo.iLevel_Calculated - m_pXPTransitionInfo.iLevel_Restored);
            }
        }

		private float GetOverriddenLevelBarRatio(long iCurrentXP)
		{
			float fValue;
			// Equal XP would make the interpolation span zero, so the final ratio is used
			// directly.
			if (m_iStartingXP == m_iDesiredXP)
			{
				fValue = m_fEndingBarRatio;
			}
			else
			{
				fValue = RALREVAN.Util.Math.GetInterpolatedValue(m_fStartingBarRatio, m_fEndingBarRatio,
				                                           m_iStartingXP, m_iDesiredXP, iCurrentXP);
			}

			// Remove the level count before returning.
			return fValue - Mathf.Floor(fValue);
		}

		private void OnTuningChangeMenuDismissed_XPChange()
		{
			m_bReadyToAllowLevelUpPresentation = true;

			if ((m_eContext_XP == Menu_TuningChange.Context.XPChange_LevelUp)
                    || (m_eContext_XP == Menu_TuningChange.Context.XPChange_NoLevelUp))
			{
				// Only the contexts that had a bar override write XP; the unknown context leaves
				// XP as it is.
				ResourceManager.Get.SetResourceCount("xp", m_iDesiredXP);
			}

            LevelManager.Get.ClearRestoreInfo();
		}

		private void OnTuningChangeMenuDismissed_ItemChange()
		{
			if (m_lst_pBuildingsWithInvalidOrders != null)
			{
				BuildingOrderManager.Get.HandleBuildingsWithInvalidOrders(m_lst_pBuildingsWithInvalidOrders);
			}

			if (m_dct_pResourceOrderBoard_to_lst_iResourceOrderIndicesWithInvalidOrders != null)
			{
				ResourceOrderBoardManager.Get.HandleInvalidResourceOrders(m_dct_pResourceOrderBoard_to_lst_iResourceOrderIndicesWithInvalidOrders,
				                                                          LevelManager.Get.GetLevel("xp"));
			}

			if (m_bProductionQueueContainsLockedGood == true)
			{
				ProductionStructureManager.Get.CheckForLockedGoodsInQueues(LevelManager.Get.GetLevel("xp"),
				                                                           true);
			}

			if (m_dct_iLevel_to_strCardIDsNewlyLocked_ThisRun != null)
			{
				foreach (KeyValuePair<int, HashSet<string>> iLevelPair_ThisRunUnlocks in m_dct_iLevel_to_strCardIDsNewlyLocked_ThisRun)
				{
					HashSet<string> iLevelPair_PersistentUnlocks 
							= m_dct_iLevel_to_strCardIDsNewlyLocked_Persistent.TryGetValueOrInsertAndReturnNew(iLevelPair_ThisRunUnlocks.Key);
					foreach (string strCardID in iLevelPair_ThisRunUnlocks.Value)
					{
						iLevelPair_PersistentUnlocks.Add(strCardID);
						// Requests a save once per card added; an empty set requests none.
						RequestSave();
					}	
				}
			}
		}

		private void OnTuningChangeMenuDismissed_Inflation()
		{
			m_bProcessedInflation = true;
			ActionTracker.Get.TrackAction("ProcessedInflation");
			RequestSave();
		}

		private void RequestSave()
		{
			// The fact that we have read-in code to restore everything should protect us from an immediate save of crap (bc of the prior item above).
			GameSaver.Get.RequestSave((int)SaveGameContext.Game);
		}

		#endregion // Methods
	}

}
