/*
 * Builds one menu entry as a chain of four GameObjects (outer root, scale node, position-offset
 * node, inner content parent) under a menu's parent object, places it by view index from the
 * scrollable menu config, and attaches its background, highlight border, texts, rectangles,
 * sprites and resource display to the inner parent. Backgrounds are kept per input state in
 * dictionaries, and RefreshBackground rebuilds the background sprite whenever the state or those
 * tables change after Create has set m_bInitialized. Update moves the entry during list-change
 * slides, ends the hidden insert animation, and drives bounce and pulse motion for transforms
 * registered through StartAnimateView. Create must run before any member that touches the
 * GameObjects, and Destroy releases the children before the four GameObjects, innermost first.
 */
using UnityEngine;
using System.Collections.Generic;
using System;


namespace RALREVAN.TK2D
{
	/// <summary>
	/// A basic entry for all Menu instances. More advanced entry types should subclass from this one.
	/// </summary>
	public class MenuEntry_Base : View
	{
		/// <summary>
		/// Input state of the entry; it selects which background asset, borders and color
		/// RefreshBackground uses.
		/// </summary>
		public enum State
		{
			/// <summary>
			/// ALL is only a selector for the setters, which expand it to the four real states; the
			/// state tables never hold it as a key.
			/// </summary>
			ALL					=	-1,
			Normal				=	0,
			Pressed				=	1,
			Moving				=	2,
			Disabled			=	3
		}
		
		/// <summary>
		/// Per-part local depth slots; ResolveLocalSpriteDepth turns a slot into the int depth
		/// passed when parts are created.
		/// </summary>
		public enum LocalSpriteDepth
		{
			UNSPECIFIED			=	-1,
			Text				=	0,
			Text_Outline		=	1,
			Button				=	2,
			Content				=	3,
			Border_Highlight	=	4,
			Rectangle_Front		=	5,
			Rectangle_Mid		=	6,
			Rectangle_Back		=	7,
			Background			=	8,
			COUNT				=	9,
			
			/// <summary>
			/// With COUNT at 9, LAST is 8, the same value as Background.
			/// </summary>
			LAST				=	(COUNT - 1)
		}
		
		/// <summary>
		/// Running phase and start point for one animated transform, read and advanced each frame
		/// by Update.
		/// </summary>
		protected class EntryViewAnimationData
		{
		   	public float			SinInputForBounce; // radians
		   	public Vector2			StartPosition;
		   	public float			SinInputForPulse; // radians
		   	public JSON_AssetMap_TK2D.JSON_ViewAnimationConfig	Config;
		   	
		   	/// <summary>
		   	/// Bounce gets a random starting phase so several bouncing views don't move in step;
		   	/// pulse starts at phase 0. A disabled effect keeps its phase at the default 0.
		   	/// </summary>
		   	public EntryViewAnimationData(JSON_AssetMap_TK2D.JSON_ViewAnimationConfig pConfig, Vector2 vStartPosition)
		   	{
				Config				=	pConfig;
				
				StartPosition		=	vStartPosition;
				
				// For time added to the bounce sin wave, start at a random point on the sin wave
				if (Config.Time_Bounce > 0 && Config.Offset_Bounce != null)
				{
					SinInputForBounce	=	RALREVAN.Util.Math.GetRandomValueInRange(0, Mathf.PI * 2.0f);
				}
				
				// For time added to the pulse sin wave, always start at 0
				if (Config.Time_Pulse > 0)
				{
					SinInputForPulse	=	0;
				}
		   	}
		}
		
		// Parent of all in-game visuals.
		// It probably won't have a position of (0, 0) as 
		// a menu's entries may be scrollable.
		private GameObject								m_pGameObject_Root;
		
		// Parent the "root" object, that can be used
		// to scale this entry.
		private GameObject								m_pGameObject_Parent;
		
		// Parent to the Scale object that always remains 
		// at (0, 0), so it is always safe to scale around
		// (0, 0) and have the object juice be consistent.
		private GameObject								m_pGameObject_Scale;
		
		// Parent to the "scale origin" object used to position
		// Scale, allowing to customize the origin point, from 
		// which the scale occurs, without affecting Scale's local
		// position or forcing the setter to compensate manually.
		private GameObject								m_pGameObject_PositionOffset;
		
		// The entry's background
		// (big sliced sprite).
		private tk2dSlicedSprite						m_pSprite_Background;
		
		// Sliced sprite shown around the 
		// entry's border when highlighted
		private tk2dSlicedSprite						m_pSprite_Border_Highlight;
		
		/// <summary>
		/// Text labels keyed by the caller's ID; SetText creates them once and later calls only
		/// change their string.
		/// </summary>
		private Dictionary<string, RALREVANText>				m_dct_strID_to_pText	=	new Dictionary<string, RALREVANText>();
		
		/// <summary>
		/// Rectangles keyed by handle ID; CreateRectangle uses Add, so an ID must be freed with
		/// DestroyRectangle before reuse.
		/// </summary>
		private Dictionary<string, Rectangle>			m_dct_strHandleID_to_pRectangle	=	new Dictionary<string, Rectangle>();
		
		// All sprites displayed in entry
		private Dictionary<JSON_AssetMap_TK2D.JSON_SpriteConfig, tk2dSprite>	m_dct_pConfig_to_pSprite	=	new Dictionary<JSON_AssetMap_TK2D.JSON_SpriteConfig, tk2dSprite>();
		/// <summary>
		/// The three per-state tables are filled together by the setters; RefreshBackground reads
		/// borders and color with the indexer whenever an asset exists for the current state.
		/// </summary>
		private Dictionary<State, string>											m_dct_eState_to_strBackgroundAsset		=	new Dictionary<State, string>();
		private Dictionary<State, ScreenNineGridBorders>							m_dct_eState_to_lst_fBackgroundBorders	=	new Dictionary<State, ScreenNineGridBorders>();
		private Dictionary<State, Color>								m_dct_eState_to_BackgroundColor			=	new Dictionary<State, Color>();
		
		// Resources to give for destroying the entry
		private UIResourceCostList						m_pResourceCostDisplay;
		
		/// <summary>
		/// Null until EnableInputAnimation; press and release only animate once it exists.
		/// </summary>
		private Button									m_pButton_InputAnimation;
		
		// Track whether logic is ready to run
		// Graphics don't actually fully draw until EndDrawing is called
		private bool									m_bInitialized;
		
		// The total Rect for the entry -- used for input hit testing
		private Vector2									m_vEntrySize;
		
		// Entry size before any multi-column adjustment
		private Vector2									m_vEntrySize_Base;
		
		// Where the entry sits in the menu
		private int										m_iViewIndex;
		
		// Menu config
		private ScrollableMenu							m_pScrollableMenu;
		/// <summary>
		/// Layout source for size, margin, step, spacing, column count and animation time.
		/// </summary>
		private JSON_ScreenPositions_TK2D.JSON_ScrollableMenuConfig	m_pConfig;
		
		/// <summary>
		/// Press, Move and Release change this only when it is not Disabled; SetEnabled is the only
		/// way out of Disabled.
		/// </summary>
		private State									m_eState								=	State.Normal;
		
		// New animations to display when an entry is added
		// or removed from a parent menu's dynamic list of entries.
		private bool									m_bAnimatingForListChange				=	false;
		/// <summary>
		/// Units per second added to the root's position while a list-change slide runs.
		/// </summary>
		private Vector2									m_vAnimationVelocity					=	Vector2.zero;
		
		// Whether the animation is just to fade the entry in
		private bool									m_bAnimatingForInsert					=	false;
		
		/// <summary>
		/// Keyed by transform, so a transform can have only one active animation; Add throws on a
		/// second StartAnimateView.
		/// </summary>
		private Dictionary<Transform, EntryViewAnimationData>							m_dct_pViewTransform_to_pAnimationData	=	new Dictionary<Transform, EntryViewAnimationData>();
		
		/// <summary>
		/// Seconds since the current slide or insert animation began; reset to 0 when it finishes.
		/// </summary>
		private float									m_fAnimationTimer						=	0;
		
		/// <summary>
		/// Subclasses override this to remap depth slots; the base returns the enum value, e.g.
		/// Background gives 8 and Text gives 0.
		/// </summary>
		public virtual int ResolveLocalSpriteDepth(LocalSpriteDepth eLocalSpriteDepth)
		{
			return (int)eLocalSpriteDepth;
		}
		
		/// <summary>
		/// Pressed and Moving count as enabled; only Disabled does not.
		/// </summary>
		public bool Enabled
		{
			get { return m_eState != State.Disabled; }
		}
		
		public Transform RootTransform
		{
			get { return m_pGameObject_Root.transform; }
		}
		
		public Transform ParentTransform
		{
			get { return m_pGameObject_Parent.transform; }
		}
		
		public Transform ScaleTransform
		{
			get { return m_pGameObject_Scale.transform; }
		}
		
		protected JSON_ScreenPositions_TK2D.JSON_ScrollableMenuConfig Config
		{
			get { return m_pConfig; }
		}
		
		/// <summary>
		/// True from AnimateEntryForListChange or AnimateEntryForInsert until Update finishes the
		/// timer.
		/// </summary>
		public bool Animating
		{
			get { return (m_bAnimatingForInsert || m_bAnimatingForListChange); }
		}
		
		protected Vector2 EntrySize
		{
			get { return m_vEntrySize; }
		}
		
		protected int ViewIndex
		{
			get { return m_iViewIndex; }
		}
		
		protected GameObject ParentObject
		{
			get { return m_pGameObject_Parent; }
		}
		
		protected ScrollableMenu EntryScrollableMenu
		{
			get { return m_pScrollableMenu; }
		}
		
		/// <summary>
		/// Creates the GameObject chain, sizes and places the entry, and installs the shared
		/// default background and per-state colors. iDepth_Min sets the root's local depth.
		/// </summary>
		public virtual void Create(ScrollableMenu pScrollableMenu, JSON_ScreenPositions_TK2D.JSON_ScrollableMenuConfig pConfig, GameObject pParentObject, int iViewIndex, int iDepth_Min = 0)
		{	
			m_pScrollableMenu	=	pScrollableMenu;
			m_pConfig			=	pConfig;
			
			m_pGameObject_Root								=	MTLTK2D.Get.CreateEmptyGameObject("Scale Parent", pParentObject);
			m_pGameObject_Root.transform.SetLocalDepth(iDepth_Min);
			
			// Scale is parented to the root and PositionOffset to Scale, so scaling Scale scales
			// everything below it, while the root alone carries the menu position.
			m_pGameObject_Scale								=	MTLTK2D.Get.CreateEmptyGameObject("Scale Parent", m_pGameObject_Root);
			m_pGameObject_Scale.transform.SetPositionXY(0, 0);
			
			m_pGameObject_PositionOffset					=	MTLTK2D.Get.CreateEmptyGameObject("Position Offset", m_pGameObject_Scale);
			m_pGameObject_PositionOffset.transform.SetPositionXY(0, 0);
			
			m_pGameObject_Parent							=	MTLTK2D.Get.CreateEmptyGameObject("Root", m_pGameObject_PositionOffset);
			m_pGameObject_Parent.transform.SetPositionXY(new Vector2(0, 0));
			
			// Non-uniform menus give each index its own background size; otherwise every entry
			// uses the config's single size.
			if (m_pScrollableMenu != null && 
				m_pScrollableMenu.HasUniformEntriesAndSpacing() == false)
			{
				m_vEntrySize	=	Config.GetAdjustedEntryBackgroundSize(m_pScrollableMenu.GetSize_EntryBackground(iViewIndex));
			}
			else
			{
				m_vEntrySize	=	Config.GetAdjustedEntryBackgroundSize();
			}
			// Kept so SetPosition can recompute the column split from the full size each time
			// instead of dividing an already divided size.
			m_vEntrySize_Base	=	m_vEntrySize;
			
			((RectTransform)m_pGameObject_Parent.transform).SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, m_vEntrySize.x);
			((RectTransform)m_pGameObject_Parent.transform).SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, m_vEntrySize.y);
			
			// Runs before the background is built because it may shrink m_vEntrySize for
			// multi-column layouts, and RefreshBackground sizes the sprite from m_vEntrySize.
			SetPosition(iViewIndex);
					
			// m_bInitialized is still false here, so these setters only fill the tables; the
			// single RefreshBackground below builds the sprite once.
			SetBackgroundAsset(JSONData.Get.AssetMap_TK2D.Shared.Background, JSONData.Get.AssetMap_TK2D.Shared.Borders_Buttons, State.ALL);
			
			SetBackgroundColor(JSONData.Get.AssetMap_TK2D.Shared.Color_MenuEntry.ToColor(), State.Normal);
			SetBackgroundColor(JSONData.Get.AssetMap_TK2D.Shared.Color_MenuEntry_Pressed.ToColor(), State.Pressed);
			SetBackgroundColor(JSONData.Get.AssetMap_TK2D.Shared.Color_MenuEntry_Moving.ToColor(), State.Moving);
			SetBackgroundColor(JSONData.Get.AssetMap_TK2D.Shared.Color_MenuEntry_Disabled.ToColor(), State.Disabled);
			
			m_bInitialized	=	true;
			RefreshBackground();
		}
		
		/// <summary>
		/// Advances the list-change slide and insert timer, then every registered bounce and pulse
		/// animation.
		/// </summary>
		public virtual void Update(float fDeltaTime)
		{
			if (m_bAnimatingForListChange || m_bAnimatingForInsert)
			{
				m_fAnimationTimer	+=	fDeltaTime;
				
				if (m_bAnimatingForListChange)
				{
					// Velocity times elapsed time; over Time_AddRemoveAnimation seconds the root
					// travels one entry size plus spacing.
					m_pGameObject_Root.transform.TranslateXY((m_vAnimationVelocity * fDeltaTime));
				}
				
				// At the end the entry snaps to the exact spot for its new index, so any
				// frame-rate drift in the slide is discarded.
				if (m_fAnimationTimer >= Config.Time_AddRemoveAnimation)
				{
					// Both flags are cleared before Show, because Show does nothing while
					// m_bAnimatingForInsert is true.
					m_bAnimatingForListChange	=	false;
					m_bAnimatingForInsert		=	false;
					
					m_fAnimationTimer			=	0;
					
					SetPosition(m_iViewIndex);
					
					m_vAnimationVelocity		=	Vector2.zero;
					Show();
				}
			}
			
			// Animate animated views for entry
			foreach (KeyValuePair<Transform, EntryViewAnimationData> pair in m_dct_pViewTransform_to_pAnimationData)
			{
				Transform					pViewTransform		=	pair.Key;
				EntryViewAnimationData	pAnimationData		=	pair.Value;
				
				// Vertical bounce
				if (pAnimationData.Config.Time_Bounce > 0 && pAnimationData.Config.Offset_Bounce != null)
				{
					// Phase grows by π every Time_Bounce seconds; |sin| repeats every π, so one
					// bounce takes Time_Bounce seconds. With 0.5 the view bounces twice per
					// second.
					pAnimationData.SinInputForBounce			+=	fDeltaTime * Mathf.PI / pAnimationData.Config.Time_Bounce;
					
					// The offset runs from zero at StartPosition up to the full Offset_Bounce and
					// back, never past it.
					Vector2	vOffset								=	(pAnimationData.Config.Offset_Bounce.V2 * Mathf.Abs(Mathf.Sin(pAnimationData.SinInputForBounce)));
					
					pViewTransform.SetPositionXY(pAnimationData.StartPosition + vOffset);
				}
				
				// Scale pulse
				if (pAnimationData.Config.Time_Pulse > 0)
				{
					Vector2	vScaleBegin		=	Vector2.one;
					float	fScaleEnd		=	pAnimationData.Config.Scale_Pulse;
					
					// Phase grows by π every Time_Pulse seconds, so a full pulse cycle takes twice
					// Time_Pulse.
					pAnimationData.SinInputForPulse	+=	fDeltaTime * Mathf.PI / pAnimationData.Config.Time_Pulse;
					
					// Starting at phase 0, the factor is 0.5, reaches 1 after Time_Pulse/2 seconds
					// and 0 after 3·Time_Pulse/2, blending between scale 1 and Scale_Pulse.
					float	fInterpolator	=	(Mathf.Sin(pAnimationData.SinInputForPulse) + 1.0f) / 2.0f; // Turn sine wave into 0 to 1
					Vector2	vScaleBounce	=	RALREVAN.Util.Math.GetInterpolatedVectorPosition(vScaleBegin, new Vector2(fScaleEnd, fScaleEnd), fInterpolator);
					
					pViewTransform.SetScaleXY(vScaleBounce);
				}
			}
		}
		
		public void SetGlobalDepth(float fGlobalDepth)
		{
			m_pGameObject_Root.transform.SetGlobalDepth(fGlobalDepth);
		}
		
		public float GetGlobalDepth()
		{
			return m_pGameObject_Root.transform.GetGlobalDepth();
		}
		
		/// <summary>
		/// Stores asset and borders for one state or, with ALL, for all four. Before Create
		/// finishes, the change is only stored; afterwards the background is rebuilt at once. A
		/// null or empty asset removes the background for that state.
		/// </summary>
		public void SetBackgroundAsset(string strAsset, ScreenNineGridBorders borders = null, State eState = State.ALL)
		{
			if (eState == State.ALL)
			{
				m_dct_eState_to_strBackgroundAsset[State.Normal]	=	strAsset;
				m_dct_eState_to_strBackgroundAsset[State.Pressed]	=	strAsset;
				m_dct_eState_to_strBackgroundAsset[State.Moving]	=	strAsset;
				m_dct_eState_to_strBackgroundAsset[State.Disabled]	=	strAsset;
				
				m_dct_eState_to_lst_fBackgroundBorders[State.Normal]		=	borders;
				m_dct_eState_to_lst_fBackgroundBorders[State.Pressed]		=	borders;
				m_dct_eState_to_lst_fBackgroundBorders[State.Moving]		=	borders;
				m_dct_eState_to_lst_fBackgroundBorders[State.Disabled]		=	borders;
			}
			else
			{
				m_dct_eState_to_strBackgroundAsset[eState]		=	strAsset;
				m_dct_eState_to_lst_fBackgroundBorders[eState]	=	borders;
			}
			
			if (m_bInitialized)
			{
				RefreshBackground();
			}
		}
		
		/// <summary>
		/// Same storage rule as SetBackgroundAsset; Create sets all four colors, so the color
		/// lookup in RefreshBackground always finds one after Create.
		/// </summary>
		public void SetBackgroundColor(Color color, State eState = State.ALL)
		{			
			if (eState == State.ALL)
			{
				m_dct_eState_to_BackgroundColor[State.Normal]	=	color;
				m_dct_eState_to_BackgroundColor[State.Pressed]	=	color;
				m_dct_eState_to_BackgroundColor[State.Moving]	=	color;
				m_dct_eState_to_BackgroundColor[State.Disabled]	=	color;
			}
			else
			{
				m_dct_eState_to_BackgroundColor[eState]			=	color;
			}
			
			if (m_bInitialized)
			{
				RefreshBackground();
			}
		}
       
		/// <summary>
		/// Returns the label for strID, creating it on first use. The config is only read when the
		/// label is created; an existing label keeps its first config and only gets a new string.
		/// </summary>
		public RALREVANText SetText(string strID, RALREVANText.JSON_TextConfig jTextConfig, string strText)
		{
			// A null text config means it should not be visible for this view
			// (Reasoning: The view should not show a title if there is no config for a title to begin with).
			if (jTextConfig == null)
			{
				ClearText(strID);
				
				return null;
			}
			
			// Null text string means it should use the default, which should be from JSON.
			if (strText == null && jTextConfig.TextKey == null)
			{
				ClearText(strID);
				
				return null;
			}
			
			RALREVANText		pTextLabel_Title	=	m_dct_strID_to_pText.TryGetValueOrReturnDefault(strID);
			
			if (pTextLabel_Title == null)
			{
				pTextLabel_Title	=	new RALREVANText(jTextConfig, ResolveLocalSpriteDepth(LocalSpriteDepth.Text), ParentTransform, MTLTK2D.Get.CurrentRenderLayer, strText: strText);
				m_dct_strID_to_pText.Add(strID, pTextLabel_Title);
			}
			else
			{
				// A null string falls back to the config's localized text key, which the check
				// above guarantees is present.
				pTextLabel_Title.SetText(strText ?? jTextConfig.TextKey.LocalizeKey());
			}
			
			return pTextLabel_Title;
		}
		
		/// <summary>
		/// Destroys the label under strID and frees the ID; an unknown ID does nothing.
		/// </summary>
		public void ClearText(string strID)
		{
			RALREVANText		pTextLabel_Title	=	m_dct_strID_to_pText.TryGetValueOrReturnDefault(strID);
			if (pTextLabel_Title != null)
			{
				RALREVANEngine.SafeDestroy(ref pTextLabel_Title);
				m_dct_strID_to_pText.Remove(strID);
			}
		}
		
		public RALREVANText GetText(string strContext)
		{
			return m_dct_strID_to_pText.TryGetValueOrReturnDefault(strContext);
		}
		
		/// <summary>
		/// Adds Loot resource display for a sell entry if needed
		/// </summary>
		public void SetResourceDisplay(ResourceCollection pResourceCollection, JSON_ScreenPositions_TK2D.ScreenPositions_ResourceCostGrid pConfig, TextAnchor eTextAnchor, Color colorText, string strIconContext)
		{
			// Any previous display is destroyed first, so a null collection leaves the entry with
			// none.
			RALREVANEngine.SafeDestroy(ref m_pResourceCostDisplay);
			
			if (pResourceCollection != null)
			{
				m_pResourceCostDisplay	=	new UIResourceCostList(pResourceCollection, pConfig, ResolveLocalSpriteDepth(LocalSpriteDepth.Content), strIconContext, ParentTransform);
			}
		}
		
		/// <summary>
		/// The entry takes the given display as its own: it destroys it on the next replacement or
		/// in Destroy.
		/// </summary>
		public void SetResourceDisplay(UIResourceCostList pResourceCostDisplay)
		{
			RALREVANEngine.SafeDestroy(ref m_pResourceCostDisplay);
			m_pResourceCostDisplay	=	pResourceCostDisplay;
		}
		
		/// <summary>
		/// Only updates values on an existing display; it never creates one.
		/// </summary>
		public void UpdateResourceDisplay(ResourceCollection pResourceCollection)
		{
			// Adjust resource costs if needed
			if (m_pResourceCostDisplay != null && pResourceCollection != null)
			{
				m_pResourceCostDisplay.UpdateValues(pResourceCollection);
			}
		}
		
		/// <summary>
		/// Enabling always returns to Normal, even from Pressed or Moving.
		/// </summary>
		public virtual void SetEnabled(bool bEnabled)
		{
			m_eState	=	bEnabled ? State.Normal : State.Disabled;
			
			RefreshBackground();
		}
		
		/// <summary>
		/// The border is made once and kept across repeated true calls; it is sized to m_vEntrySize
		/// as it was at creation.
		/// </summary>
		public virtual void SetHighlighted(bool bHighlighted)
		{
			if (bHighlighted == true)
			{
				if (m_pSprite_Border_Highlight == null)
				{
					m_pSprite_Border_Highlight	=	TK2DFactory.Get.CreateSlicedSprite(null, JSONData.Get.AssetMap_TK2D.Shared.Border, JSONData.Get.AssetMap_TK2D.Shared.Borders_Buttons, ResolveLocalSpriteDepth(LocalSpriteDepth.Border_Highlight), ParentTransform);
					m_pSprite_Border_Highlight.anchor	=	tk2dBaseSprite.Anchor.UpperLeft;
					m_pSprite_Border_Highlight.SetDimensions(m_vEntrySize);
					m_pSprite_Border_Highlight.SetPositionXY(0, 0);
					m_pSprite_Border_Highlight.SetColor(JSONData.Get.AssetMap_TK2D.Shared.Color_MenuEntry_BorderHighlight.ToColor());
				}
			}
			else
			{
				MTLTK2D.SafeDestroy(ref m_pSprite_Border_Highlight);
			}
		}
		
		/// <summary>
		/// Covers the background, border, resource display, texts and rectangles; sprites from
		/// CreateSprite keep their own alpha.
		/// </summary>
		public virtual void SetAlpha(float fAlpha)
		{
			if (m_pSprite_Background != null)
			{
				m_pSprite_Background.SetAlpha(fAlpha);
			}
			if (m_pSprite_Border_Highlight != null)
			{
				m_pSprite_Border_Highlight.SetAlpha(fAlpha);
			}
			if(m_pResourceCostDisplay != null)
			{
				m_pResourceCostDisplay.SetAlpha(fAlpha);
			}
			foreach(KeyValuePair<string, RALREVANText> kvp in m_dct_strID_to_pText)
			{
				kvp.Value.SetAlpha(fAlpha);
			}
			foreach(KeyValuePair<string, Rectangle> kvp in m_dct_strHandleID_to_pRectangle)
			{
				kvp.Value.SetAlpha(fAlpha);
			}
		}
				
		/// <summary>
		/// Empty hook for subclasses to redraw their content.
		/// </summary>
		public virtual void Refresh()
		{
		}

		public override void Destroy()
		{	
			// Stop animating (probably unnecessary
			// as even if animating for list changes
			// or insert, Destroy would be called by the
			// next "Show" call).
			
			// Clear anim data
			m_dct_pViewTransform_to_pAnimationData.Clear();
			
			// Button
			MTLTK2D.SafeDestroy(ref m_pButton_InputAnimation);
			
			// Child rectangles
			RALREVANEngine.SafeDestroyAndClear(m_dct_strHandleID_to_pRectangle);
			
			// Child resources
			RALREVANEngine.SafeDestroy(ref m_pResourceCostDisplay);
			
			// Child text
			RALREVANEngine.SafeDestroyAndClear(m_dct_strID_to_pText);
			
			// Child sprites
			MTLTK2D.SafeDestroy(ref m_pGameObject_Parent);
			// Released innermost first, after the text, rectangle and resource objects that were
			// created under the inner parent.
			MTLTK2D.SafeDestroy(ref m_pGameObject_PositionOffset);
			MTLTK2D.SafeDestroy(ref m_pGameObject_Scale);
			MTLTK2D.SafeDestroy(ref m_pGameObject_Root);
			
			base.Destroy();
		}
		
		/// <summary>
		/// While an insert animation runs, Show and Hide are ignored, so the entry stays hidden
		/// until Update ends it.
		/// </summary>
		public void Show()
		{
			if (m_bAnimatingForInsert == false)
			{
				ParentTransform.gameObject.Show();
			}
		}
		
		public void Hide()
		{
			if (m_bAnimatingForInsert == false)
			{
				ParentTransform.gameObject.Hide();
			}
		}
		
		/// <summary>
		/// Unlike Show and Hide, this does not check the insert flag.
		/// </summary>
		public void ToggleShow()
		{
			ParentTransform.gameObject.ToggleShow();
		}
		
		/// <summary>
		/// Disabled entries ignore input. Each state change rebuilds the background so it shows
		/// that state's asset and color.
		/// </summary>
		public void Notify_Press()
		{
			if (m_eState != State.Disabled)
			{
				m_eState	=	State.Pressed;
				RefreshBackground();

				// Press, and release below, animate only if EnableInputAnimation was called and
				// the subclass allows touch animation.
				if (m_pButton_InputAnimation != null && ShouldAnimateOnTouch())
				{
					m_pButton_InputAnimation.AnimateDown();
				}
			}
		}
		
		public void Notify_Move()
		{
			if (m_eState != State.Disabled)
			{
				m_eState	=	State.Moving;
				RefreshBackground();
			}
		}
		
		public void Notify_Release()
		{
			if (m_eState != State.Disabled)
			{
				m_eState	=	State.Normal;
				RefreshBackground();

				if (m_pButton_InputAnimation != null && ShouldAnimateOnTouch())
				{
					m_pButton_InputAnimation.AnimateUp();
					m_pButton_InputAnimation.AnimateClick();
				}
			}
		}
		
		/// <summary>
		/// Records the index and places the root. With a uniform layout, rows come from integer
		/// division: 2 columns and index 5 give row 2, so margin plus 2 steps. Without it, the
		/// sizes and spacings of all earlier entries are summed, along y when the config's
		/// background width is 0, otherwise along x.
		/// </summary>
		public void SetPosition(int iViewIndex)
		{
			m_iViewIndex	=	iViewIndex;
			
			// Set Position
			int		iColumns					=	(m_pConfig.NumRowsOrColumns == null ? 1 : m_pConfig.NumRowsOrColumns.Int);
			if (m_pScrollableMenu == null || m_pScrollableMenu.HasUniformEntriesAndSpacing() == true)
			{
				Vector2	vStepPerEntry	=	m_pConfig.Step_EntriesV2;
				m_pGameObject_Root.transform.SetPositionXY(m_pConfig.Size_InsideBorderMargin.V2 + (vStepPerEntry * (iViewIndex / iColumns)));
			}
			else
			{
				Vector2	vSpaceUsed_Calculated	=	Config.Size_InsideBorderMargin.V2;
				for (int i = 0; i < iViewIndex; i++)
				{
					if (Config.Size_EntryBackground.V2.x == 0)
					{	
						vSpaceUsed_Calculated.y	+=	m_pScrollableMenu.GetSize_Entry(i).y;
						vSpaceUsed_Calculated.y	+=	m_pScrollableMenu.GetSpacing_BetweenEntries(i).y;
					}
					else
					{
						vSpaceUsed_Calculated.x	+=	m_pScrollableMenu.GetSize_Entry(i).x;
						vSpaceUsed_Calculated.x	+=	m_pScrollableMenu.GetSpacing_BetweenEntries(i).x;
					}
				}
				
				m_pGameObject_Root.transform.SetPositionXY(vSpaceUsed_Calculated);
			}
			
			// Horizontal stack/panel
			if (iColumns > 1)
			{
				// The gap is taken from Spacing_BetweenEntries' y component when splitting width
				// and its x component when splitting height.
				int			iColumnsMinusOne		=	iColumns	-	1;
				m_vEntrySize						=	m_vEntrySize_Base;
				
				// Fit the entries to any extra height remaining (stretch them to fill the entire background)?
				if (m_pScrollableMenu == null || m_pScrollableMenu.HorizontalScroll == false)
				{
					m_vEntrySize.x						-=	Config.Spacing_BetweenEntries.V2.y * iColumnsMinusOne;
					m_vEntrySize.x						/=	iColumns;
					
					m_pGameObject_Root.transform.TranslateX((m_vEntrySize.x + Config.Spacing_BetweenEntries.V2.y) * (iViewIndex	%	iColumns));
				}
				// Fit the entries to any extra width remaining (stretch them to fill the entire background)?
				else
				{
					m_vEntrySize.y						-=	Config.Spacing_BetweenEntries.V2.x * iColumnsMinusOne;
					m_vEntrySize.y						/=	iColumns;
					
					m_pGameObject_Root.transform.TranslateY((m_vEntrySize.y + Config.Spacing_BetweenEntries.V2.x) * (iViewIndex	%	iColumns));
				}
				
				// Effectively stretch the background
				((RectTransform)m_pGameObject_Parent.transform).SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, m_vEntrySize.x);
				((RectTransform)m_pGameObject_Parent.transform).SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, m_vEntrySize.y);
			}
		}
		
		/// <summary>
		/// Updates the index at once, and the root slides there over Time_AddRemoveAnimation. A
		/// size of (0,100), spacing (0,10) and 0.25 s give (0,440) per second. A second call during
		/// a slide adds to the velocity without restarting the timer.
		/// </summary>
		public void AnimateEntryForListChange(bool bForward)
		{
			Vector2		vStep	=	(Config.Size_Entry.V2 + Config.Spacing_BetweenEntries.V2) / Config.Time_AddRemoveAnimation;
			if (bForward == true)
			{
				m_vAnimationVelocity	+=	vStep;
				
				++m_iViewIndex;
			}
			else
			{
				m_vAnimationVelocity	-=	vStep;
				
				--m_iViewIndex;
			}
			
			m_bAnimatingForListChange	=	true;
		}
		
		/// <summary>
		/// Hide runs before the flag is set, because Hide is ignored once the flag is on; Update
		/// shows the entry after the animation time.
		/// </summary>
		public void AnimateEntryForInsert()
		{
			Hide();
			
			m_bAnimatingForInsert	=	true;
		}
		
		/// <summary>
		/// Covers the root, background, border, resource display, texts and rectangles.
		/// </summary>
		public virtual void SetRenderLayer(int iRenderLayer)
		{
			m_pGameObject_Root.layer	=	iRenderLayer;
			if (m_pSprite_Background != null)
			{
				m_pSprite_Background.gameObject.layer	=	iRenderLayer;
			}
			if (m_pSprite_Border_Highlight != null)
			{
				m_pSprite_Border_Highlight.gameObject.layer	=	iRenderLayer;
			}
			if(m_pResourceCostDisplay != null)
			{
				m_pResourceCostDisplay.SetRenderLayer(iRenderLayer);
			}
			foreach(KeyValuePair<string, RALREVANText> kvp in m_dct_strID_to_pText)
			{
				kvp.Value.SetLayer(iRenderLayer);
			}
			foreach(KeyValuePair<string, Rectangle> kvp in m_dct_strHandleID_to_pRectangle)
			{
				kvp.Value.SetRenderLayer(iRenderLayer);
			}
		}
		
		public void HideBackground()
		{
			m_pSprite_Background.Hide();
		}
		
		/// <summary>
		/// The animation starts from the config position when one is set, otherwise from the
		/// sprite's current local position.
		/// </summary>
		public tk2dSprite CreateAnimatedSprite(JSON_AssetMap_TK2D.JSON_SpriteConfig pSpriteConfig, JSON_AssetMap_TK2D.JSON_ViewAnimationConfig pAnimationConfig, float fDepth_Local = 5.0f)
		{
			tk2dSprite				pSprite					=	CreateSprite(pSpriteConfig, fDepth_Local);
			
			if (pSprite != null)
			{
				// Start animating the sprite
				StartAnimateView(pSprite.transform, pAnimationConfig, pSpriteConfig.Pos != null ? pSpriteConfig.Pos.V2 : (Vector2?)null);
			}
			
			return pSprite;
		}
		
		/// <summary>
		/// The hit box has the root's position as its corner and the current entry size;
		/// vRelativePos must be in the same space as that position.
		/// </summary>
		public bool IsTouchInEntry(Vector2 vRelativePos)
		{
			Rect	viewRect	=	new Rect(m_pGameObject_Root.transform.GetPositionX(), 
											m_pGameObject_Root.transform.GetPositionY(), 
											m_vEntrySize.x, 
											m_vEntrySize.y);
			
			return viewRect.Contains(vRelativePos);
		}
		
		/// <summary>
		/// A config may have only one live sprite; Dictionary.Add rejects a repeated config, so
		/// call DestroySprite first. A ColorKey is applied after Color and wins when both are set.
		/// </summary>
		public tk2dSprite CreateSprite(JSON_AssetMap_TK2D.JSON_SpriteConfig pConfig, float fDepth_Local = 5.0f)
		{
			if (pConfig == null)
			{
				// Destroys the sprite if it exists, but does not exist if passed in config is null
				DestroySprite(pConfig);
				
				return null;
			}
				
			// Mandatories
			tk2dSprite			pSprite		=	TK2DFactory.Get.CreateSprite(null, pConfig.Asset, fDepth_Local, ParentTransform);
			
			// Position override
			if (pConfig.Pos != null)
			{
				pSprite.SetPositionXY(pConfig.Pos.V2);
			}
			
			// Size override
			if (pConfig.Size != null)
			{
				pSprite.SetScaleForSize(pConfig.Size.V2);
			}
			
			// Color tint
			if (pConfig.Color != null)
			{
				pSprite.SetColor(pConfig.Color.ToColor());
			}
			if (String.IsNullOrEmpty(pConfig.ColorKey) == false)
			{
				pSprite.SetColor(pConfig.ColorKey.ColorizeKey());
			}
			
			m_dct_pConfig_to_pSprite.Add(pConfig, pSprite);
			
			return pSprite;
		}
		
		public void SetScale(float fX, float fY)
		{
			SetScale(new Vector2(fX, fY));
		}
		
		public void SetScale(Vector2 vScale)
		{			
			m_pGameObject_Scale.transform.SetScaleXY(vScale);
		}
		
		public void SetScalePosition(Vector2 vScalePos)
		{			
			m_pGameObject_Scale.transform.SetPositionXY(vScalePos);
		}
		
		public void SetParentOffsetPosition(Vector2 vOffsetPosition)
		{
			m_pGameObject_PositionOffset.transform.SetPositionXY(vOffsetPosition);
		}
		
		/// <summary>
		/// Stops any animation first, so the transform goes back to its start position and unit
		/// scale and Update no longer touches it.
		/// </summary>
		public void DestroySprite(JSON_AssetMap_TK2D.JSON_SpriteConfig pConfig)
		{
			tk2dSprite	pSprite	=	m_dct_pConfig_to_pSprite.TryGetValueOrReturnDefault(pConfig);
			
			if (pSprite != null)
			{
				// Stop animating the sprite (if animating)
				StopAnimateView(pSprite.transform);
				
				// Destroy it
				MTLTK2D.SafeDestroy(ref pSprite);
				
				m_dct_pConfig_to_pSprite.Remove(pConfig);
			}
		}
		
		/// <summary>
		/// Moves Scale to the origin and PositionOffset by the opposite amount, so content stays in
		/// place at scale 1 but scales around the new origin. An origin of (50,−20) gives an offset
		/// of (−50,20).
		/// </summary>
		public void SetScaleOrigin(Vector2 vScaleOrigin)
		{
			// Adjust position for local (0, 0)
			m_pGameObject_Scale.transform.SetPositionXY(vScaleOrigin);
			
			// Adjust parent offset to compensate and keep sizes consistent
			m_pGameObject_PositionOffset.transform.SetPositionXY(-m_pGameObject_Scale.transform.GetLocalPositionXY());
		}
		
		/// <summary>
		/// Requires Create first. Adds an invisible button under the root and moves Scale beneath
		/// it, so the button's animations move, by way of Scale, everything under it.
		/// </summary>
		public void EnableInputAnimation(string strAnimationContext)
		{
			// Add a transparent input button to detect button animations from
			m_pButton_InputAnimation	=	StandardWidgets.Get.CreateSlicedButton(null,
																				0,
																				null,
																				null,
																				m_pGameObject_Root.transform,
																				tk2dBaseSprite.Anchor.MiddleCenter,
																				Vector2.one,
																				Vector2.zero);
			m_pButton_InputAnimation.SetPositionXY(Vector2.zero);
			m_pButton_InputAnimation.SetAlpha(0);
			m_pButton_InputAnimation.SetScaleXY(1);
			
			// Redirect all entry animations to the root transform
			m_pGameObject_Scale.transform.SetParent(m_pButton_InputAnimation.transform);
			
			m_pButton_InputAnimation.RegisterAnimation(strAnimationContext, m_pGameObject_Scale.transform, false, false);
		}
		
		/// <summary>
		/// Recreates the background rather than recoloring it. The old sprite's layer, or the
		/// current one if none exists, is pushed as the current render layer around the
		/// re-creation, then popped. A state with no stored asset leaves the background as it is.
		/// </summary>
		private void RefreshBackground()
		{
			if (m_dct_eState_to_strBackgroundAsset.ContainsKey(m_eState) == false)
			{
				return;
			}
			
			string					strAsset					=	m_dct_eState_to_strBackgroundAsset[m_eState];
			ScreenNineGridBorders					borders						=	m_dct_eState_to_lst_fBackgroundBorders[m_eState];
			
			if (String.IsNullOrEmpty(strAsset) == true)
			{
				MTLTK2D.SafeDestroy(ref m_pSprite_Background);
			}
			else
			{
				int		iRenderLayer					=	MTLTK2D.Get.CurrentRenderLayer;
				
				if (m_pSprite_Background != null)
				{
					iRenderLayer	=	m_pSprite_Background.gameObject.layer;
				}
				
				MTLTK2D.Get.PushRenderLayer(iRenderLayer);
				
				MTLTK2D.SafeDestroy(ref m_pSprite_Background);
				m_pSprite_Background	=	TK2DFactory.Get.CreateSlicedSprite(null, strAsset, borders, ResolveLocalSpriteDepth(LocalSpriteDepth.Background), ParentTransform);
				m_pSprite_Background.anchor	=	tk2dBaseSprite.Anchor.UpperLeft;
				m_pSprite_Background.SetDimensions(m_vEntrySize);
				m_pSprite_Background.SetPositionXY(0, 0);
				m_pSprite_Background.SetColor(m_dct_eState_to_BackgroundColor[m_eState]);
				
				MTLTK2D.Get.PopRenderLayer();
			}
		}
		
		/// <summary>
		/// Handle IDs must be unique, since Add throws on a duplicate; the rectangle is created
		/// under the inner parent at the given depth.
		/// </summary>
		protected Rectangle CreateRectangle(string strHandleID, JSON_AssetMap_TK2D.JSON_RectangleConfig pRectangleConfig, int iLocalSpriteDepth, bool bThinBorders = false)
		{
			Rectangle rect;
			bool mark = bThinBorders;
			rect = new Rectangle(pRectangleConfig.Pos.V2, pRectangleConfig.Size.V2, pRectangleConfig.Color_Border.ToColor(), pRectangleConfig.Color_Fill.ToColor(), iLocalSpriteDepth, m_pGameObject_Parent, tk2dBaseSprite.Anchor.UpperLeft, mark);
			
			m_dct_strHandleID_to_pRectangle.Add(strHandleID, rect);
			
			return rect;
		}
		
		protected void DestroyRectangle(string strHandleID)
		{
			Rectangle	pRectangle	=	null;
			if (m_dct_strHandleID_to_pRectangle.TryGetValue(strHandleID, out pRectangle) == true)
			{
				RALREVANEngine.SafeDestroy(ref pRectangle);
				m_dct_strHandleID_to_pRectangle.Remove(strHandleID);
			}
		}
		
		protected Rectangle GetRectangle(string strHandleID)
		{
			return m_dct_strHandleID_to_pRectangle.TryGetValueOrReturnDefault(strHandleID);
		}
		
		/// <summary>
		/// Subclasses return false to stop press and release animation while keeping the background
		/// state changes.
		/// </summary>
		protected virtual bool ShouldAnimateOnTouch()
		{
			return true;
		}

		/// <summary>
		/// Start position defaults to the transform's current local position, used as the base for
		/// the bounce offset.
		/// </summary>
		protected void StartAnimateView(Transform pViewTransform, JSON_AssetMap_TK2D.JSON_ViewAnimationConfig pConfig, Vector2? vStartPosition = null)
		{
			// Capture the local position as the start position if the position is unspecified
			Vector2	vStartPosition_Actual						=	pViewTransform.GetLocalPositionXY();
			if (vStartPosition != null)
			{
				vStartPosition_Actual	=	vStartPosition.Value;
			}
			
			m_dct_pViewTransform_to_pAnimationData.Add(pViewTransform, new EntryViewAnimationData(pConfig, vStartPosition_Actual));
		}
		
		protected void StopAnimateView(Transform pViewTransform)
		{
			EntryViewAnimationData	pAnimationData		=	m_dct_pViewTransform_to_pAnimationData.TryGetValueOrReturnDefault(pViewTransform);
			if (pAnimationData != null)
			{
				// Reset to base position, just to be safe
				pViewTransform.SetPositionXY(pAnimationData.StartPosition);
				pViewTransform.SetScaleXY(Vector2.one);
			}
			
			// Always remove, so updates can never process
			m_dct_pViewTransform_to_pAnimationData.Remove(pViewTransform);
		}
		
	}
}
