using System;
using System.Collections.Generic;
using UnityEngine;

namespace RALREVAN.TK2D
{
	/// <summary>
	/// The visual state a button shows: its Normal sprite, its Pressed sprite, or its Dragging
	/// sprite while it is dragged.
	/// </summary>
	public enum ButtonState
	{
		Normal,
		Pressed,
		Dragging,
	}

	/// <summary>
	/// A touchable button made from the button prefabs. The root carries this component, a
	/// tk2dUIItem and a BoxCollider; its Normal, Pressed and optional Dragging children carry the
	/// state sprites. TK2DFactory fills the sprites and adds the handlers, and this component turns
	/// the UI item's touches into the button's events, its pressed look, toggling, dragging, click
	/// sound and press animation.
	/// </summary>
	public class Button : BaseBehaviour
	{
		public enum VisualBehaviorType
		{
			UpDown,
			DragAndDrop,
			Toggle,
		}

		/// <summary>
		/// The animation context every button uses unless its config names another.
		/// </summary>
		public const string kDefaultState = "Default";

		/// <summary>
		/// A second click within this many seconds of a first one confirms it (see IsFirstClick).
		/// </summary>
		private const float TIME_CONFIRM_CLICK = 2.0f;

		/// <summary>
		/// The key under which RegisterAnimation hands its content transform to the animation
		/// helper, so Configs_Extra of the animation config must hold this key.
		/// </summary>
		private const string ANIMATION_KEY_CONTENT = "Decal";

		// Prefab children
		public GameObject Normal = null;
		public GameObject Pressed = null;
		public GameObject Dragging = null;

		public bool Sliced = false;
		public RALREVANText Text = null;
		public object ButtonInfo = null;

		public float TouchExtent_Left = 0f;
		public float TouchExtent_Top = 0f;
		public float TouchExtent_Right = 0f;
		public float TouchExtent_Bottom = 0f;

		public VisualBehaviorType VisualBehavior = VisualBehaviorType.UpDown;
		public float MoveThresholdToEnableDrag = 0f;
		public bool RenderNormalDuringDrag = false;

		/// <summary>
		/// Buttons of one named group do not block each other while one of them is held.
		/// </summary>
		public string InputGroup = null;
		public bool SuppressInputForOtherButtons = true;

		public event Action<tk2dUIItem> OnDownEvent;
		public event Action<tk2dUIItem> OnMoveEvent;
		public event Action<tk2dUIItem> OnDragOverEvent;
		public event Action<tk2dUIItem> OnDragEvent;
		public event Action<tk2dUIItem> OnUpEvent;
		public event Action<tk2dUIItem> OnReleaseEvent;
		public event Action<tk2dUIItem> OnClickEvent;

		/// <summary>
		/// True while some button that suppresses input for the others is held down.
		/// </summary>
		public static bool InputSuppressed
		{
			get { return s_pButton_SuppressingInput != null; }
		}

		public bool ResponseEnabled
		{
			get { return m_bResponseEnabled; }
		}

		public ButtonState VisualState
		{
			get { return m_eVisualState; }
		}

		public bool IsDragging
		{
			get { return m_bDragging; }
		}

		/// <summary>
		/// Screen position of the touch while the button is dragged.
		/// </summary>
		public Vector2 DragPosition
		{
			get { return m_vDragPosition; }
		}

		/// <summary>
		/// Screen position where the last drag was released.
		/// </summary>
		public Vector2 DropPosition
		{
			get { return m_vDropPosition; }
		}

		public bool CurrentToggleState
		{
			get { return m_bToggleState; }
			set
			{
				m_bToggleState = value;
				SetVisualState(m_bToggleState ? ButtonState.Pressed : ButtonState.Normal);
			}
		}

		/// <summary>
		/// Makes the buttons one radio group: clicking one presses it and releases the others.
		/// </summary>
		public static void MakeRadioButtons(List<Button> lst_pButtons)
		{
			List<Button> lst_pGroup = new List<Button>(lst_pButtons);
			foreach (Button pButton in lst_pGroup)
			{
				pButton.VisualBehavior = VisualBehaviorType.Toggle;
				pButton.m_lst_pRadioGroup = lst_pGroup;
				pButton.CurrentToggleState = false;
			}
		}

		public void SetRadioToggleStateToPressed()
		{
			if (m_lst_pRadioGroup != null)
			{
				foreach (Button pButton in m_lst_pRadioGroup)
				{
					if (pButton != null && pButton != this)
						pButton.CurrentToggleState = false;
				}
			}

			CurrentToggleState = true;
		}

		/// <summary>
		/// Connects the UI item's touches to this button. Called once the factory has added the
		/// handlers; a second call changes nothing.
		/// </summary>
		public void SetEventHandlers()
		{
			if (m_pUIItem != null)
				return;

			m_pUIItem = GetComponent<tk2dUIItem>();
			m_pUIItem.OnDownUIItem += HandleDown;
			m_pUIItem.OnUpUIItem += HandleUp;
			m_pUIItem.OnClickUIItem += HandleClick;
			m_pUIItem.OnReleaseUIItem += HandleRelease;

			SetVisualState(ButtonState.Normal);
		}

		public void EnableCollider()
		{
			SetColliderEnable(true);
		}

		public void DisableCollider()
		{
			SetColliderEnable(false);
		}

		public void SetColliderEnable(bool bEnable)
		{
			BoxCollider pCollider = GetComponent<BoxCollider>();
			if (pCollider != null)
				pCollider.enabled = bEnable;

			if (!bEnable)
				ReleaseInput();
		}

		/// <summary>
		/// A button without response still takes its touches but raises no events.
		/// </summary>
		public void EnableResponse()
		{
			m_bResponseEnabled = true;
		}

		public void DisableResponse()
		{
			m_bResponseEnabled = false;
			ReleaseInput();
		}

		/// <summary>
		/// Ends a press in progress without a click, so a hidden or disabled button does not stay
		/// pressed.
		/// </summary>
		public void ReleaseInput()
		{
			m_bPressAccepted = false;
			if (m_bDown)
			{
				m_bDown = false;
				EndDrag();
				RestoreVisualState();
			}

			if (s_pButton_SuppressingInput == this)
				s_pButton_SuppressingInput = null;
		}

		/// <summary>
		/// Ends a press in progress as a release of its touch would, without a click.
		/// </summary>
		public void OnRelease()
		{
			if (m_pUIItem != null)
				HandleRelease(m_pUIItem);
		}

		/// <summary>
		/// For "tap again to confirm": true when the click being handled is not a confirming
		/// second click. A confirming click must come within TIME_CONFIRM_CLICK of the first.
		/// </summary>
		public bool IsFirstClick()
		{
			return m_bFirstClick;
		}

		/// <summary>
		/// Forgets a first click, so the next click is a first click again.
		/// </summary>
		public void ResetClickCount()
		{
			m_bFirstClick = true;
			m_bAwaitingConfirmClick = false;
		}

		/// <summary>
		/// Sets up the press animation of the given context from the animated button tuning. The
		/// Normal sprite is scaled, and so is pContent when given; with bInjectCenteredTransform
		/// the content is scaled around the button's centre instead of its own origin.
		/// </summary>
		public void RegisterAnimation(string strContext, Transform pContent = null, bool bInjectCenteredTransform = false, bool bUseUnscaledDeltaTime = false)
		{
			RALREVANEngine.SafeDestroy(ref m_pAnimationHelper);

			Dictionary<string, Transform> dct_strKey_to_pContentTransform = new Dictionary<string, Transform>();
			if (pContent != null)
			{
				if (bInjectCenteredTransform)
				{
					BoxCollider pCollider = GetComponent<BoxCollider>();
					GameObject pCentered = MTLTK2D.Get.CreateEmptyGameObject("Centered Animation Transform", pContent.parent.gameObject);
					pCentered.transform.position = transform.TransformPoint(pCollider.center);
					pContent.SetParent(pCentered.transform, true);
					pContent = pCentered.transform;
				}

				dct_strKey_to_pContentTransform.Add(ANIMATION_KEY_CONTENT, pContent);
			}

			m_pAnimationHelper = new AnimatedButtonHelper(this,
			                                              dct_strKey_to_pContentTransform,
			                                              JSONData.Get.Tuning_TK2D.AnimatedButtonConfigs[strContext],
			                                              TK2DFactory.Get,
			                                              bUseUnscaledDeltaTime);
		}

		public void UnregisterAnimation()
		{
			RALREVANEngine.SafeDestroy(ref m_pAnimationHelper);
		}

		public void AnimateDown()
		{
			if (m_pAnimationHelper != null)
				m_pAnimationHelper.SimulateOnDown();
		}

		public void AnimateUp()
		{
			if (m_pAnimationHelper != null)
				m_pAnimationHelper.SimulateOnUp();
		}

		public void AnimateClick()
		{
			if (m_pAnimationHelper != null)
				m_pAnimationHelper.SimulateOnClick();
		}

		public bool IsAnimatingScale()
		{
			return m_pAnimationHelper != null && m_pAnimationHelper.IsAnimating();
		}

		public tk2dBaseSprite GetNormalSprite()
		{
			return Normal.GetComponent<tk2dBaseSprite>();
		}

		public tk2dBaseSprite GetPressedSprite()
		{
			return Pressed.GetComponent<tk2dBaseSprite>();
		}

		public tk2dBaseSprite GetDraggingSprite()
		{
			return Dragging == null ? null : Dragging.GetComponent<tk2dBaseSprite>();
		}

		public void SetNormalSprite(string strTextureName)
		{
			GetNormalSprite().SafeSetSprite(strTextureName);
			this.RefreshBoxCollider();
		}

		public void SetPressedSprite(string strTextureName)
		{
			GetPressedSprite().SafeSetSprite(strTextureName);
		}

		public void SetText(string strText)
		{
			if (Text != null)
			{
				Text.SetText(strText);
				this.RecenterText();
			}
		}

		public void SetNormalTextColor(Color color)
		{
			m_color_TextNormal = color;
			RefreshTextColor();
		}

		public void SetPressedTextColor(Color color)
		{
			m_color_TextPressed = color;
			RefreshTextColor();
		}

		/// <summary>
		/// The sprite that follows the touch while the button is dragged; null until one of the
		/// CustomizeDynamicDrag methods has made it.
		/// </summary>
		public tk2dBaseSprite GetDynamicDraggableSprite()
		{
			return m_pSprite_DynamicDraggable;
		}

		public void CustomizeDynamicDragSprite(string strTextureName, float fGlobalDepth, Vector2 vOffset)
		{
			MTLTK2D.SafeDestroy(ref m_pSprite_DynamicDraggable);
			m_pSprite_DynamicDraggable = TK2DFactory.Get.CreateSprite(null, strTextureName, 0f, transform);
			FinishDynamicDragSprite(fGlobalDepth, vOffset);
		}

		public void CustomizeDynamicDragSlicedSprite(string strTextureName, ScreenNineGridBorders borders, tk2dBaseSprite.Anchor eAnchor, Vector2 vDimensions, float fGlobalDepth, Vector2 vOffset)
		{
			MTLTK2D.SafeDestroy(ref m_pSprite_DynamicDraggable);
			tk2dSlicedSprite pSprite = TK2DFactory.Get.CreateSlicedSprite(null, strTextureName, borders, 0f, transform);
			pSprite.anchor = eAnchor;
			pSprite.SetDimensions(vDimensions);
			m_pSprite_DynamicDraggable = pSprite;
			FinishDynamicDragSprite(fGlobalDepth, vOffset);
		}

		/// <summary>
		/// Touches that begin on this button also go on to the touchable views behind it.
		/// </summary>
		public void AllowTouchesToTouchableViewsBehindButton()
		{
			m_bBlockTouchesToTouchableViews = false;
		}

		/// <summary>
		/// Touches that begin on this button are kept from the touchable views below it.
		/// </summary>
		public void DisallowTouchesToTouchableViewsBelowButton()
		{
			m_bBlockTouchesToTouchableViews = true;
		}

		public void SetAudioClipContext_OnClick(int iAudioClipContext)
		{
			m_iAudioClipContext_OnClick = iAudioClipContext;
		}

		public void DisableAudioClip_OnClick()
		{
			m_iAudioClipContext_OnClick = null;
		}

		/// <summary>
		/// Where the latest touch on this button lies, in the local space of localToThis (this
		/// button when null).
		/// </summary>
		public Vector2 GetMostRecentLocalTouchPosition(Transform localToThis = null)
		{
			Vector3 vWorld = MTLTK2D.Get.ScreenToWorldPoint(m_vTouchPosition, m_pUIItem);
			return (localToThis ?? transform).InverseTransformPoint(vWorld);
		}

		// Unity
		//
		void Update()
		{
			if (!m_bDown)
				return;

			Vector2 vTouchPosition = m_pUIItem.Touch.position;
			if (vTouchPosition == m_vTouchPosition)
				return;

			m_vTouchPosition = vTouchPosition;
			Raise(OnMoveEvent);

			if (IsTouchOverButton())
				Raise(OnDragOverEvent);

			if (VisualBehavior == VisualBehaviorType.DragAndDrop)
			{
				// Dragging starts once the touch has moved past the threshold from where it went
				// down; from then on it follows the touch until release.
				if (!m_bDragging && (m_vTouchPosition - m_vTouchPosition_Down).magnitude >= MoveThresholdToEnableDrag)
					BeginDrag();

				if (m_bDragging)
				{
					m_vDragPosition = m_vTouchPosition;
					PlaceDynamicDragSprite();
					Raise(OnDragEvent);
				}
			}
		}

		void OnDestroy()
		{
			ReleaseInput();
			RALREVANEngine.SafeDestroy(ref m_pAnimationHelper);

			if (m_pUIItem != null)
			{
				m_pUIItem.OnDownUIItem -= HandleDown;
				m_pUIItem.OnUpUIItem -= HandleUp;
				m_pUIItem.OnClickUIItem -= HandleClick;
				m_pUIItem.OnReleaseUIItem -= HandleRelease;
				m_pUIItem = null;
			}
		}

		// Touch handling
		//
		private void HandleDown(tk2dUIItem pItem)
		{
			if (!m_bResponseEnabled || IsSuppressedByOtherButton())
				return;

			m_bDown = true;
			m_bPressAccepted = true;
			m_bDraggedThisPress = false;
			m_vTouchPosition = pItem.Touch.position;
			m_vTouchPosition_Down = m_vTouchPosition;

			if (SuppressInputForOtherButtons)
				s_pButton_SuppressingInput = this;

			if (m_bBlockTouchesToTouchableViews)
				TouchableView.DisableTouchesForFingerIDForCurrentFrameForAllViews(pItem.Touch.fingerId);

			SetVisualState(ButtonState.Pressed);
			Raise(OnDownEvent);
		}

		private void HandleUp(tk2dUIItem pItem)
		{
			if (!m_bDown)
				return;

			m_vTouchPosition = pItem.Touch.position;
			RestoreVisualState();
			Raise(OnUpEvent);
		}

		private void HandleClick(tk2dUIItem pItem)
		{
			// Only a press this button took can click, and a drop is not a click.
			if (!m_bPressAccepted || m_bDraggedThisPress)
				return;

			m_bPressAccepted = false;

			float fTime = Time.realtimeSinceStartup;
			m_bFirstClick = !(m_bAwaitingConfirmClick && fTime - m_fTime_FirstClick <= TIME_CONFIRM_CLICK);
			m_bAwaitingConfirmClick = m_bFirstClick;
			if (m_bFirstClick)
				m_fTime_FirstClick = fTime;

			if (VisualBehavior == VisualBehaviorType.Toggle)
			{
				if (m_lst_pRadioGroup != null)
					SetRadioToggleStateToPressed();
				else
					CurrentToggleState = !CurrentToggleState;
			}

			if (m_iAudioClipContext_OnClick != null)
				AudioManager.Get.PlayAudio(m_iAudioClipContext_OnClick.Value);

			Raise(OnClickEvent);
		}

		private void HandleRelease(tk2dUIItem pItem)
		{
			if (!m_bDown)
				return;

			m_bDown = false;
			m_vTouchPosition = pItem.Touch.position;

			if (s_pButton_SuppressingInput == this)
				s_pButton_SuppressingInput = null;

			if (m_bDragging)
				m_vDropPosition = m_vTouchPosition;

			EndDrag();
			RestoreVisualState();
			Raise(OnReleaseEvent);
		}

		private void Raise(Action<tk2dUIItem> action)
		{
			if (action != null && m_bResponseEnabled)
				action(m_pUIItem);
		}

		private bool IsSuppressedByOtherButton()
		{
			Button pHolder = s_pButton_SuppressingInput;
			if (pHolder == null || pHolder == this)
				return false;

			return InputGroup == null || InputGroup != pHolder.InputGroup;
		}

		private bool IsTouchOverButton()
		{
			BoxCollider pCollider = GetComponent<BoxCollider>();
			Vector2 vLocal = GetMostRecentLocalTouchPosition();
			Vector2 vMin = (Vector2)pCollider.center - 0.5f * (Vector2)pCollider.size;
			Vector2 vMax = (Vector2)pCollider.center + 0.5f * (Vector2)pCollider.size;
			return vLocal.x >= vMin.x && vLocal.x <= vMax.x && vLocal.y >= vMin.y && vLocal.y <= vMax.y;
		}

		// Dragging
		//
		private void BeginDrag()
		{
			m_bDragging = true;
			m_bDraggedThisPress = true;
			m_vDragPosition = m_vTouchPosition;
			SetVisualState(ButtonState.Dragging);

			if (m_pSprite_DynamicDraggable != null)
				m_pSprite_DynamicDraggable.gameObject.Show();
		}

		private void EndDrag()
		{
			m_bDragging = false;

			if (m_pSprite_DynamicDraggable != null)
				m_pSprite_DynamicDraggable.gameObject.Hide();
		}

		private void FinishDynamicDragSprite(float fGlobalDepth, Vector2 vOffset)
		{
			m_fGlobalDepth_DynamicDraggable = fGlobalDepth;
			m_vOffset_DynamicDraggable = vOffset;
			m_pSprite_DynamicDraggable.gameObject.Hide();
		}

		private void PlaceDynamicDragSprite()
		{
			if (m_pSprite_DynamicDraggable == null)
				return;

			Vector3 vWorld = MTLTK2D.Get.ScreenToWorldPoint(m_vDragPosition, m_pUIItem);
			m_pSprite_DynamicDraggable.transform.position = vWorld;
			m_pSprite_DynamicDraggable.transform.TranslateXY(m_vOffset_DynamicDraggable);
			m_pSprite_DynamicDraggable.transform.SetGlobalDepth(m_fGlobalDepth_DynamicDraggable);
		}

		// Visuals
		//
		private void RestoreVisualState()
		{
			SetVisualState((VisualBehavior == VisualBehaviorType.Toggle && m_bToggleState) ? ButtonState.Pressed : ButtonState.Normal);
		}

		private void SetVisualState(ButtonState eState)
		{
			m_eVisualState = eState;

			bool bDragging = (eState == ButtonState.Dragging);
			if (bDragging && Dragging == null)
				eState = ButtonState.Pressed;

			if (Normal != null)
				Normal.SetShow(eState == ButtonState.Normal || (bDragging && RenderNormalDuringDrag));
			if (Pressed != null)
				Pressed.SetShow(eState == ButtonState.Pressed);
			if (Dragging != null)
				Dragging.SetShow(eState == ButtonState.Dragging);

			RefreshTextColor();
		}

		private void RefreshTextColor()
		{
			if (Text == null)
				return;

			Color? color = (m_eVisualState == ButtonState.Normal) ? m_color_TextNormal : m_color_TextPressed;
			if (color != null)
				Text.SetColor(color.Value);
		}

		// Data
		//
		private static Button s_pButton_SuppressingInput = null;

		private tk2dUIItem m_pUIItem = null;
		private bool m_bResponseEnabled = true;
		private bool m_bDown = false;
		private bool m_bPressAccepted = false;
		private bool m_bDraggedThisPress = false;
		private bool m_bDragging = false;
		private bool m_bToggleState = false;
		private List<Button> m_lst_pRadioGroup = null;
		private ButtonState m_eVisualState = ButtonState.Normal;
		private bool m_bBlockTouchesToTouchableViews = true;

		private Vector2 m_vTouchPosition = Vector2.zero;
		private Vector2 m_vTouchPosition_Down = Vector2.zero;
		private Vector2 m_vDragPosition = Vector2.zero;
		private Vector2 m_vDropPosition = Vector2.zero;

		private bool m_bFirstClick = true;
		private bool m_bAwaitingConfirmClick = false;
		private float m_fTime_FirstClick = 0f;

		private int? m_iAudioClipContext_OnClick = null;

		private Color? m_color_TextNormal = null;
		private Color? m_color_TextPressed = null;

		private tk2dBaseSprite m_pSprite_DynamicDraggable = null;
		private float m_fGlobalDepth_DynamicDraggable = 0f;
		private Vector2 m_vOffset_DynamicDraggable = Vector2.zero;

		private AnimatedButtonHelper m_pAnimationHelper = null;
	}
}
