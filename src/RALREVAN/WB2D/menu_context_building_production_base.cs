/*
 * Abstract base for the context menu shown on a production building. Create stores the structure
 * and world object, opens the menu at the building's grid location, moves it to the building art's
 * "Context Menu Anchor" offset, and builds a paged view of goods plus an optional building cycler,
 * both under a shared "Building Anchor" object. While the menu is showing, Update drives the
 * resource details popup for whichever entry is pressed. Handle_AttemptQueueGood pays for a good
 * through a tracked transaction coroutine, then queues it or cancels. FinishCreation reads the
 * views built by Create, so it must run after Create.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace RALREVAN.WB2D {

public abstract class Menu_Context_Building_Production_Base : Menu_Context_Base
{
	/// <summary>
	/// Each band's Min is one past the previous band's Max, so the bands do not overlap: Scroller
	/// 0–12, ResourceDetails 13–30, View_DraggableEntries 31–45, View_BuildingCycler 46–50, Queue
	/// 51–78, TimerBar 79–89 and HurryButton 90–98. The single depths follow: Text 99, Text_Outline
	/// 100, ButtonDecal 101, Button 102, Rectangle_Front 103 through Background 106, COUNT 107 and
	/// LAST 106.
	/// </summary>
	public enum LocalSpriteDepth {
		UNSPECIFIED = -1,

		Scroller_Min = 0,
		Scroller_Max = 12,

		ResourceDetails_Min = Scroller_Max + 1,
		ResourceDetails_Max = 30,

		View_DraggableEntries_Min = ResourceDetails_Max + 1,
		View_DraggableEntries_Max = 45,

		View_BuildingCycler_Min = View_DraggableEntries_Max + 1,
		View_BuildingCycler_Max = 50,

		Queue_Min = View_BuildingCycler_Max + 1,
		Queue_Max = 78,

		TimerBar_Min = Queue_Max + 1,
		TimerBar_Max = 89,

		HurryButton_Min = TimerBar_Max + 1,
		/// <summary>
		/// The forward reference to Text is legal in a C# enum, so this value is 98, one below
		/// Text.
		/// </summary>
		HurryButton_Max = Text - 1,

		Text = 99,
		Text_Outline = Text + 1,

		ButtonDecal = Text_Outline + 1,
		Button = ButtonDecal + 1,

		Rectangle_Front = Button + 1,
		Rectangle_Mid = Rectangle_Front + 1,
		Rectangle_Back = Rectangle_Mid + 1,
		Background = Rectangle_Back + 1,

		COUNT = Background + 1,
		LAST = COUNT - 1
	};

	/// <summary>
	/// Maps the shared Menu_Base depth names onto this menu's numbering by name, not by value. Any
	/// name with no case here falls through to 0, the same value as Scroller_Min.
	/// </summary>
	public override int ResolveLocalSpriteDepth(RALREVAN.TK2D.Menu_Base.LocalSpriteDepth eLocalSpriteDepth) {
		switch(eLocalSpriteDepth) {
			case(RALREVAN.TK2D.Menu_Base.LocalSpriteDepth.Text):				return (int)Menu_Context_Building_Production_Base.LocalSpriteDepth.Text;
			case(RALREVAN.TK2D.Menu_Base.LocalSpriteDepth.Text_Outline):		return (int)Menu_Context_Building_Production_Base.LocalSpriteDepth.Text_Outline;

			case(RALREVAN.TK2D.Menu_Base.LocalSpriteDepth.ButtonDecal):		return (int)Menu_Context_Building_Production_Base.LocalSpriteDepth.ButtonDecal;
			case(RALREVAN.TK2D.Menu_Base.LocalSpriteDepth.Button):			return (int)Menu_Context_Building_Production_Base.LocalSpriteDepth.Button;

			case(RALREVAN.TK2D.Menu_Base.LocalSpriteDepth.Rectangle_Front):	return (int)Menu_Context_Building_Production_Base.LocalSpriteDepth.Rectangle_Front;
			case(RALREVAN.TK2D.Menu_Base.LocalSpriteDepth.Rectangle_Mid):	return (int)Menu_Context_Building_Production_Base.LocalSpriteDepth.Rectangle_Mid;
			case(RALREVAN.TK2D.Menu_Base.LocalSpriteDepth.Rectangle_Back):	return (int)Menu_Context_Building_Production_Base.LocalSpriteDepth.Rectangle_Back;

			case(RALREVAN.TK2D.Menu_Base.LocalSpriteDepth.Background):		return (int)Menu_Context_Building_Production_Base.LocalSpriteDepth.Background;

			case(RALREVAN.TK2D.Menu_Base.LocalSpriteDepth.Scroller_Max):		return (int)Menu_Context_Building_Production_Base.LocalSpriteDepth.Scroller_Max;
			case(RALREVAN.TK2D.Menu_Base.LocalSpriteDepth.Scroller_Min):		return (int)Menu_Context_Building_Production_Base.LocalSpriteDepth.Scroller_Min;
		}

		return(0);
	}

	/// <summary>
	/// Returns the member's own value for each listed member, and 0 for any other member, including
	/// most _Max bounds. Because the method is virtual, a subclass can shift a band. Create and
	/// UpdateResourceDetails pass their _Min values through here.
	/// </summary>
	public virtual int ResolveLocalSpriteDepth(Menu_Context_Building_Production_Base.LocalSpriteDepth eLocalSpriteDepth) {
		switch(eLocalSpriteDepth) {
			case(Menu_Context_Building_Production_Base.LocalSpriteDepth.Text):				return (int)Menu_Context_Building_Production_Base.LocalSpriteDepth.Text;
			case(Menu_Context_Building_Production_Base.LocalSpriteDepth.Text_Outline):		return (int)Menu_Context_Building_Production_Base.LocalSpriteDepth.Text_Outline;

			case(Menu_Context_Building_Production_Base.LocalSpriteDepth.ButtonDecal):		return (int)Menu_Context_Building_Production_Base.LocalSpriteDepth.ButtonDecal;
			case(Menu_Context_Building_Production_Base.LocalSpriteDepth.Button):			return (int)Menu_Context_Building_Production_Base.LocalSpriteDepth.Button;

			case(Menu_Context_Building_Production_Base.LocalSpriteDepth.Rectangle_Front):	return (int)Menu_Context_Building_Production_Base.LocalSpriteDepth.Rectangle_Front;
			case(Menu_Context_Building_Production_Base.LocalSpriteDepth.Rectangle_Mid):	return (int)Menu_Context_Building_Production_Base.LocalSpriteDepth.Rectangle_Mid;
			case(Menu_Context_Building_Production_Base.LocalSpriteDepth.Rectangle_Back):	return (int)Menu_Context_Building_Production_Base.LocalSpriteDepth.Rectangle_Back;

			case(Menu_Context_Building_Production_Base.LocalSpriteDepth.Background):		return (int)Menu_Context_Building_Production_Base.LocalSpriteDepth.Background;

			case(Menu_Context_Building_Production_Base.LocalSpriteDepth.Scroller_Max):		return (int)Menu_Context_Building_Production_Base.LocalSpriteDepth.Scroller_Max;
			case(Menu_Context_Building_Production_Base.LocalSpriteDepth.Scroller_Min):		return (int)Menu_Context_Building_Production_Base.LocalSpriteDepth.Scroller_Min;

			case(Menu_Context_Building_Production_Base.LocalSpriteDepth.ResourceDetails_Min):	return (int)Menu_Context_Building_Production_Base.LocalSpriteDepth.ResourceDetails_Min;

			case(Menu_Context_Building_Production_Base.LocalSpriteDepth.View_DraggableEntries_Min): return (int)Menu_Context_Building_Production_Base.LocalSpriteDepth.View_DraggableEntries_Min;
			case(Menu_Context_Building_Production_Base.LocalSpriteDepth.View_BuildingCycler_Min):	return (int)Menu_Context_Building_Production_Base.LocalSpriteDepth.View_BuildingCycler_Min;
			case(Menu_Context_Building_Production_Base.LocalSpriteDepth.Queue_Min):					return (int)Menu_Context_Building_Production_Base.LocalSpriteDepth.Queue_Min;
		}

		return(0);
	}

	protected RALREVAN.WB.WorldObject Object { get {return(m_pWorldObject);}}
	public ProductionStructure Structure { get {return(m_pProductionStructure);}}

	protected View_Paged_DraggableEntries_ProductionGoods View_DraggableEntries { get {return(m_pView_DraggableEntries);}}
	protected GameObject ParentObject_DraggableGoods { get {return(m_pParentObject_DraggableGoods);}}

	/// <summary>
	/// pViewConfig, when not null, replaces the view config read from JSON. Each call builds a new
	/// draggable-entries view but reuses any parent objects that already exist.
	/// </summary>
	public virtual void Create(ProductionStructure pProductionStructure, RALREVAN.WB.WorldObject pWorldObject, RALREVAN.WB.JSON_Menus_WB.JSON_View_Paged_DraggableEntries pViewConfig = null)
	{
		m_pProductionStructure = pProductionStructure;
		m_pWorldObject = pWorldObject;

		RALREVAN.WB.JSON_Menus_WB.JSON_Context_Building_Production_Base lData = JSONData.Get.Menus_WB.Context_Building_Production_Base;
		CreateContextMenu("Menu Context Building Production",
						  SpriteDepths.Get.Menu_ProductionContextMenu_MinDepth,
						  SpriteDepths.Get.Menu_ProductionContextMenu_TouchInterceptor,
						  pWorldObject.GridLocation.ToV2(),
						  Vector2.zero,
						  lData.MenuContextBuildingConfig);
		SetScale(lData.RootScale.V2);

		RALREVAN.WB.BuildingObject lBuildingObject = pProductionStructure.BuildingObject;
		// The accessory's pixel offset depends on whether the building is flipped, so the menu
		// root follows the mirrored art.
		Vector2 lRootPosition = lBuildingObject.GetArtSpec().AccessorySpecs["Context Menu Anchor"].GetPixelOffset(lBuildingObject.Flipped).ToV2();
		SetPositionRoot(lRootPosition);

		// Counts the entries to show. Disabled goods are skipped, and counting stops at the first
		// locked good, which is itself counted. Example: [unlocked, disabled, unlocked, locked,
		// unlocked] gives 3.
		int lGoodCount = 0;
		foreach (RALREVAN.WB.ProductionGoodSpec lGood in m_pProductionStructure.Spec.GoodSpecs) {
			if(lGood.Disabled) { continue; }

			lGoodCount++;
			if(!lGood.IsUnlocked()) { break; }
		}

		if(m_pParentObject_BuildingAnchor == null) {
			m_pParentObject_BuildingAnchor = RALREVAN.TK2D.MTLTK2D.Get.CreateEmptyGameObject("Building Anchor", PositionParent);
			// The anchor sits at the negation of PositionParent's local XY. This cancels the root
			// offset set above, so the views under it are laid out relative to PositionParent's
			// origin before that offset.
			m_pParentObject_BuildingAnchor.transform.SetPositionXY(-(PositionParent.transform.GetLocalPositionXY()));
		}

		if(m_pParentObject_DraggableGoods == null) {
			m_pParentObject_DraggableGoods = RALREVAN.TK2D.MTLTK2D.Get.CreateEmptyGameObject("Draggable Goods", m_pParentObject_BuildingAnchor);
		}

		m_pView_DraggableEntries = new View_Paged_DraggableEntries_ProductionGoods();
		m_pView_DraggableEntries.Create(m_pProductionStructure,
										lGoodCount,
										ResolveLocalSpriteDepth(Menu_Context_Building_Production_Base.LocalSpriteDepth.View_DraggableEntries_Min),
										m_pParentObject_DraggableGoods,
										(pViewConfig != null) ? pViewConfig : lData.ViewConfig,
										false,
										OnTouchDown_NonDraggableEntry,
										OnTouchUp_NonDraggableEntry,
										OnTouchDown_DraggableEntry,
										OnTouchRelease_DraggableEntry);
		// Records the view's starting local position as a grid offset.
		// RepositionDraggableEntriesView converts it back to pixels each time the world view
		// changes. With the default hook, both conversions pass the same flag.
		m_vGridOffset_DraggableEntries = WorldView.Get.GetGridOffsetFromScreenPixelOffset(m_pView_DraggableEntries.RootObject.transform.GetLocalPositionXY(), true);
		RepositionDraggableEntriesView();

		// The cycler parent is created even when the cycler is hidden. In that case
		// m_pView_BuildingCycler stays null, which GetWholeTouchArea checks for.
		if(m_pParentObject_BuildingCycler == null) {
			m_pParentObject_BuildingCycler = RALREVAN.TK2D.MTLTK2D.Get.CreateEmptyGameObject("Building Cycler", m_pParentObject_BuildingAnchor);
		}

		if(ShouldShowBuildingCycler()) {
			m_pView_BuildingCycler = new View_BuildingCycler();
			m_pView_BuildingCycler.Create(m_pProductionStructure.BuildingObject,
										  ResolveLocalSpriteDepth(Menu_Context_Building_Production_Base.LocalSpriteDepth.View_BuildingCycler_Min),
										  m_pParentObject_BuildingCycler,
										  lData.BuildingCyclerConfig,
										  ProductionStructureManager.Get.AreThereAtLeastTwoCycleableProductionStructures(),
										  OnTouchClick_PrevBuilding,
										  OnTouchClick_NextBuilding);
		}
	}

	/// <summary>
	/// The shared details popup is closed first, because Update may have opened it for a pressed
	/// entry. Tracked coroutines are stopped before the views are destroyed, so a pending
	/// Handle_AttemptQueueGood cannot resume against them. Views are destroyed before their parents
	/// and the building anchor last, with base.Destroy at the end.
	/// </summary>
	public override void Destroy() {
		RALREVAN.WB.Menu_ResourceDetails.Get.Close();
		StopAllTrackedCoroutines();

		RALREVANEngine.SafeDestroy(ref m_pView_DraggableEntries);
		RALREVANEngine.SafeDestroy(ref m_pView_BuildingCycler);

		RALREVAN.TK2D.MTLTK2D.SafeDestroy(ref m_pParentObject_BuildingCycler);
		RALREVAN.TK2D.MTLTK2D.SafeDestroy(ref m_pParentObject_DraggableGoods);
		RALREVAN.TK2D.MTLTK2D.SafeDestroy(ref m_pParentObject_BuildingAnchor);

		base.Destroy();
	}

	/// <summary>
	/// Only one pressed entry is handled per frame, and a draggable press wins over a non-draggable
	/// one; -1 means nothing is pressed. A dragged entry anchors the popup to its moving sprite at
	/// DragPosition and calls the drag hook every frame. A held non-draggable entry anchors it at
	/// the entry's local position plus PositionParent's local position.
	/// </summary>
	public override void Update(float fDeltaTime) {
		base.Update(fDeltaTime);

		if(!Showing) { return; }

		if(m_pView_DraggableEntries.IndexOfPressedDraggableEntry != -1) {
			int lIndexOfPressedEntry = m_pView_DraggableEntries.IndexOfPressedDraggableEntry;
			RALREVAN.TK2D.Button lDraggableEntry = m_pView_DraggableEntries.Entries[lIndexOfPressedEntry].Button;
			UpdateResourceDetails(lIndexOfPressedEntry,
								  lDraggableEntry.GetDynamicDraggableSprite().transform,
								  lDraggableEntry.DragPosition);
			UpdateWhileDraggingEntry(lDraggableEntry.DragPosition, lIndexOfPressedEntry);
		} else if(m_pView_DraggableEntries.IndexOfPressedNonDraggableEntry != -1) {
			View_Paged_DraggableEntries_Base.EntryStruct lNonDraggableEntry = m_pView_DraggableEntries.Entries[m_pView_DraggableEntries.IndexOfPressedNonDraggableEntry];
			UpdateResourceDetails(m_pView_DraggableEntries.IndexOfPressedNonDraggableEntry,
								  lNonDraggableEntry.EntryRoot.transform,
								  lNonDraggableEntry.EntryRoot.transform.GetLocalPositionXY() + PositionParent.transform.GetLocalPositionXY());
		}
	}

	/// <summary>
	/// Empty hooks for subclasses; this class does nothing when a good finishes or is queued.
	/// </summary>
	public virtual void Notify_ProductionGoodFinished(RALREVAN.WB.ProductionStructure pProductionStructure) {
	}

	public virtual void Notify_ProductionGoodQueued(RALREVAN.WB.ProductionStructure pProductionStructure) {
	}

	/// <summary>
	/// In this class a resource change only refreshes the view's arrows.
	/// </summary>
	public virtual void Notify_ResourcesChanged() {
		m_pView_DraggableEntries.RefreshArrows();
	}

	public override void Notify_WorldViewChanged() {
		// A hidden menu is not moved; it is realigned only by a later world-view change while it
		// is showing.
		if(Showing) {
			RepositionDraggableEntriesView();
		}
	}

	/// <summary>
	/// Scales the combined touch area by RootScale.x on both axes, then offsets it by the root
	/// position. Example: area position (-50,-20), size 100×40, scale 0.5 and root (10,30) give
	/// position (-15,20) and size 50×20.
	/// </summary>
	public void FinishCreation() {
		Rect lRect = new Rect(GetWholeTouchArea());
		float lRootScale = JSONData.Get.Menus_WB.Context_Building_Production_Base.RootScale.V2.x;
		lRect.position *= lRootScale;
		lRect.size *= lRootScale;
		lRect.position += GetPositionRoot();

		FinishCreation(lRect);
	}

	/// <summary>
	/// Called from Update on every frame an entry is being dragged; this class never passes
	/// bIsCollection.
	/// </summary>
	protected virtual void UpdateWhileDraggingEntry(Vector2 vDragPosition, int iEntryIndex, bool bIsCollection = false) {
	}

	protected virtual void OnTouchDown_NonDraggableEntry(int iEntryIndex) {
	}

	/// <summary>
	/// Ending a press or drag closes the details popup that Update opened.
	/// </summary>
	protected virtual void OnTouchUp_NonDraggableEntry(int iEntryIndex) {
		RALREVAN.WB.Menu_ResourceDetails.Get.Close();
	}

	protected virtual void OnTouchDown_DraggableEntry(int iEntryIndex) {
		AudioManager.Get.PlayAudio(RALREVAN.WB.AudioClipContexts.Get.ProductionContextMenu_TapEntry, 1.0f);
	}

	protected virtual void OnTouchRelease_DraggableEntry(int iEntryIndex) {
		RALREVAN.WB.Menu_ResourceDetails.Get.Close();
	}

	/// <summary>
	/// Moves each view's rect by the menu's local position plus the building anchor's local
	/// position, then takes the union. The accumulator starts as a zero-size rect at (0,0), so the
	/// result always contains the origin: one rect spanning (10,10)–(50,30) yields (0,0)–(50,30).
	/// </summary>
	protected virtual Rect GetWholeTouchArea() {
		List<Rect> lRects = new List<Rect>();

		Rect lRect = m_pView_DraggableEntries.GetMinMaxRect();
		lRect.position += GetLocalPosition() + m_pParentObject_BuildingAnchor.transform.GetLocalPositionXY();
		lRects.Add(lRect);

		if(m_pView_BuildingCycler != null) {
			lRect = m_pView_BuildingCycler.GetMinMaxRect();
			lRect.position += GetLocalPosition() + m_pParentObject_BuildingAnchor.transform.GetLocalPositionXY();
			lRects.Add(lRect);
		}

		Rect lFinalRect = new Rect(0.0f, 0.0f, 0.0f, 0.0f);
		foreach(Rect lEntryRect in lRects) {
			if(lEntryRect.xMin < lFinalRect.xMin) { lFinalRect.xMin = lEntryRect.xMin; }
			if(lEntryRect.xMax > lFinalRect.xMax) { lFinalRect.xMax = lEntryRect.xMax; }
			if(lEntryRect.yMin < lFinalRect.yMin) { lFinalRect.yMin = lEntryRect.yMin; }
			if(lEntryRect.yMax > lFinalRect.yMax) { lFinalRect.yMax = lEntryRect.yMax; }
		}

		return(lFinalRect);
	}

	protected virtual void QueueProductionGood(ProductionStructure pProductionStructure,
											   int iProductionGoodIndex,
											   int iQueueIndex) {
		// The default passes true to QueueGood; subclasses may override how a good is queued.
		pProductionStructure.QueueGood(iProductionGoodIndex, iQueueIndex, true);
	}

	/// <summary>
	/// Called after a failed transaction; it is empty here.
	/// </summary>
	protected virtual void CancelQueueProductionGood() {
	}

	protected virtual bool ShouldShowBuildingCycler() {
		return(true);
	}

	protected virtual bool ShouldShowResourceDetails() {
		return(true);
	}

	/// <summary>
	/// Its negation is the flag passed when converting the grid offset back to pixels, so returning
	/// true flips that flag.
	/// </summary>
	protected virtual bool ShouldRepositionDraggableEntriesViewBasedOnWorldScale() {
		return(false);
	}

	/// <summary>
	/// m_bAttemptingQueueGood blocks overlapping attempts: a call made while one is pending ends at
	/// once, neither queueing nor cancelling. On success the entry's animation plays before the
	/// good is queued. Any other result may call HandleIAPDisabled, then always calls
	/// CancelQueueProductionGood. The flag is cleared only when the routine reaches its end.
	/// </summary>
	protected IEnumerator Handle_AttemptQueueGood(ProductionStructure pProductionStructure,
												  int iEntryIndex,
												  int iGoodIndex,
												  int iQueueIndex) {
		if(m_bAttemptingQueueGood) { yield break; }
		m_bAttemptingQueueGood = true;

		// iGoodIndex indexes Spec.GoodSpecs directly, while iEntryIndex is used only for the
		// view's animation.
		RALREVAN.WB.ProductionGoodSpec lGoodSpec = pProductionStructure.Spec.GoodSpecs[iGoodIndex];
		RALREVAN.WB.ResourceTransactionManager.ResourceTransactionResult lTransactionResult = new RALREVAN.WB.ResourceTransactionManager.ResourceTransactionResult();
		yield return RALREVANEngine.Get.StartCoroutine(TrackCoroutine(RALREVAN.WB.ResourceTransactionManager.Get.AttemptResourceTransactionOrOfferAlternateTransaction
																   (lGoodSpec.IngredientTransaction,
																    "Default",
																    lTransactionResult,
																    "Production"), string.Empty));
		if(lTransactionResult.State == RALREVAN.WB.ResourceTransactionManager.TransactionResults.Success) {
			m_pView_DraggableEntries.TriggerSpineAnimation(iEntryIndex);
			QueueProductionGood(pProductionStructure, iGoodIndex, iQueueIndex);
		} else {
			// HandleIAPDisabled runs only when the transaction fell back to its alternate offer
			// and the "IAP" feature is off.
			if(!FeaturesManager.Get.IsFeatureEnabled("IAP") && lTransactionResult.UsedAlternateTransaction) {
				HandleIAPDisabled(iQueueIndex);
			}

			CancelQueueProductionGood();
		}

		m_bAttemptingQueueGood = false;
	}

	protected virtual void HandleIAPDisabled(int iQueueSlot) {
	}

	/// <summary>
	/// Builds the popup only when it is not already showing, at PositionParent's global depth plus
	/// the ResourceDetails_Min offset. With a global depth of 200 and the default offset of 13,
	/// that is 213. Every call then refits it to the screen around the anchor. An entry with no
	/// good spec is ignored.
	/// </summary>
	private void UpdateResourceDetails(int iEntryIndex, Transform pTransform, Vector2 vAnchorPosition) {
		if(!ShouldShowResourceDetails()) { return; }

		RALREVAN.WB.ProductionGoodSpec lProductionGoodSpec = m_pView_DraggableEntries.GetProductionGoodSpec(iEntryIndex);
		if(lProductionGoodSpec != null) {
			if(!RALREVAN.WB.Menu_ResourceDetails.Get.Showing) {
				RALREVAN.WB.Menu_ResourceDetails.Get.Create(pTransform,
													  (int)PositionParent.transform.GetGlobalDepth() + ResolveLocalSpriteDepth(Menu_Context_Building_Production_Base.LocalSpriteDepth.ResourceDetails_Min),
													  lProductionGoodSpec.ID,
													  RALREVAN.WB.Menu_ResourceDetails.Appearance.Production);
			}
			RALREVAN.WB.Menu_ResourceDetails.Get.UpdatePositionToFitOnScreen(vAnchorPosition);
		}
	}

	private void OnTouchClick_NextBuilding(tk2dUIItem pItem) {
		ToolManager.Get.DeactivateActiveTools();
		// Active tools are deactivated before the interact tool is configured for the next
		// structure and reactivated.
		ToolManager.Get.GetTool<Tool_InteractWithObject>().Configure(ProductionStructureManager.Get.GetNextProductionStructure(), true);
		ToolManager.Get.ActivateTool<Tool_InteractWithObject>();
	}

	private void OnTouchClick_PrevBuilding(tk2dUIItem pItem) {
		ToolManager.Get.DeactivateActiveTools();
		// Same sequence as the next-building handler, but for the previous production structure.
		ToolManager.Get.GetTool<Tool_InteractWithObject>().Configure(ProductionStructureManager.Get.GetPreviousProductionStructure(), true);
		ToolManager.Get.ActivateTool<Tool_InteractWithObject>();
	}

	/// <summary>
	/// Turns the stored grid offset back into a screen-pixel position for the entries view.
	/// </summary>
	private void RepositionDraggableEntriesView() {
		Vector2 vOffset = WorldView.Get.GetScreenPixelOffsetFromGridOffset(m_vGridOffset_DraggableEntries, !ShouldRepositionDraggableEntriesViewBasedOnWorldScale());
		m_pView_DraggableEntries.RootObject.transform.SetPositionXY(vOffset);
	}

	private ProductionStructure m_pProductionStructure;
	private GameObject m_pParentObject_BuildingAnchor;
	private GameObject m_pParentObject_BuildingCycler;
	private GameObject m_pParentObject_DraggableGoods;
	private RALREVAN.WB.WorldObject m_pWorldObject;

	private View_Paged_DraggableEntries_ProductionGoods m_pView_DraggableEntries;
	private View_BuildingCycler m_pView_BuildingCycler;

	private Vector2 m_vGridOffset_DraggableEntries;

	/// <summary>
	/// Protected so subclasses can see whether a queue attempt is still pending.
	/// </summary>
	protected bool m_bAttemptingQueueGood;
}

}
