/*
 * Shows a short-lived popup for one inventory type while resource doobers fly into it. The popup
 * has a background, an optional icon and name, a count text, and either a needle gauge or a
 * two-layer progress bar. Notify_DooberStartedMoving_PostSettle builds or rebuilds it from that
 * inventory's config entry and holds it open indefinitely. Notify_DooberDestroyed recounts, moves
 * the display on and sets when it should fade out. Update fades the popup in, holds it, fades it
 * out by comparing m_fLifetime with m_fDestroyTime, and calls Destroy once past it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using RALREVAN.TK2D;

namespace RALREVAN.WB
{
	public class InventoryPopupIndicator : GameComponent
	{
		/// <summary>
		/// Last constructed instance; the finalizer clears it only if it still refers to that same
		/// object, so a newer instance is not dropped.
		/// </summary>
		private static InventoryPopupIndicator s_instance;
		public InventoryPopupIndicator() { s_instance = this; }
		public static InventoryPopupIndicator Get { get { return s_instance; } }
		~InventoryPopupIndicator() { if (ReferenceEquals(s_instance, this)) s_instance = null; }
		
		/// <summary>
		/// Local depths for the popup's parts under the parent object. NeedleGuage_Min..Max (2 to
		/// 6) and ProgressBar_Min..Max (8 to 13) reserve ranges for the multi-sprite widgets, which
		/// are handed only their Min value; COUNT is 16 and LAST aliases Background (15).
		/// </summary>
		public enum LocalSpriteDepth
		{
			Text = 0,
			TextOutline,
			NeedleGuage_Min,
			NeedleGuage_Max = 6,
			Icon,
			ProgressBar_Min,
			ProgressBar_Max = 13,
			IconBackground,
			Background,
			
			COUNT,
			LAST = Background,
		}
		
		//------------------------------
		// GameComponent interface
		
		public void Destroy()
		{
			// Tears down everything Create built and forgets the tracked doobers and progress.
			// Create copies progress and the doober set before calling this and restores them when
			// the inventory is unchanged. m_fLifetime and m_fDestroyTime are left as they are;
			// only the timeout branch in Update resets the lifetime.
			m_set_pRelevantDoobers = null;
			
			// Stops the icon bounce, which was started through TrackCoroutine, before the icon
			// sprite it scales is destroyed.
			StopAllTrackedCoroutines();
			
			RALREVANEngine.SafeDestroy(ref m_pProgressBar);
			RALREVAN.TK2D.MTLTK2D.SafeDestroy(ref m_pSprite_IconBackground);
			RALREVANEngine.SafeDestroy(ref m_pNeedleGuage);
			RALREVAN.TK2D.MTLTK2D.SafeDestroy(ref m_pSprite_Background);
			RALREVAN.TK2D.MTLTK2D.SafeDestroy(ref m_pSprite_InventoryTypeIcon);
			RALREVANEngine.SafeDestroy(ref m_pText_Name);
			RALREVANEngine.SafeDestroy(ref m_pText_Count);
			RALREVAN.TK2D.MTLTK2D.SafeDestroy(ref m_pParentObject);
			
			// -1 marks progress as unset, so the next progress-bar Create derives it from current
			// counts.
			m_fProgress = -1f;
		}
		
		public override void Update(float fDeltaTime)
		{
			// Nothing to animate until Create has built the parent object; IsShowing uses the same
			// test.
			if(m_pParentObject != null)
			{
				m_fLifetime += fDeltaTime;
				
				//------------
				// Update time
				
				float alpha = 0f;
				// Alpha follows the lifetime. With FadeInTime 0.2, FadeOutTime 0.5 and
				// m_fDestroyTime 3, it ramps from 0 to 1 over 0 to 0.2, holds at 1 until 2.5,
				// ramps back to 0 by 3, and then the popup is destroyed. While m_fDestroyTime is
				// float.MaxValue the hold never ends.
				JSON_AssetMap_WB.AssetMap_InventoryPopupIndicator cfg = m_pConfig;
				if(m_fLifetime < cfg.FadeInTime)
				{
					alpha = RALREVAN.Util.Math.GetInterpolatedValue(0f, 1f, 0f, cfg.FadeInTime, m_fLifetime);
				}
				else if(m_fLifetime < m_fDestroyTime - cfg.FadeOutTime)
				{
					alpha = 1f;
				}
				else if(m_fLifetime < m_fDestroyTime)
				{
					alpha = RALREVAN.Util.Math.GetInterpolatedValue(1f, 0f, m_fDestroyTime - cfg.FadeOutTime, m_fDestroyTime, m_fLifetime);
				}
				else
				{
					Destroy();
					// Reset so the next popup fades in from zero; a rebuild while still showing
					// keeps its lifetime and so skips the fade-in.
					m_fLifetime = 0f;
					
					return;
				}
				
				//----------------
				// Update Alpha
				
				m_pSprite_Background.SetAlpha(alpha);
				// Background and count text are always made by Create and need no check; the other
				// parts depend on the config and the mode.
				if(m_pSprite_InventoryTypeIcon != null)
				{
					m_pSprite_InventoryTypeIcon.SetAlpha(alpha);
				}
				
				if(m_pText_Name != null)
				{
					m_pText_Name.SetAlpha(alpha);
				}
				m_pText_Count.SetAlpha(alpha);
				if(m_pSprite_IconBackground != null)
				{
					m_pSprite_IconBackground.SetAlpha(alpha);
				}
				if(m_pNeedleGuage != null)
				{
					m_pNeedleGuage.SetAlpha(alpha);
				}
				if(m_pProgressBar != null)
				{
					m_pProgressBar.SetAlpha(alpha);
				}
				
			}
		}
		
		//----------------------------
		
		public bool IsShowing() { return m_pParentObject != null; }
		
		/// <summary>
		/// Left empty; the popup reacts only once a doober has settled and starts moving, and when
		/// it is destroyed.
		/// </summary>
		public void Notify_DooberCreated(RALREVAN.TK2D.ResourceDoober pDoober)
		{
			
		}
		
		/// <summary>
		/// Rebuilds the popup for the doober's inventory every time a configured award-on-spawn
		/// doober starts moving, even while one is already showing. Create keeps progress and the
		/// tracked doobers when the inventory is unchanged.
		/// </summary>
		public void Notify_DooberStartedMoving_PostSettle(RALREVAN.TK2D.ResourceDoober pDoober)
		{
			//-----------------------------------
			// If relevant, then update contents
			
			if(pDoober.Behavior.AwardResourcesOnSpawn && (pDoober as ResourceDoober).ShowInventoryPopupIndicator)
			{
				ResourceSpec pSpec = ResourceSpecManager.Get.GetResourceSpec(
					pDoober.ResourceCode);
				
				if(pSpec != null && IsValidInventoryID(pSpec.InventoryID))
				{
					//------------------
					// Create from spec
					
					m_pConfig = JSONData.Get.AssetMap_WB.InventoryPopupIndicators[pSpec.InventoryID.ToString()];
					// Config entries are keyed by the inventory ID as a decimal string, and
					// IsValidInventoryID has just confirmed the key. Both mode flags must be set
					// before Create, which reads them.
					m_bDisplayNeedleGuage = m_pConfig.ShowingNeedleGauge;
					m_bDisplayIcon = m_pConfig.ShowingIcon;
					Create(pSpec);
					
					// Set after Create because its RefreshDisplay may already have computed a
					// finite time in progress-bar mode. The popup now stays up until a matching
					// doober's destruction sets a new deadline.
					m_fDestroyTime = float.MaxValue;
					
					// Applies the current fade alpha to the new sprites at once instead of waiting
					// for the next frame.
					Update(0f);
					
					m_set_pRelevantDoobers.Add(pDoober);
				}
			}
		}
		
		/// <summary>
		/// Only a popup that is already showing reacts. Only doobers of the shown inventory update
		/// the counts, display, icon bounce and upgrade transaction; the sound plays for any
		/// configured inventory.
		/// </summary>
		public void Notify_DooberDestroyed(RALREVAN.TK2D.ResourceDoober pDoober)
		{
			//-----------------------------------
			// If relevant, then update contents
			
			if(m_pParentObject != null && 		// Is Showing?
				pDoober.Behavior.AwardResourcesOnSpawn && (pDoober as ResourceDoober).ShowInventoryPopupIndicator)
			{
				ResourceSpec pSpec = ResourceSpecManager.Get.GetResourceSpec(
					pDoober.ResourceCode);
				
				if(pSpec != null && IsValidInventoryID(pSpec.InventoryID))
				{
					//------------------------
					// If same inventory type
					
					if(pSpec.InventoryID == m_iInventoryID)
					{
						// Removing a doober that was never added does nothing, such as one tracked
						// before the popup was rebuilt for another inventory.
						m_set_pRelevantDoobers.Remove(pDoober);
						
						//----------------
						// Destroy Time
						
						if(m_bDisplayNeedleGuage)
						{
							// Needle mode sets its own deadline here; progress-bar mode gets its
							// deadline from RefreshDisplay. Example: lifetime 4, hold 1.5 and fade
							// 0.5 give 6, so alpha holds until 5.5.
							m_fDestroyTime = m_fLifetime + GetHoldTimeAfterLastGood() + m_pConfig.FadeOutTime;
						}
						
						//------------------------------
						// Refresh resource count, display
						
						long iPendCount;
						// The main count is refreshed first because UpdateProgress_Main reads it
						// to move the bar; RefreshDisplay then sets the lower bar and the timer.
						GetCurrentCounts(out m_iCurrentResourceAmount, out iPendCount);
						
						if(m_pProgressBar != null)
						{
							UpdateProgress_Main();
						}
						
						RefreshDisplay();
						
						//------------------------------
						// Run the Inventory Icon bounce
						
						if(m_bDisplayIcon)
						{
							// Stops any running bounce first, so doobers landing in quick
							// succession restart the bounce instead of stacking two coroutines on
							// one icon.
							RALREVANEngine.Get.SafeStopCoroutine(ref m_pIconBounce_Coroutine);
							m_pIconBounce_Coroutine = Handle_IconBounce();
							RALREVANEngine.Get.StartCoroutine(TrackCoroutine(m_pIconBounce_Coroutine, string.Empty));
						}
						
						//------------------------------
						// Create a little Doober transaction for option upgrading
						
						if(GameLogic.Get.IsInHomeWorld())
						{
							// In the home world, the special structure tied to this inventory is
							// selected and receives a doober transaction carrying the landed
							// amount.
							List<WorldObject> lst_pSpecialStructures = WorldObjectManager.Get.GetSpecialStructureObjects(
								GameUtility.GetSpecialStructureCodeForInventory(pSpec.InventoryID));
							if(lst_pSpecialStructures == null)
							{
								// Leaving here also skips the PlayAudioForInventory call at the
								// end of this branch.
								return;
							}
							
							// Only the first structure in the list is used.
							BuildingObject pUpgradeStation = lst_pSpecialStructures[0] as BuildingObject;
							pUpgradeStation.Notify_Selected();
							
							// Carries the doober's ResourceValue under the spec's
							// UniqueResourceCode, sent to the station's grid location.
							ResourceCollection pUpgradeResources = new ResourceCollection(pSpec.UniqueResourceCode, pDoober.ResourceValue);
							RALREVAN.TK2D.DooberTransactionManager.DooberTransactionCreationSpec spec =
								new RALREVAN.TK2D.DooberTransactionManager.DooberTransactionCreationSpec(pUpgradeResources,
									pUpgradeStation.GridLocation.ToV2(),
									0.30f,
									"Upgrade Doober End",
									"Upgrade Doober Shadow",
									"ProductionGood_ToInventory",
									RALREVAN.TK2D.DooberTransaction.DooberPositionType.Grid);
							
							DooberTransactionManager.Get.CreateDooberTransaction(spec, null, null, null, null);
						}	// End if in Homeworld
					}
					
					//----------
					// Sound FX
					
					PlayAudioForInventory(pSpec.InventoryID);
				}
			}
		}
		
		//------------------------------
		
		protected virtual bool ShouldBeAlwaysOnTop() { return false; }
		/// <summary>
		/// Subclass hook; the base class plays no sound.
		/// </summary>
		protected virtual void PlayAudioForInventory(int iInventoryID) { }
		
		/// <summary>
		/// Subclass hook that feeds only the needle-mode deadline in Notify_DooberDestroyed;
		/// RefreshDisplay reads HoldTimeAfterLastGood from the config directly.
		/// </summary>
		protected virtual float GetHoldTimeAfterLastGood()
		{
			return m_pConfig.HoldTimeAfterLastGood;
		}
		
		/// <summary>
		/// Zero after Destroy nulls the set, until the next Create makes a new one.
		/// </summary>
		protected int GetNumRelevantDoobers() { if(m_set_pRelevantDoobers == null) { return 0; } return m_set_pRelevantDoobers.Count; }
		
		//-------------------------------
		
		private bool IsValidInventoryID(int iInventoryID)
		{
			// Without a config entry for the inventory, no popup and no sound are produced.
			return JSONData.Get.AssetMap_WB.InventoryPopupIndicators.ContainsKey(iInventoryID.ToString());
		}
		
		/// <summary>
		/// Builds every part from m_pConfig and the two mode flags, which the caller must set
		/// first. The parent is placed at Pos_Background and the children at their config positions
		/// with LocalSpriteDepth depths.
		/// </summary>
		private void Create(ResourceSpec pResourceSpec)
		{
			//---------------
			// Destroy first
			
			float fProg = m_iInventoryID != pResourceSpec.InventoryID ? -1f : m_fProgress;
			
			// Switching inventory discards progress and the tracked doobers. Staying on the same
			// inventory carries both over, so the bar resumes where it was and earlier doobers
			// still count.
			HashSet<RALREVAN.TK2D.ResourceDoober> set_pRelevant = m_iInventoryID != pResourceSpec.InventoryID ?
				null : m_set_pRelevantDoobers;
			
			// Destroy nulls progress and the set, hence the copies taken above.
			Destroy();
			
			m_fProgress = fProg;
			
			m_set_pRelevantDoobers = set_pRelevant;
			if(m_set_pRelevantDoobers == null)
			{
				m_set_pRelevantDoobers = new HashSet<RALREVAN.TK2D.ResourceDoober>();
			}
			
			//-------------------
			// Store from Spec
			
			m_iInventoryID = pResourceSpec.InventoryID;
			
			//------------
			// Set layer
			
			if(ShouldBeAlwaysOnTop())
			{
				// Pushed so parts created below land on layer 10; the text picks the layer up
				// through CurrentRenderLayer. The pop at the end is gated on the same hook, which
				// keeps the push and pop paired.
				RALREVAN.TK2D.MTLTK2D.Get.PushRenderLayer(10);
			}
			
			//------------------------------
			// Create Parent object
			
			m_pParentObject = RALREVAN.TK2D.MTLTK2D.Get.CreateEmptyGameObject("Inventory Popup Indicator", null);
			m_pParentObject.transform.SetGlobalDepth(SpriteDepths.Get.InventoryPopupIndicator_MinDepth);
			m_pParentObject.transform.SetPositionXY(m_pConfig.Pos_Background.V2);
			
			//---------------------
			// Create Background
			
			m_pSprite_Background = RALREVAN.TK2D.TK2DFactory.Get.CreateSprite(null,
				m_pConfig.Asset_Background,
				(float) LocalSpriteDepth.Background,
				m_pParentObject.transform);
			m_pSprite_Background.SetPositionXY(0f, 0f);
			
			//----------------------
			// Create Text and Icon
			
			string strAssetInventoryIcon = m_pConfig.Asset_Icon;
			
			if(m_bDisplayIcon)
			{
				m_pSprite_InventoryTypeIcon = RALREVAN.TK2D.TK2DFactory.Get.CreateSprite(null,
					strAssetInventoryIcon,
					(float) LocalSpriteDepth.Icon,
					m_pParentObject.transform);
				
				m_pSprite_InventoryTypeIcon.SetPositionXY(m_pConfig.Pos_InventoryIcon.V2);
				
				// The icon background is optional even when the icon is shown.
				if(m_pConfig.Asset_IconBackground != null)
				{
					m_pSprite_IconBackground = RALREVAN.TK2D.TK2DFactory.Get.CreateSprite(null,
						m_pConfig.Asset_IconBackground,
						(float) LocalSpriteDepth.IconBackground,
						m_pParentObject.transform);
					
					m_pSprite_IconBackground.SetPositionXY(m_pConfig.Pos_IconBackground.V2);
					
					m_pSprite_IconBackground.SetColor(m_pConfig.Color_IconBackground.ToColor());
				}
			}
			
			//------------
			// Name Text
			
			string strName;
			if(m_bDisplayNeedleGuage)
			{
				// Needle mode shows the name from the config; otherwise it shows the resource's
				// own name. When TextConfig_Name is null the name is empty and no name text
				// gets made.
				strName = m_pConfig.TextConfig_Name != null ? m_pConfig.TextConfig_Name.TextKey.LocalizeKey() : string.Empty;
			}
			else
			{
				strName = ResourceSpecManager.Get.GetResourceSpec(pResourceSpec.UniqueResourceCode).TextKey_Name.LocalizeKey();
			}
			// Without TextConfig_Name no name text is made, so m_pText_Name stays null and Update
			// skips it.
			if(m_pConfig.TextConfig_Name != null)
			{
				m_pText_Name = new RALREVAN.TK2D.RALREVANText(m_pConfig.TextConfig_Name,
					0f,
					m_pParentObject.transform,
					RALREVAN.TK2D.MTLTK2D.Get.CurrentRenderLayer,
					strName);
			}
			
			//------------
			// Count Text
			
			m_pText_Count = new RALREVAN.TK2D.RALREVANText(m_pConfig.TextConfig_Count,
				0f,
				m_pParentObject.transform,
				RALREVAN.TK2D.MTLTK2D.Get.CurrentRenderLayer);
			
			//---------------------------
			// Needle guage or progress bar
			
			if(m_bDisplayNeedleGuage)
			{
				// Needle mode makes no progress bar, so RefreshDisplay leaves m_fDestroyTime alone
				// and the deadline comes only from Notify_DooberDestroyed.
				m_pNeedleGuage = new RALREVAN.TK2D.NeedleGuage(m_pParentObject,
					m_pConfig.NeedleGuageConfig,
					0f,
					(int) InventoryPopupIndicator.LocalSpriteDepth.NeedleGuage_Min);
			}
			else
			{
				//------------
				// Progress
				
				if(m_fProgress < 0f)
				{
					// Unset progress starts at the count without what award-on-spawn doobers still
					// hold, divided by capacity: 40 of 100 gives 0.4. Progress kept from the same
					// inventory skips this.
					long pCurr;
					GetCurrentCounts(out pCurr, out m_iEndCount);			// Includes pending
					m_fProgress = ((float) pCurr / (float) StorageCapacityManager.Get.GetMaxCapacity(m_iInventoryID)).GetClampedValue_0To1();
				}
				
				// The main bar starts at m_fProgress; RefreshDisplay then sets the lower bar to
				// the count that includes pending amounts.
				m_pProgressBar = new RALREVAN.TK2D.ProgressBar(m_pParentObject,
					m_pConfig.ProgressBarConfig,
					(int) InventoryPopupIndicator.LocalSpriteDepth.ProgressBar_Min,
					RALREVAN.TK2D.ProgressBar.Orientation.Right,
					m_fProgress);
				
				
				m_pProgressBar.SetBarColor(m_pConfig.Color_MainProgress.ToColor());
				m_pProgressBar.SetLowerBarColor(m_pConfig.Color_LowerProgress.ToColor());
				// Two points map progress 0 to DisplayMinimumRatio and progress 1 to
				// DisplayMaximumRatio.
				m_pProgressBar.SetProgressToDisplayProgressMapping(BuildDisplayRatioMapping());
			}
			
			//----------------
			// Clear Layer
			
			if(ShouldBeAlwaysOnTop())
			{
				RALREVAN.TK2D.MTLTK2D.Get.PopRenderLayer();
			}
			
			//------------
			// Current Amount
			
			long iPendingAmount;
			// iPendingAmount is unused here; RefreshDisplay fetches the pending count itself.
			GetCurrentCounts(out m_iCurrentResourceAmount, out iPendingAmount);
			
			RefreshDisplay();
		}
		
		/// <summary>
		/// Writes the count text and gauge from fresh counts. In progress-bar mode it also sets the
		/// lower bar and the fade-out deadline.
		/// </summary>
		private void RefreshDisplay()
		{
			long iCurr;
			GetCurrentCounts(out iCurr, out m_iEndCount);
			
			//-------------------
			// Display Count
			
			if(m_pText_Count != null)
			{
				// The localized template's <COUNT> and <MAX> are replaced with the current count
				// and the capacity; a template of <COUNT>/<MAX> shows 40/100.
				m_pText_Count.SetText(
					m_pConfig.TextConfig_Count.TextKey.LocalizeKey().Replace("<COUNT>", iCurr.ToString()).Replace(
						"<MAX>", StorageCapacityManager.Get.GetMaxCapacity(m_iInventoryID).ToString()));
			}
			
			//--------------------------------
			// Update progress display
			
			if(m_pNeedleGuage != null)
			{
				RefreshNeedleGuage(iCurr);
			}
			if(m_pProgressBar != null)
			{
				m_pProgressBar.SetProgressLower(((float) m_iEndCount / (float) StorageCapacityManager.Get.GetMaxCapacity(m_iInventoryID)).GetClampedValue_0To1());
				
				//---------
				// Timer
				
				if(m_fProgress >= 0f)
				{
					// The deadline leaves time for the main bar to reach the lower one. Example:
					// end count 60 of 100, progress 0.4, ProgressSpeed 0.5, hold 1 and fade 0.5
					// give 0.2 remaining and 0.4 to travel, so the popup is destroyed at lifetime
					// + 1.9.
					float fRemainingProgress = (float) m_iEndCount / (float) StorageCapacityManager.Get.GetMaxCapacity(m_iInventoryID) - m_fProgress;
					
					m_fDestroyTime = m_fLifetime +
						m_pConfig.HoldTimeAfterLastGood +
						fRemainingProgress / m_pConfig.ProgressSpeed +
						m_pConfig.FadeOutTime;
				}
				else
				{
					m_fDestroyTime = m_fLifetime + m_pConfig.HoldTimeAfterLastGood + m_pConfig.FadeOutTime;
				}
			}
		}
		
		private void RefreshNeedleGuage(long iCurrent)
		{
			m_pNeedleGuage.SetProgress(((float) iCurrent / (float) StorageCapacityManager.Get.GetMaxCapacity(m_iInventoryID)).GetClampedValue_0To1());
		}
		
		private IEnumerator Handle_IconBounce()
		{
			// Started only when the icon exists. The do-while scales the icon at least once,
			// evaluating the InventoryPopup_IconBounce curve each frame at progress 0..1 over
			// Time_IconBounce.
			float fTime = m_pConfig.Time_IconBounce;
			
			Progressor_0to1 pProg = new Progressor_0to1(fTime);
			
			do {
				pProg.Update(RALREVANEngine.Get.DeltaTime);
				
				float fScale = InspectorTuning.Get.GetCurve("InventoryPopup_IconBounce").Evaluate(pProg.Progress);
				Vector2 vScale = new Vector2(fScale, fScale);
				m_pSprite_InventoryTypeIcon.SetScaleXY(vScale);
				
				yield return CoroutineCaches.NextFrame;
			} while(!pProg.Finished);
		}
		
		/// <summary>
		/// Sums every resource code belonging to this inventory. Example: 50 stored with 10 still
		/// held by award-on-spawn doobers gives current 40 and with-pending 50.
		/// </summary>
		private void GetCurrentCounts(out long iCurrentCount, out long iCurrentWithPendingCount)
		{
			iCurrentCount = 0L;
			iCurrentWithPendingCount = 0L;
			
			ResourceCollection pCollection = ResourceManager.Get.GetFullResourceCollection(true);
			
			ResourceCollection pAwardDoobers = ResourceDooberManager.Get.GetTotalResourcesOfAllAwardOnSpawnDoobers();
			
			foreach(string strResourceCode in pCollection.GetResourceCodes())
			{
				ResourceSpec pSpec = ResourceSpecManager.Get.GetResourceSpec(strResourceCode);
				
				if(pSpec.InventoryID == m_iInventoryID)
				{
					//----------------------
					// Resource count
					
					iCurrentCount += pCollection.GetResourceCount(strResourceCode);
					
					//----------------------
					// Remove from count if should be added by an end doober
					
					iCurrentCount -= pAwardDoobers.GetResourceCount(strResourceCode);
					
					//----------------------
					// Pending resource count
					
					iCurrentWithPendingCount += pCollection.GetResourceCount(strResourceCode);
				}
			}
		}
		
		private SortedDictionary<float, float> BuildDisplayRatioMapping()
		{
			SortedDictionary<float, float> dctToReturn = new SortedDictionary<float, float>();
			
			dctToReturn.Add(0f, m_pConfig.DisplayMinimumRatio);
			dctToReturn.Add(1f, m_pConfig.DisplayMaximumRatio);
			
			return dctToReturn;
		}
		
		private void UpdateProgress_Main()
		{
			// Stored unclamped; only the value passed to the bar is clamped to 0..1.
			m_fProgress = ((float)m_iCurrentResourceAmount / (float)StorageCapacityManager.Get.GetMaxCapacity(m_iInventoryID));
			m_pProgressBar.SetProgress(m_fProgress.GetClampedValue_0To1());
		}
		
		//--------------------------
		
		private float m_fProgress = -1f;
		
		//-------------
		
		private GameObject m_pParentObject;
		/// <summary>
		/// Parts owned by this popup; Destroy releases all of them. A null part was not built for
		/// the current mode or config.
		/// </summary>
		private tk2dSprite m_pSprite_Background;
		private tk2dSprite m_pSprite_InventoryTypeIcon;
		private tk2dSprite m_pSprite_IconBackground;
		private RALREVAN.TK2D.RALREVANText m_pText_Name;
		private RALREVAN.TK2D.RALREVANText m_pText_Count;
		private RALREVAN.TK2D.NeedleGuage m_pNeedleGuage;
		private RALREVAN.TK2D.ProgressBar m_pProgressBar;
		
		//------------
		
		private float m_fLifetime;
		/// <summary>
		/// Lifetime at which the fade-out ends and the popup is destroyed; float.MaxValue holds it
		/// open.
		/// </summary>
		private float m_fDestroyTime;
		/// <summary>
		/// Defaults to 0 before any Create, so a first Create for inventory 0 counts as unchanged
		/// and keeps the -1 progress.
		/// </summary>
		private int m_iInventoryID;
		private bool m_bDisplayNeedleGuage;
		private bool m_bDisplayIcon;
		/// <summary>
		/// Count that includes amounts still held by award-on-spawn doobers; it drives the lower
		/// bar.
		/// </summary>
		private long m_iEndCount;
		/// <summary>
		/// Kept so that a new bounce can stop the one already running.
		/// </summary>
		private IEnumerator m_pIconBounce_Coroutine;
		
		//----
		
		private JSON_AssetMap_WB.AssetMap_InventoryPopupIndicator m_pConfig;
		
		/// <summary>
		/// Count that excludes in-flight award amounts; it drives the main bar through
		/// UpdateProgress_Main.
		/// </summary>
		private long m_iCurrentResourceAmount;
		
		//----
		
		private HashSet<RALREVAN.TK2D.ResourceDoober> m_set_pRelevantDoobers;
	}
}
