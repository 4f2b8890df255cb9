/*
 * Builds a tk2d scrolling list under one parent object: a scroll area, two edge masks, optional
 * border and background sprites, and a transparent button that blocks touches. It turns touch
 * positions into entry indices and passes down, click, move and up events to the caller's
 * callbacks. Create must run first, because nearly every other method reads the scroller or the
 * config it stores. SetCapacity recomputes the content length whenever entries are added or the
 * capacity changes. With content clipping on, a callback creates entries lazily and they are shown
 * or hidden by their position against the visible window. Dynamic inserts and removals are queued
 * and applied in Update only on a frame where no entry is animating.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace RALREVAN.TK2D
{
	/// <summary>
	/// Subclasses can override the depth mapping, the per-entry size and spacing getters, and
	/// HasUniformEntriesAndSpacing to describe non-uniform lists.
	/// </summary>
	public class ScrollableMenu : View
	{
		#region Nested Structs
		// Entry depth count for entries must be contiguous, with defined start and end of the range
		public enum LocalSpriteDepth
		{
			Scroller_Border = 0,
			Scroller_Mask_Start = 1,
			/// <summary>
			/// Entries occupy depths 2 to 10, which lie strictly between the two mask bounds.
			/// Create passes Scroller_Mask_Start and Scroller_Mask_End to both masks, so that range
			/// encloses every entry depth.
			/// </summary>
			Entry_MinDepth = 2,
			Entry_MaxDepth = 10,
			Scroller_Mask_End = 11,
			Scroller_Background = 12,
			
			/// <summary>
			/// COUNT is LAST plus one (12 + 1).
			/// </summary>
			COUNT = 13,
			LAST = Scroller_Background
		}
		#endregion

		#region Members
		private tk2dSlicedSprite						m_pScrollerBorder;
		private tk2dSlicedSprite						m_pScrollerBackground;
		/// <summary>
		/// An invisible button the same size as the scroller collider. Update shows it while any
		/// entry animates so touches cannot reach the scroller, and hides it again afterwards.
		/// </summary>
		private Button									m_pDisabledScrollerTouchBlocker;
		/// <summary>
		/// An entry's position in this list is the index passed to every callback and returned by
		/// GetEntryIndex.
		/// </summary>
		private List<MenuEntry_Base>					m_lst_pEntries = new List<MenuEntry_Base>();
		private ScrollableArea							m_pScroller;
		private GameObject								m_pGameObject_Parent;
		private GameObject								m_pGameObject_ScrollerContent;
		private tk2dUIMask								m_pMask_LeftOrTop;
		private tk2dUIMask								m_pMask_RightOrBottom;
		private Button									m_pButton_OverMask_LeftOrTop;
		private Button									m_pButton_OverMask_RightOrBottom;

		private JSON_ScreenPositions_TK2D.JSON_ScrollableMenuConfig	m_pScrollableMenuConfig;

		private Action<int>								m_action_onClick_Entry;
		private Action<int, bool>						m_action_onMove;
		private Action<int>								m_action_onUp;
		private Action<int>								m_action_onDown;
		public delegate void del_CreateEntry(ScrollableMenu pScrollableMenu, int iEntryIndex);
		private del_CreateEntry							m_func_CreateEntry;
		private bool									m_bIsLocked;
		/// <summary>
		/// A value of -1 means clipping is off and the content length follows the entry count. Any
		/// other value is the total number of entries the content is sized for, whether or not they
		/// exist yet.
		/// </summary>
		private int										m_iFixedCapacity = -1;
		/// <summary>
		/// Set by OnDown to the entry under the finger, or to -1 when the touch hit no entry.
		/// OnMove and OnUp range-check it before notifying that entry.
		/// </summary>
		private int										m_iLastEntryPressed = -1;
		
		public delegate MenuEntry_Base del_DynamicCreateEntry(ScrollableMenu pScrollableMenu, int iEntryIndex);
		private del_DynamicCreateEntry					m_func_DynamicCreateEntry;
		/// <summary>
		/// Pending (index, insert?) pairs, where true means insert and false means remove.
		/// Duplicates are kept, and UpdateEntryList applies them in ascending index order.
		/// </summary>
		private List<Tuple<int, bool>>					m_lst_iIndex_to_bAdd = new List<Tuple<int, bool>>();
		#endregion
		
		private bool m_bHorizontal = false;
		
		public ScrollableMenu()
		{}
		
		/// <summary>
		/// The base version returns the enum's integer value. Subclasses can remap it, and every
		/// sprite, mask and blocker depth in this class goes through this method.
		/// </summary>
		public virtual int ResolveLocalSpriteDepth(LocalSpriteDepth eLocalSpriteDepth)
		{
			return (int)eLocalSpriteDepth;
		}
		
		#region Public Methods

		#region Getters
		public GameObject ContentObject						{ get { return m_pGameObject_ScrollerContent;							} }
		public GameObject ParentObject						{ get { return m_pGameObject_Parent;									} }
		public JSON_ScreenPositions_TK2D.JSON_ScrollableMenuConfig 
															ScrollableMenuConfig { get { return m_pScrollableMenuConfig;							} }
		public List<MenuEntry_Base> Entries					{ get { return m_lst_pEntries;											} }
		/// <summary>
		/// Reads the scroller without a null check, so it is only usable after Create.
		/// </summary>
		public bool IsScrolling								{ get { return m_pScroller.IsScrollingInProgress();						} }
		public ScrollableArea Scroller						{ get { return m_pScroller;												} }
		public bool HorizontalScroll						{ get { return m_bHorizontal;											} }
		#endregion
		
		/// <summary>
		/// Stores the callbacks and config, then builds the scroller, touch blocker and masks, and
		/// subscribes to the scroller's events. Every method that positions or hit-tests entries
		/// relies on the state set here.
		/// </summary>
		public void Create(	
			GameObject pParentObject,
			JSON_ScreenPositions_TK2D.JSON_ScrollableMenuConfig pScreenPositions,
			int iDepth_Min,
			Action<int> action_onClick_Entry,
			Action<int, bool> action_onMove = null,
			Action<int> action_onUp = null,
			Action<int> action_onDown = null,
			string strMaskAsset_LeftOrTop = null,
			string strMaskAsset_RightOrBottom = null,
			bool bHorizontalScroll = false,
			del_DynamicCreateEntry	func_DynamicCreateEntry = null,
			Action<Vector2> action_OnDown_Scroller = null)
		{
			// Create scroller parent
			m_pGameObject_Parent = MTLTK2D.Get.CreateEmptyGameObject("ScrollableMenu", pParentObject);
			m_pGameObject_Parent.transform.SetLocalDepth(iDepth_Min);

			// Store params
			m_pScrollableMenuConfig = pScreenPositions;
			m_action_onClick_Entry = action_onClick_Entry;
			m_action_onMove = action_onMove;
			m_action_onUp = action_onUp;
			m_action_onDown = action_onDown;
			m_func_DynamicCreateEntry = func_DynamicCreateEntry;
			
			// Create scroller
			m_pScroller = TK2DFactory.Get.CreateScrollableArea(0f, m_pGameObject_Parent.transform);
			// The content object is taken to be the scroller's first child. Entries are placed
			// under it through ContentObject.
			m_pGameObject_ScrollerContent = m_pScroller.transform.GetChild(0).gameObject;

			m_bHorizontal = bHorizontalScroll;
			if (bHorizontalScroll)
			{								// Default: Y - Vertical
				m_pScroller.scrollAxes = ScrollableArea.Axes.XAxis;
			}

			// The scroller sits inside the border by the outside thickness, and the visible area
			// shrinks by that thickness on both sides. For example, a border at (10,20) with size
			// (200,300) and thickness (2,2) puts the scroller at (12,22) with a visible size of
			// (196,296).
			m_pScroller.SetPositionXY(m_pScrollableMenuConfig.Pos_ScrollerBorder.V2 + m_pScrollableMenuConfig.Size_OutsideBorderThickness.V2);
			Vector2 vVisibleAreaSize = m_pScrollableMenuConfig.Size_ScrollerBorder.V2 - 2f * m_pScrollableMenuConfig.Size_OutsideBorderThickness.V2;
			m_pScroller.SetColliderSize(vVisibleAreaSize);
			// The blocker is anchored upper-left at the scroller's position and collider size, and
			// is made fully transparent. AllowScrollerTouch then hides it so touches reach the
			// scroller from the start.
			m_pDisabledScrollerTouchBlocker = StandardWidgets.Get.CreateSlicedButton(null, ResolveLocalSpriteDepth(LocalSpriteDepth.Scroller_Border), null, null, m_pGameObject_Parent.transform,
				tk2dBaseSprite.Anchor.UpperLeft, m_pScroller.GetPositionXY(), m_pScroller.GetColliderSize(), true, false);
			m_pDisabledScrollerTouchBlocker.SetColor(Color.clear);
			AllowScrollerTouch();
			
			// The visible length is measured only along the scroll axis. It is the figure compared
			// against entry positions in SetScrollIndex and IsEntryFullyVisible.
			if (bHorizontalScroll)
			{
				m_pScroller.SetVisibleAreaLength(vVisibleAreaSize.x);
			}
			else
			{
				m_pScroller.SetVisibleAreaLength(vVisibleAreaSize.y);
			}
			
			// Both masks span the same depth range, which encloses the entry depths.
			m_pMask_LeftOrTop = TK2DFactory.Get.CreateMask( ResolveLocalSpriteDepth(LocalSpriteDepth.Scroller_Mask_Start),
															ResolveLocalSpriteDepth(LocalSpriteDepth.Scroller_Mask_End),
															false, m_pGameObject_Parent.transform);
			m_pMask_LeftOrTop.name = "LeftOrTop";
			
			m_pMask_RightOrBottom = TK2DFactory.Get.CreateMask(	ResolveLocalSpriteDepth(LocalSpriteDepth.Scroller_Mask_Start),
																ResolveLocalSpriteDepth(LocalSpriteDepth.Scroller_Mask_End),
																false, m_pGameObject_Parent.transform);
			m_pMask_RightOrBottom.name = "RightOrBottom";
			
			// The anchor depends on two things: whether a material asset was given (corner
			// anchors) and the scroll axis. The positions set further down are applied relative to
			// whichever anchor is chosen here.
			if (strMaskAsset_LeftOrTop != null)
			{
				m_pMask_LeftOrTop.gameObject.GetComponent<MeshRenderer>().material = Resources.Load(strMaskAsset_LeftOrTop) as Material;
					
				if (m_pScroller.scrollAxes == ScrollableArea.Axes.YAxis)
				{
					m_pMask_LeftOrTop.anchor = tk2dBaseSprite.Anchor.UpperRight;
				}
				else
				{
					m_pMask_LeftOrTop.anchor = tk2dBaseSprite.Anchor.LowerLeft;
				}
			}
			else
			{
				if (m_pScroller.scrollAxes == ScrollableArea.Axes.YAxis)
				{
					m_pMask_LeftOrTop.anchor = tk2dBaseSprite.Anchor.MiddleRight;
				}
				else
				{
					m_pMask_LeftOrTop.anchor = tk2dBaseSprite.Anchor.LowerCenter;
				}
			}
			
			m_pMask_LeftOrTop.SetSize(m_pScrollableMenuConfig.MaskSize_LeftOrTop.V2);
			
			if (strMaskAsset_RightOrBottom != null)
			{
				m_pMask_RightOrBottom.gameObject.GetComponent<MeshRenderer>().material = Resources.Load(strMaskAsset_RightOrBottom) as Material;
					
				if (m_pScroller.scrollAxes == ScrollableArea.Axes.YAxis)
				{
					m_pMask_RightOrBottom.anchor = tk2dBaseSprite.Anchor.LowerLeft;
				}
				else
				{
					m_pMask_RightOrBottom.anchor = tk2dBaseSprite.Anchor.UpperRight;
				}
			}
			else
			{
				if (m_pScroller.scrollAxes == ScrollableArea.Axes.YAxis)
				{
					m_pMask_RightOrBottom.anchor = tk2dBaseSprite.Anchor.MiddleLeft;
				}
				else
				{
					m_pMask_RightOrBottom.anchor = tk2dBaseSprite.Anchor.UpperCenter;
				}
			}
			
			m_pMask_RightOrBottom.SetSize(m_pScrollableMenuConfig.MaskSize_RightOrBottom.V2);
			
			// The LeftOrTop mask is placed from the border's origin, and the RightOrBottom mask
			// from the border's far corner (origin plus size). Each also gets its config offset,
			// so with a border at (10,20) and size (200,300), the second mask starts from
			// (210,320).
			m_pMask_LeftOrTop.SetPositionXY(m_pScrollableMenuConfig.Pos_ScrollerBorder.V2 + m_pScrollableMenuConfig.MaskOffset_LeftOrTop.V2);
			m_pMask_RightOrBottom.SetPositionXY(m_pScrollableMenuConfig.Pos_ScrollerBorder.V2 + m_pScrollableMenuConfig.Size_ScrollerBorder.V2 + m_pScrollableMenuConfig.MaskOffset_RightOrBottom.V2);
			
			// The content depth is saved first because moving the scroller's depth also moves its
			// child. After the scroller is pushed by the mask's depth, the content is put back, so
			// only the scroller itself shifts.
			float fDepth = m_pGameObject_ScrollerContent.gameObject.transform.GetGlobalDepth();
			m_pScroller.gameObject.transform.SetGlobalDepth(m_pScroller.gameObject.transform.GetGlobalDepth() + m_pMask_LeftOrTop.depth);
			m_pGameObject_ScrollerContent.gameObject.transform.SetGlobalDepth(fDepth);
			
			// OnDown is subscribed before the caller's scroller-down action, so it runs first on
			// each down event.
			m_pScroller.OnDownEvent += OnDown;
			m_pScroller.OnDownEvent += action_OnDown_Scroller;
			m_pScroller.OnClickEvent += OnClick;
			m_pScroller.OnMoveEvent += OnMove;
			m_pScroller.OnUpEvent += OnUp;
		}
		
		/// <summary>
		/// Entries are destroyed first, then masks, overlay buttons, sprites, content and scroller,
		/// and the parent object last.
		/// </summary>
		public override void Destroy()
		{
			RALREVANEngine.SafeDestroyAndClear(m_lst_pEntries);
			MTLTK2D.SafeDestroy(ref m_pMask_LeftOrTop);
			MTLTK2D.SafeDestroy(ref m_pMask_RightOrBottom);
			MTLTK2D.SafeDestroy(ref m_pButton_OverMask_LeftOrTop);
			MTLTK2D.SafeDestroy(ref m_pButton_OverMask_RightOrBottom);
			
			MTLTK2D.SafeDestroy(ref m_pScrollerBorder);
			MTLTK2D.SafeDestroy(ref m_pScrollerBackground);

			MTLTK2D.SafeDestroy(ref m_pGameObject_ScrollerContent);
			MTLTK2D.SafeDestroy(ref m_pScroller);
			MTLTK2D.SafeDestroy(ref m_pGameObject_Parent);
			
			base.Destroy();
		}
		
		/// <summary>
		/// Any earlier overlay buttons are destroyed first, so repeated calls replace them rather
		/// than stacking. Each new button copies its mask's anchor, size and position, is given
		/// alpha 0, and routes taps to onClick.
		/// </summary>
		public void EnableMaskColliders(Action<tk2dUIItem> onClick)
		{
			MTLTK2D.SafeDestroy(ref m_pButton_OverMask_LeftOrTop);
			MTLTK2D.SafeDestroy(ref m_pButton_OverMask_RightOrBottom);
			
			m_pButton_OverMask_LeftOrTop = TK2DFactory.Get.CreateSlicedButton(null,
				JSONData.Get.AssetMap_TK2D.Shared.WhiteSquare_BlackBorder_MiddleCenter,
				JSONData.Get.AssetMap_TK2D.Shared.WhiteSquare_BlackBorder_MiddleCenter,
				JSONData.Get.AssetMap_TK2D.Shared.Borders_Buttons, m_pMask_LeftOrTop.anchor, null, null, 0, null, null, null, null, onClick, m_pGameObject_Parent.transform, true);
			m_pButton_OverMask_LeftOrTop.SetDimensions(m_pMask_LeftOrTop.GetSize());
			m_pButton_OverMask_LeftOrTop.SetPositionXY(m_pMask_LeftOrTop.GetPositionXY());
			m_pButton_OverMask_LeftOrTop.SetAlpha(0f);
			
			m_pButton_OverMask_RightOrBottom = TK2DFactory.Get.CreateSlicedButton(null,
				JSONData.Get.AssetMap_TK2D.Shared.WhiteSquare_BlackBorder_MiddleCenter,
				JSONData.Get.AssetMap_TK2D.Shared.WhiteSquare_BlackBorder_MiddleCenter,
				JSONData.Get.AssetMap_TK2D.Shared.Borders_Buttons, m_pMask_RightOrBottom.anchor, null, null, 0, null, null, null, null, onClick, m_pGameObject_Parent.transform, true);
			m_pButton_OverMask_RightOrBottom.SetDimensions(m_pMask_RightOrBottom.GetSize());
			m_pButton_OverMask_RightOrBottom.SetPositionXY(m_pMask_RightOrBottom.GetPositionXY());
			m_pButton_OverMask_RightOrBottom.SetAlpha(0f);
		}
		
		/// <summary>
		/// Replaces any earlier background. It covers the full border rectangle at the
		/// Scroller_Background depth.
		/// </summary>
		public void SetBackgroundAsset(string strBackgroundAsset, ScreenNineGridBorders borders, tk2dBaseSprite.Anchor eAnchor = tk2dBaseSprite.Anchor.UpperLeft)
		{
			MTLTK2D.SafeDestroy(ref m_pScrollerBackground);
			m_pScrollerBackground = TK2DFactory.Get.CreateSlicedSprite(null, strBackgroundAsset, borders, (float)ResolveLocalSpriteDepth(LocalSpriteDepth.Scroller_Background), m_pGameObject_Parent.transform);
			m_pScrollerBackground.anchor = eAnchor;
			m_pScrollerBackground.SetDimensions(m_pScrollableMenuConfig.Size_ScrollerBorder.V2);
			m_pScrollerBackground.SetPositionXY(m_pScrollableMenuConfig.Pos_ScrollerBorder.V2);
		}
		
		public void SetBackgroundColor(Color color)
		{
			if (m_pScrollerBackground != null)
			{
				m_pScrollerBackground.SetColor(color);
			}
		}
		
		/// <summary>
		/// Replaces any earlier border sprite. It is drawn over the full border rectangle at the
		/// Scroller_Border depth.
		/// </summary>
		public void SetBorderAsset(string strBorderAsset, ScreenNineGridBorders borders, tk2dBaseSprite.Anchor eAnchor = tk2dBaseSprite.Anchor.UpperLeft)
		{
			MTLTK2D.SafeDestroy(ref m_pScrollerBorder);
			m_pScrollerBorder = TK2DFactory.Get.CreateSlicedSprite(null, strBorderAsset, borders, (float)ResolveLocalSpriteDepth(LocalSpriteDepth.Scroller_Border), m_pGameObject_Parent.transform);
			m_pScrollerBorder.anchor = eAnchor;
			m_pScrollerBorder.SetDimensions(m_pScrollableMenuConfig.Size_ScrollerBorder.V2);
			m_pScrollerBorder.SetPositionXY(m_pScrollableMenuConfig.Pos_ScrollerBorder.V2);
		}
		
		public void SetBorderColor(Color color)
		{
			if (m_pScrollerBorder != null)
			{
				m_pScrollerBorder.SetColor(color);
			}
		}
		
		public void HideBorder()
		{
			MTLTK2D.SafeDestroy(ref m_pScrollerBorder);
		}
		
		/// <summary>
		/// Without a fixed capacity, each added entry grows the content length. In clipping mode
		/// the content length stays sized for the fixed capacity.
		/// </summary>
		public void AddEntry(MenuEntry_Base pEntry)
		{
			m_lst_pEntries.Add(pEntry);
			if (m_iFixedCapacity == -1)
			{
				SetCapacity(m_lst_pEntries.Count);
			}
		}
		
		/// <summary>
		/// The content is sized for all iFixedCapacity entries before they exist, and the entries
		/// in view are then created or shown. The callback must append the entry for the given
		/// index to Entries, because HandleContentClipping reads Entries at that index right after
		/// calling it.
		/// </summary>
		public void EnableContentClipping(del_CreateEntry func_CreateEntry, int iFixedCapacity)
		{
			m_func_CreateEntry = func_CreateEntry;
			m_iFixedCapacity = iFixedCapacity;
			SetCapacity(m_iFixedCapacity);
			
			HandleContentClipping(m_func_CreateEntry, iFixedCapacity);
		}
		
		/// <summary>
		/// Existing entries stay as they are. Only lazy creation stops, and the content length
		/// shrinks back to the current entry count.
		/// </summary>
		public void DisableContentClipping()
		{
			m_func_CreateEntry = null;
			m_iFixedCapacity = -1;
			SetCapacity(m_lst_pEntries.Count);
		}
		
		/// <summary>
		/// Only the border, background and entries fade. The masks, blocker and overlay buttons
		/// keep their alpha.
		/// </summary>
		public void SetAlpha(float fAlpha)
		{
			if (m_pScrollerBorder != null)
			{
				m_pScrollerBorder.SetAlpha(fAlpha);
			}
			
			if (m_pScrollerBackground != null)
			{
				m_pScrollerBackground.SetAlpha(fAlpha);
			}
			
			foreach (MenuEntry_Base pEntry in m_lst_pEntries)
			{
				pEntry.SetAlpha(fAlpha);
			}
		}
		
		/// <summary>
		/// Besides locking the scroller, the flag makes OnMove restart any gesture in progress. The
		/// main-axis-only variants below leave the flag untouched.
		/// </summary>
		public void LockScrollMovement()
		{
			m_bIsLocked = true;
			
			if (m_pScroller != null)
			{
				m_pScroller.LockScrollMovement();
			}
		}
		
		public void UnlockScrollMovement()
		{
			m_bIsLocked = false;
			
			if (m_pScroller != null)
			{
				m_pScroller.UnlockScrollMovement();
			}
		}
		
		public void LockScrollMovementInMainAxisOnly()
		{
			if (m_pScroller != null)
			{
				m_pScroller.LockScrollMovementInMainAxisOnly();
			}
		}
		
		public void UnlockScrollMovementInMainAxisOnly()
		{
			if (m_pScroller != null)
			{
				m_pScroller.UnlockScrollMovementInMainAxisOnly();
			}
		}
		
		/// <summary>
		/// Sets the offset to content length minus visible length, never below zero. With content
		/// 900 and visible 300 this gives 600; with content 200 it gives 0.
		/// </summary>
		public void ScrollToEnd()
		{
			m_pScroller.SetScrollOffset(Math.Max(m_pScroller.GetContentLength() - m_pScroller.GetVisibleAreaLength(), 0f));
		}
		
		public float GetScrollOffset()
		{
			if (m_pScroller != null)
			{
				return m_pScroller.GetScrollOffset();
			}
			else
			{
				return 0f;
			}
		}
		
		/// <summary>
		/// Moves the offset to the middle of the visible window. An offset of 100 with a visible
		/// length of 300 gives 250.
		/// </summary>
		public float GetScrollOffsetAtCenter()
		{
			float fScrollOffset = GetScrollOffset();
			fScrollOffset += 0.5f * m_pScroller.GetVisibleAreaLength();
			return fScrollOffset;
		}
		
		/// <summary>
		/// Every entry is assumed to have entry 0's size and spacing. An offset inside an entry
		/// gives a fractional index with a ratio of 0. An offset inside a gap gives the next whole
		/// index and the fraction of that gap crossed. With size 100 and spacing 20, an offset of
		/// 250 gives stride 2, remainder 10, result 2.1. An offset of 350 gives remainder 110,
		/// which is at least 100, so the result is 3 with a ratio of 10/20 = 0.5.
		/// </summary>
		public float ConvertScrollOffsetToIndex(float fScrollOffset, out float fRatioBetweenEntries)
		{
			if (Entries.Count == 0)
			{
				fRatioBetweenEntries = 0;
				return 0;
			}
			
			Vector2 vEntrySize = GetSize_Entry(0);
			Vector2 vEntrySpacing = GetSpacing_BetweenEntries(0);
			
			float fEntrySize = !m_bHorizontal ? vEntrySize.y : vEntrySize.x;
			float fEntrySpacing = !m_bHorizontal ? vEntrySpacing.y : vEntrySpacing.x;
			
			int iIndex = (int)(fScrollOffset / (fEntrySize + fEntrySpacing));
			
			fScrollOffset -= iIndex * (fEntrySize + fEntrySpacing);
			
			// The remainder is always below size plus spacing. So with zero spacing this branch
			// never runs, and the division by spacing cannot be reached.
			if (fScrollOffset >= fEntrySize)
			{
				fScrollOffset -= fEntrySize;
				fRatioBetweenEntries = Mathf.Clamp01(fScrollOffset / fEntrySpacing);
				return iIndex + 1;
			}
			else
			{
				fRatioBetweenEntries = 0;
				return iIndex + fScrollOffset / fEntrySize;
			}
		}
		
		/// <summary>
		/// The inverse of ConvertScrollOffsetToIndex, with the same entry-0 assumption. With size
		/// 100 and spacing 20: index 2.1 with ratio 0 gives 210 + floor(2.1)*20 = 250, and index 3
		/// with ratio 0.5 gives 300 + (3 - 1 + 0.5)*20 = 350, matching the examples above.
		/// </summary>
		public float ConvertIndexToScrollOffset(float fIndex, float fRatioBetweenEntries)
		{
			if (Entries.Count == 0)
			{
				return 0;
			}
			
			Vector2 vEntrySize = GetSize_Entry(0);
			Vector2 vEntrySpacing = GetSpacing_BetweenEntries(0);
			
			float fEntrySize = !m_bHorizontal ? vEntrySize.y : vEntrySize.x;
			float fEntrySpacing = !m_bHorizontal ? vEntrySpacing.y : vEntrySpacing.x;
			
			float fScrollOffset = fEntrySize * fIndex;
			
			if (fRatioBetweenEntries > 0)
			{
				fScrollOffset += (fIndex - 1f + fRatioBetweenEntries) * fEntrySpacing;
			}
			else
			{
				fScrollOffset += Mathf.Floor(fIndex) * fEntrySpacing;
			}
			
			return fScrollOffset;
		}
		
		public float GetOrthogonalRelativeDragOffset()
		{
			if (m_pScroller != null)
			{
				return m_pScroller.GetOrthogonalRelativeDragOffset();
			}
			else
			{
				return 0;
			}
		}
		
		public Vector2 GetTouchScreenPosition()
		{
			if (m_pScroller != null)
			{
				return m_pScroller.backgroundUIItem.Touch.GetPosition();
			}
			else
			{
				return Vector2.zero;
			}
		}
		
		/// <summary>
		/// Reads the scroller without a null check, unlike the neighbouring getters.
		/// </summary>
		public int GetTouchFingerID()
		{
			return m_pScroller.backgroundUIItem.Touch.fingerId;
		}
		
		/// <summary>
		/// Calls the scroller's enable and disable handlers directly. OnMove calls DisableInput and
		/// then EnableInput to restart a gesture while the menu is locked.
		/// </summary>
		public void EnableInput()
		{
			if (m_pScroller != null)
			{
				m_pScroller.OnEnable();
			}
		}
		
		public void DisableInput()
		{
			if (m_pScroller != null)
			{
				m_pScroller.OnDisable();
			}
		}
		
		/// <summary>
		/// Scrolls by the smallest amount that brings the entry fully into the window. The entry's
		/// start is moved into window space by subtracting the current offset. If its far end
		/// passes the visible length, the negative adjustment raises the offset. With visible 300,
		/// a start of 250 and size 100, the offset grows by 50. A start of -30 lowers the offset by
		/// 30. The result is not clamped.
		/// </summary>
		public void SetScrollIndex(int iIndex)
		{
			MenuEntry_Base pEntry = m_lst_pEntries[iIndex];
			float fEntryMin;
			float fEntrySize;
			float fAdjustment;
			
			if (m_pScroller.scrollAxes == ScrollableArea.Axes.XAxis)
			{
				fEntryMin = pEntry.ParentTransform.GetPositionX();
				fEntrySize = m_pScrollableMenuConfig.GetAdjustedEntryBackgroundSize(GetSize_EntryBackground(iIndex)).x;
			}
			else
			{
				fEntryMin = pEntry.ParentTransform.GetPositionY();
				fEntrySize = m_pScrollableMenuConfig.GetAdjustedEntryBackgroundSize(GetSize_EntryBackground(iIndex)).y;
			}
			
			fEntryMin -= GetScrollOffset();
			fAdjustment = 0f;
			
			if (fEntryMin + fEntrySize > m_pScroller.GetVisibleAreaLength())
			{
				fAdjustment = m_pScroller.GetVisibleAreaLength() - (fEntryMin + fEntrySize);
			}
			else if (fEntryMin < 0)
			{
				fAdjustment = -fEntryMin;
			}
			
			m_pScroller.SetScrollOffset(GetScrollOffset() - fAdjustment);
		}
		
		/// <summary>
		/// Like SetScrollIndex, but the caller supplies the entry's start and size, and half the
		/// visible length serves as the far bound. The resulting offset goes through
		/// SetClampedScrollOffset.
		/// </summary>
		public void SetScrollIndex_Centered(int iIndex, float fEntryMin, float fEntrySize)
		{
			float fAdjustment = 0f;
			
			if (fEntryMin + fEntrySize > m_pScroller.GetVisibleAreaLength() * 0.5f)
			{
				fAdjustment = m_pScroller.GetVisibleAreaLength() * 0.5f - (fEntryMin + fEntrySize);
			}
			else if (fEntryMin < 0)
			{
				fAdjustment = -fEntryMin;
			}
			
			SetClampedScrollOffset(GetScrollOffset() - fAdjustment);
		}
		
		/// <summary>
		/// Clamps the offset to [0, content length minus collider size along the scroll axis]. The
		/// zero floor is applied last, so content of 250 in a 300 collider always yields 0. With
		/// clipping on, visibility is then refreshed for the new offset.
		/// </summary>
		public void SetClampedScrollOffset(float fScrollOffset)
		{
			if (m_pScroller.scrollAxes == ScrollableArea.Axes.XAxis)
			{
				fScrollOffset = Mathf.Min(m_pScroller.GetContentLength() - m_pScroller.GetColliderSize().x,
					fScrollOffset);
			}
			else
			{
				fScrollOffset = Mathf.Min(m_pScroller.GetContentLength() - m_pScroller.GetColliderSize().y,
					fScrollOffset);
			}
			
			fScrollOffset = Mathf.Max(0, fScrollOffset);

			m_pScroller.SetScrollOffset(fScrollOffset);

			if (m_func_CreateEntry != null)
			{
				HandleContentClipping(m_func_CreateEntry, m_iFixedCapacity);
			}
		}
		
		public int GetEntryIndexFromScreenPosition(Vector2 vScreenPosition, bool bForceRectSearch = false)
		{
			return GetEntryIndex(vScreenPosition, bForceRectSearch);
		}
		
		/// <summary>
		/// These only queue the change. Update applies the queue once no entry is animating.
		/// </summary>
		public void DynamicRemoveEntry(int iIndex)
		{
			m_lst_iIndex_to_bAdd.Add(new Tuple<int, bool>(iIndex, false));
		}
		public void DynamicInsertEntry(int iIndex)
		{
			m_lst_iIndex_to_bAdd.Add(new Tuple<int, bool>(iIndex, true));
		}
		
		/// <summary>
		/// Every entry is updated each frame. The check only records whether at least one of them
		/// is animating.
		/// </summary>
		public void Update(float fDeltaTime)
		{
			bool bAnimating = false;
			int iEntryCount = m_lst_pEntries.Count;
			for (int iEntryIndex = 0; iEntryIndex < iEntryCount; ++iEntryIndex)
			{
				MenuEntry_Base pEntry = m_lst_pEntries[iEntryIndex];
				pEntry.Update(fDeltaTime);
				
				if (!bAnimating)
				{
					bAnimating = pEntry.Animating;
				}
			}
			
			// Queued list changes wait until animations end, so an insert or removal never starts
			// while entries are still moving.
			if (!bAnimating)
			{
				AllowScrollerTouch();
				
				if (m_lst_iIndex_to_bAdd.Count > 0)
				{
					UpdateEntryList();
				}
			}
			else
			{
				BlockScrollerTouch();
			}
		}

		// Can determine whether the entry was not closed cut
		public bool IsEntryFullyVisible(int iIndex)
		{
			// Uses RootTransform, whereas SetScrollIndex uses ParentTransform. Both comparisons
			// are strict, so an entry starting exactly at 0 or ending exactly at the visible
			// length is reported as not fully visible.
			MenuEntry_Base pEntry = m_lst_pEntries[iIndex];
			float fEntryMin;
			float fEntrySize;

			if (m_pScroller.scrollAxes == ScrollableArea.Axes.XAxis)
			{
				fEntryMin = pEntry.RootTransform.GetPositionX();
				fEntrySize = m_pScrollableMenuConfig.GetAdjustedEntryBackgroundSize(GetSize_EntryBackground(iIndex)).x;
			}
			else
			{
				fEntryMin = pEntry.RootTransform.GetPositionY();
				fEntrySize = m_pScrollableMenuConfig.GetAdjustedEntryBackgroundSize(GetSize_EntryBackground(iIndex)).y;
			}

			fEntryMin -= GetScrollOffset();

			if (fEntryMin > 0f && (fEntryMin + fEntrySize) < m_pScroller.GetVisibleAreaLength())
			{
				return true;
			}
			return false;
		}
		
		/// <summary>
		/// The getters below return config values for every index. A subclass with varying sizes
		/// must also return false here, because the uniform paths in SetCapacity, GetEntryIndex and
		/// GetEntryClippingData read the config directly instead of calling the getters.
		/// </summary>
		public virtual bool HasUniformEntriesAndSpacing()
		{
			return true;
		}
		
		public virtual Vector2 GetSize_Entry(int iEntryIndex)
		{
			return m_pScrollableMenuConfig.Size_Entry.V2;
		}
		
		public virtual Vector2 GetSize_EntryBackground(int iEntryIndex)
		{
			return m_pScrollableMenuConfig.Size_EntryBackground.V2;
		}
		
		public virtual Vector2 GetSpacing_BetweenEntries(int iEntryIndex_BeforeSpacing)
		{
			return m_pScrollableMenuConfig.Spacing_BetweenEntries.V2;
		}
		
		public void UpdateMaskDepthForRelativeObjects()
		{
			m_pMask_LeftOrTop.SetLocalDepth(-1f);
			m_pMask_RightOrBottom.SetLocalDepth(-1f);
		}
		
		/// <summary>
		/// Applies the layer to every piece that currently exists, including the blocker and
		/// overlay buttons. The scroller object itself is not changed here.
		/// </summary>
		public void SetLayer(int iRenderLayer)
		{
			if (m_pScrollerBorder != null)
			{
				m_pScrollerBorder.SetLayer(iRenderLayer);
			}

			if (m_pScrollerBackground != null)
			{
				m_pScrollerBackground.SetLayer(iRenderLayer);
			}

			if (m_pDisabledScrollerTouchBlocker != null)
			{
				m_pDisabledScrollerTouchBlocker.SetLayer(iRenderLayer);
			}
			
			if (m_pMask_LeftOrTop != null)
			{
				m_pMask_LeftOrTop.SetLayer(iRenderLayer);
			}
			
			if (m_pMask_RightOrBottom != null)
			{
				m_pMask_RightOrBottom.SetLayer(iRenderLayer);
			}
			
			if (m_pButton_OverMask_LeftOrTop != null)
			{
				m_pButton_OverMask_LeftOrTop.SetLayer(iRenderLayer);
			}
			
			if (m_pButton_OverMask_RightOrBottom != null)
			{
				m_pButton_OverMask_RightOrBottom.SetLayer(iRenderLayer);
			}
			
			foreach (MenuEntry_Base pEntry in m_lst_pEntries)
			{
				pEntry.SetRenderLayer(iRenderLayer);
			}
		}
		
		/// <summary>
		/// Returns false before Create.
		/// </summary>
		public bool HasDraggedTooFarToAllowClick()
		{
			return m_pScroller != null && m_pScroller.HasDraggedTooFarToAllowClick();
		}
		
		#endregion
		
		#region Private Methods
		/// <summary>
		/// m_iLastEntryPressed is refreshed on every down, so a later move or up only notifies the
		/// entry that this touch started on.
		/// </summary>
		private void OnDown(Vector2 vTouchPos)
		{
			TouchableView.DisableTouchesForFingerIDForCurrentFrameForAllViews(m_pScroller.backgroundUIItem.Touch.fingerId);
			int iResult = GetEntryIndex(vTouchPos);
			if (iResult < m_lst_pEntries.Count && iResult >= 0)
			{
				m_iLastEntryPressed = iResult;
				m_lst_pEntries[m_iLastEntryPressed].Notify_Press();
				
				if (m_action_onDown != null)
				{
					m_action_onDown(iResult);
				}
			}
			else
			{
				m_iLastEntryPressed = -1;
			}
		}
		
		private void OnClick(Vector2 vTouchPos)
		{
			int iResult = GetEntryIndex(vTouchPos);
			// The range check matters because GetEntryIndex's single-lane path returns the stride
			// without checking it against the entry count.
			if (iResult < m_lst_pEntries.Count && iResult >= 0)
			{
				if (m_action_onClick_Entry != null)
				{
					m_action_onClick_Entry(iResult);
				}
			}
		}
		
		/// <summary>
		/// The pressed entry is told about a move only when the user drives it, not during
		/// scroller-driven motion. Clipping is refreshed and onMove is called only while the touch
		/// lies over a valid entry.
		/// </summary>
		private void OnMove(Vector2 vTouchPos, bool bUserControlled)
		{
			if (bUserControlled && m_iLastEntryPressed < m_lst_pEntries.Count && m_iLastEntryPressed >= 0)
			{
				m_lst_pEntries[m_iLastEntryPressed].Notify_Move();
			}
			
			if (m_bIsLocked)
			{
				// Reset the gesture
				DisableInput();
				EnableInput();
			}
			else
			{
				int iResult = GetEntryIndex(vTouchPos);
				if (iResult < m_lst_pEntries.Count && iResult >= 0)
				{
					if (m_func_CreateEntry != null)
					{
						HandleContentClipping(m_func_CreateEntry, m_iFixedCapacity);
					}
					
					if (m_action_onMove != null)
					{
						m_action_onMove(iResult, bUserControlled);
					}
				}
			}
		}
		
		/// <summary>
		/// The pressed entry is always released first. onUp then receives the entry under the
		/// finger, or -1 if there is none.
		/// </summary>
		private void OnUp(Vector2 vTouchPos)
		{
			if (m_iLastEntryPressed < m_lst_pEntries.Count && m_iLastEntryPressed >= 0)
			{
				m_lst_pEntries[m_iLastEntryPressed].Notify_Release();
			}
			
			int iResult = GetEntryIndex(vTouchPos);
			if (iResult < m_lst_pEntries.Count && iResult >= 0)
			{
				if (m_action_onUp != null)
				{
					m_action_onUp(iResult);
				}
			}
			else if (m_action_onUp != null)
			{
				m_action_onUp(-1);
			}
		}
		
		/// <summary>
		/// Turns a touch into content space: it subtracts the border position, outside thickness,
		/// inside margin and the grandparent's local position, then adds the scroll offset along
		/// the scroll axis. Uniform lists pick a stride by dividing by the step. Otherwise every
		/// entry is tested in order and the first hit wins.
		/// </summary>
		private int GetEntryIndex(Vector2 vTouchPos, bool bForceRectSearch = false)
		{
			Vector2 vScrolledMenuTranslation = vTouchPos -
					m_pScrollableMenuConfig.Pos_ScrollerBorder.V2 -
					m_pScrollableMenuConfig.Size_OutsideBorderThickness.V2 -
					m_pScrollableMenuConfig.Size_InsideBorderMargin.V2 -
					m_pGameObject_Parent.transform.parent.GetLocalPositionXY();
			
			if (m_pScroller.scrollAxes == ScrollableArea.Axes.XAxis)
			{
				vScrolledMenuTranslation.x += m_pScroller.GetScrollOffset();
			}
			else
			{
				vScrolledMenuTranslation.y += m_pScroller.GetScrollOffset();
			}
			
			if (!bForceRectSearch && HasUniformEntriesAndSpacing())
			{
				float fStep;
				int iStrideAboveVisibleArea;
				if (m_pScroller.scrollAxes == ScrollableArea.Axes.XAxis)
				{
					Vector2 v2StepEntries = m_pScrollableMenuConfig.Step_EntriesV2;
					fStep = v2StepEntries.x;
					iStrideAboveVisibleArea = (int)(vScrolledMenuTranslation.x / fStep);
				}
				else
				{
					fStep = m_pScrollableMenuConfig.Step_EntriesV2.y;
					iStrideAboveVisibleArea = (int)(vScrolledMenuTranslation.y / fStep);
				}
				
				// Assuming uniform rows or columns
				int iRowsOrColumns = GetNumRowsOrColumns();
				// With one lane the stride is the index itself and is not range-checked. Callers
				// compare it against the entry count.
				if (iRowsOrColumns == 1)
				{
					return iStrideAboveVisibleArea;
				}
				else
				{
					int iTotalRowsOrColumns = m_lst_pEntries.Count;
					iTotalRowsOrColumns /= iRowsOrColumns;
					if (iTotalRowsOrColumns == 0 ||
						iTotalRowsOrColumns % iRowsOrColumns != 0)
					{
						++iTotalRowsOrColumns;
					}
					
					// Check consecutive columns
					if (iStrideAboveVisibleArea >= 0 && iStrideAboveVisibleArea <= iTotalRowsOrColumns)
					{
						int iStrideIndex_Min = iStrideAboveVisibleArea * iRowsOrColumns;
						int iStrideIndex_Max = iStrideIndex_Min + iRowsOrColumns;
						for (int iEntryIndex = iStrideAboveVisibleArea * iRowsOrColumns;
							iEntryIndex < iStrideIndex_Max && iEntryIndex < m_lst_pEntries.Count;
							++iEntryIndex)
						{
							// The inside margin is added back because IsTouchInEntry expects a
							// position measured from inside the border, before the margin is
							// removed.
							if (m_lst_pEntries[iEntryIndex].IsTouchInEntry
								(vScrolledMenuTranslation + m_pScrollableMenuConfig.Size_InsideBorderMargin.V2))
							{
								return iEntryIndex;
							}
						}
					}
					return -1;
				}
			}
			else // Non-uniform rows or columns - linear search
			{
				for (int iEntryIndex = 0; iEntryIndex < m_lst_pEntries.Count; ++iEntryIndex)
				{
					if (m_lst_pEntries[iEntryIndex].IsTouchInEntry(vScrolledMenuTranslation + m_pScrollableMenuConfig.Size_InsideBorderMargin.V2))
					{
						return iEntryIndex;
					}
				}
				return -1;
			}
		}

		/// <summary>
		/// The content length is twice the inside margin plus the lanes along the scroll axis. With
		/// capacity 7 and 3 lanes, iEntries is ceil(7/3) = 3. With size 100, spacing 20 and margin
		/// 10, that gives 20 + 300 + 2*20 = 360.
		/// </summary>
		private void SetCapacity(int iCapacity)
		{
			int iRowsOrColumns = GetNumRowsOrColumns();
			int iEntries = Mathf.CeilToInt((float)iCapacity / (float)iRowsOrColumns);
			float fContentLength = m_pScroller.scrollAxes == ScrollableArea.Axes.YAxis ? 2f * m_pScrollableMenuConfig.Size_InsideBorderMargin.V2.y
				: 2f * m_pScrollableMenuConfig.Size_InsideBorderMargin.V2.x;
			
			if (HasUniformEntriesAndSpacing())
			{
				if (m_pScroller.scrollAxes == ScrollableArea.Axes.XAxis)
				{
					fContentLength += m_pScrollableMenuConfig.Size_Entry.V2.x * (float)iEntries + m_pScrollableMenuConfig.Spacing_BetweenEntries.V2.x * ((float)iEntries - 1f);
				}
				else
				{
					fContentLength += m_pScrollableMenuConfig.Size_Entry.V2.y * (float)iEntries + m_pScrollableMenuConfig.Spacing_BetweenEntries.V2.y * ((float)iEntries - 1f);
				}
			}
			else
			{
				// For non-uniform entries, each lane sums size plus spacing over the entries that
				// fall in it. The longest lane wins and its trailing spacing is removed. For
				// example, a lane with sizes 100 and 80, each with spacing 20, totals 240, which
				// becomes 220.
				List<float> lst_fSums = new List<float>();
				lst_fSums.ExpandToSize(iRowsOrColumns);
				List<float> lst_fLastSpacingForRow = new List<float>();
				lst_fLastSpacingForRow.ExpandToSize(iRowsOrColumns);
				
				for (int iEntryIndex = 0; iEntryIndex < iCapacity; iEntryIndex += iRowsOrColumns)
				{
					for (int iSubRowOrColumnIndex = 0; iSubRowOrColumnIndex < iRowsOrColumns; ++iSubRowOrColumnIndex)
					{
						int iIndex = iEntryIndex + iSubRowOrColumnIndex;
						
						if (iIndex < iCapacity)
						{
							float fEntrySize;
							if (m_pScroller.scrollAxes == ScrollableArea.Axes.XAxis)
							{
								fEntrySize = GetSize_Entry(iIndex).x;
							}
							else
							{
								fEntrySize = GetSize_Entry(iIndex).y;
							}
							lst_fSums[iSubRowOrColumnIndex] += fEntrySize;
							
							float fSpacing;
							if (m_pScroller.scrollAxes == ScrollableArea.Axes.XAxis)
							{
								fSpacing = GetSpacing_BetweenEntries(iIndex).x;
							}
							else
							{
								fSpacing = GetSpacing_BetweenEntries(iIndex).y;
							}
							lst_fSums[iSubRowOrColumnIndex] += fSpacing;
							lst_fLastSpacingForRow[iSubRowOrColumnIndex] = fSpacing;
						}
					}
				}
				
				float fMaxContentLength = 0f;
				int iMaxIndex = 0;
				
				for (int iRowOrColumnIndex = 0; iRowOrColumnIndex < lst_fSums.Count; ++iRowOrColumnIndex)
				{
					float fRowOrColumnLength = lst_fSums[iRowOrColumnIndex];
					if (fRowOrColumnLength > fMaxContentLength)
					{
						fMaxContentLength = fRowOrColumnLength;
						iMaxIndex = iRowOrColumnIndex;
					}
				}
				
				fMaxContentLength -= lst_fLastSpacingForRow[iMaxIndex];
				
				fContentLength += fMaxContentLength;
			}
			
			// A non-zero far-mask offset changes the length along the axis. An offset of -15
			// lengthens the content by 15.
			Vector2 vMaskOffset = m_pScrollableMenuConfig.MaskOffset_RightOrBottom.V2;
			if (vMaskOffset != Vector2.zero)
			{				
				if (m_pScroller.scrollAxes == ScrollableArea.Axes.XAxis)
				{
					fContentLength -= vMaskOffset.x;
				}
				else
				{
					fContentLength -= vMaskOffset.y;
				}
			}
			
			m_pScroller.SetContentLength(fContentLength);
		}
		
		/// <summary>
		/// Walks all iNumTotalEntries positions and tracks the current stride's start and end in
		/// window space. An entry is shown while it overlaps the window widened by one entry size
		/// before and one size plus one spacing after. That window is computed once from entry 0's
		/// data.
		/// </summary>
		private void HandleContentClipping(del_CreateEntry func_CreateEntry, int iNumTotalEntries)
		{
			float fEntrySize;
			float fEntrySpacing;
			
			float fMinBound;
			float fMaxBound;
			
			float fFirstEntryMin;
			float fFirstEntryMax;
			
			GetEntryClippingData(0, out fEntrySize, out fEntrySpacing, out fMinBound, out fMaxBound, out fFirstEntryMin, out fFirstEntryMax);
			
			float fEntryClippingMin = -fEntrySize;
			float fEntryClippingMax = fMaxBound + fEntrySpacing + fEntrySize;
			
			int iRowsOrColumns = GetNumRowsOrColumns();
			
			for (int iEntryIndex = 0; iEntryIndex < iNumTotalEntries; ++iEntryIndex)
			{
				if (!HasUniformEntriesAndSpacing())
				{
					float fUnusedMinBound;
					float fUnusedMaxBound;
					float fUnusedFirstEntryMin;
					float fUnusedFirstEntryMax;
					
					GetEntryClippingData(iEntryIndex, out fEntrySize, out fEntrySpacing, out fUnusedMinBound, out fUnusedMaxBound, out fUnusedFirstEntryMin, out fUnusedFirstEntryMax);
				}
				
				// An entry already scrolled past is still created if missing, then hidden. This
				// keeps Entries contiguous, so later indices line up with list positions.
				if (fFirstEntryMin < fEntryClippingMin && iEntryIndex >= Entries.Count)
				{
					func_CreateEntry(this, iEntryIndex);
					Entries[iEntryIndex].Hide();
				}
				else if (fFirstEntryMin < fEntryClippingMax &&
					fFirstEntryMax > fEntryClippingMin)
				{
					if (iEntryIndex >= Entries.Count)
					{
						func_CreateEntry(this, iEntryIndex);
					}
					else
					{
						Entries[iEntryIndex].Show();
					}
				}
				else if (iEntryIndex < Entries.Count)
				{
					Entries[iEntryIndex].Hide();
				}
				
				// The position advances only after a full stride of entries. With size 100,
				// spacing 20 and offset 250, entry 0 spans -230 to -130, entry 2 spans 10 to 110,
				// and entry 5 (370 to 470) is still shown because the window's far edge is 420.
				if (iRowsOrColumns == 1 || (iEntryIndex + 1) % iRowsOrColumns == 0)
				{
					fFirstEntryMin = fFirstEntryMax + fEntrySpacing;
					fFirstEntryMax = fFirstEntryMin + fEntrySize;
				}
			}
		}

		/// <summary>
		/// fMinBound is always 0 and fMaxBound is the border size along the axis. The first entry
		/// begins one spacing into the content, shifted back by the current scroll offset.
		/// </summary>
		private void GetEntryClippingData(int iEntryIndex, out float fEntrySize, out float fEntrySpacing, out float fMinBound, out float fMaxBound, out float fFirstEntryMin, out float fFirstEntryMax)
		{
			if (m_pScroller.scrollAxes == ScrollableArea.Axes.XAxis)
			{
				if (HasUniformEntriesAndSpacing())
				{
					fEntrySize = ScrollableMenuConfig.Size_Entry.V2.x;
					fEntrySpacing = ScrollableMenuConfig.Spacing_BetweenEntries.V2.x;
				}
				else
				{
					fEntrySize = GetSize_Entry(iEntryIndex).x;
					fEntrySpacing = GetSpacing_BetweenEntries(iEntryIndex).x;
				}
				fMaxBound = ScrollableMenuConfig.Size_ScrollerBorder.V2.x;
			}
			else
			{
				if (HasUniformEntriesAndSpacing())
				{
					fEntrySize = ScrollableMenuConfig.Size_Entry.V2.y;				// Entry sizes are uniform
					fEntrySpacing = ScrollableMenuConfig.Spacing_BetweenEntries.V2.y;				// Entry spacing uniform
				}
				else
				{
					fEntrySize = GetSize_Entry(iEntryIndex).y;
					fEntrySpacing = GetSpacing_BetweenEntries(iEntryIndex).y;
				}
				fMaxBound = ScrollableMenuConfig.Size_ScrollerBorder.V2.y;
			}
			
			fMinBound = 0;
			fFirstEntryMin = fEntrySpacing - GetScrollOffset();
			fFirstEntryMax = fFirstEntryMin + fEntrySize;
		}
		
		/// <summary>
		/// The queue is copied and cleared before anything is applied, so changes queued by entry
		/// callbacks wait for a later pass. Sorting is by index only; List.Sort is not stable, so
		/// two changes at the same index may run in either order. Each index refers to the list as
		/// already changed by the earlier operations.
		/// </summary>
		private void UpdateEntryList()
		{
			List<Tuple<int, bool>> lst_iIndex_to_bAdd_Temp = new List<Tuple<int, bool>>(m_lst_iIndex_to_bAdd);
			m_lst_iIndex_to_bAdd.Clear();
			
			lst_iIndex_to_bAdd_Temp.Sort(
				delegate(Tuple<int, bool> x, Tuple<int, bool> y) {
				return x.Item1.CompareTo(y.Item1);
			});
			
			float fOriginalScrollOffset = GetScrollOffset();
			
			int iEntryCount = lst_iIndex_to_bAdd_Temp.Count;
			for (int iEntryIndex = 0; iEntryIndex < iEntryCount; ++iEntryIndex)
			{
				int iIndex = lst_iIndex_to_bAdd_Temp[iEntryIndex].Item1;
				bool bAdd = lst_iIndex_to_bAdd_Temp[iEntryIndex].Item2;
				int iIndexForAnimation;
				if (bAdd)
				{
					InsertEntry(iIndex);
					iIndexForAnimation = iIndex + 1;
				}
				else
				{
					RemoveEntry(iIndex);
					iIndexForAnimation = iIndex;
				}
				
				// Entries after the changed slot animate their shift. On an insert this starts
				// after the new entry, which gets its own insert animation.
				for (int iAnimationEntryIndex = iIndexForAnimation; iAnimationEntryIndex < m_lst_pEntries.Count; ++iAnimationEntryIndex)
				{
					m_lst_pEntries[iAnimationEntryIndex].AnimateEntryForListChange(bAdd);
				}
				if (bAdd && iIndex < m_lst_pEntries.Count)
				{
					m_lst_pEntries[iIndex].AnimateEntryForInsert();
				}
			}
			
			// The content length is recomputed and the previous offset restored within the new
			// bounds. In clipping mode, InsertEntry and RemoveEntry have already adjusted the
			// fixed capacity, and visibility is refreshed afterwards.
			if (m_iFixedCapacity == -1)
			{
				SetCapacity(m_lst_pEntries.Count);
				SetClampedScrollOffset(fOriginalScrollOffset);
			}
			else
			{
				SetCapacity(m_iFixedCapacity);
				SetClampedScrollOffset(fOriginalScrollOffset);
				HandleContentClipping(m_func_CreateEntry, m_iFixedCapacity);
			}
		}
		
		/// <summary>
		/// Needs the dynamic-create callback passed to Create. An index equal to the count appends.
		/// The fixed capacity grows by one on every call.
		/// </summary>
		private void InsertEntry(int iIndex)
		{
			if (iIndex <= m_lst_pEntries.Count)
			{
				m_lst_pEntries.Insert(iIndex, m_func_DynamicCreateEntry(this, iIndex));
				m_lst_pEntries[iIndex].SetPosition(iIndex);
			}
			
			if (m_iFixedCapacity != -1)
			{
				++m_iFixedCapacity;
			}
		}

		/// <summary>
		/// The entry is destroyed before it is removed from the list. The fixed capacity drops by
		/// one on every call.
		/// </summary>
		public void RemoveEntry(int iIndex)
		{
			if (iIndex < m_lst_pEntries.Count)
			{
				MenuEntry_Base pEntry = m_lst_pEntries[iIndex];
				RALREVANEngine.SafeDestroy(ref pEntry);
				m_lst_pEntries.RemoveAt(iIndex);
			}
			
			if (m_iFixedCapacity != -1)
			{
				--m_iFixedCapacity;
			}
		}
		
		private void BlockScrollerTouch()
		{
			m_pDisabledScrollerTouchBlocker.Show();
		}
		
		private void AllowScrollerTouch()
		{
			m_pDisabledScrollerTouchBlocker.Hide();
		}
		
		/// <summary>
		/// A config without NumRowsOrColumns is treated as a single lane.
		/// </summary>
		int GetNumRowsOrColumns()
		{
			return m_pScrollableMenuConfig.NumRowsOrColumns == null ? 1 : m_pScrollableMenuConfig.NumRowsOrColumns.Int;
		}
		
		#endregion
	}
}
