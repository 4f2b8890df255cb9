// Stands in for 2D Toolkit's UI (tk2dUIItem, tk2dUIManager, tk2dUITouch, tk2dUICamera, tk2dUITime, tk2dUIMask, tk2dUIScrollbar, tk2dUIBaseItemControl): items raise their press events when the host presses them through tk2dUIManager.Press, or holds, moves and lifts a touch on them through Down, Move and Up; each touch of the Input that goes down is cast against the items' box colliders and the item in front under it (of the highest render layer, then of the least depth) takes it; an item whose collider is switched off takes no touch, and an exception in a handler is logged, as the engine logs a callback's.
using System;
using System.Collections.Generic;
using UnityEngine;

public struct tk2dUITouch
{
	public TouchPhase phase;
	public int fingerId;
	public Vector2 position;		//	Screen pixels, y up.

	public tk2dUITouch(TouchPhase ePhase, int iFingerId, Vector2 vPosition, Vector2 vDeltaPosition, float fDeltaTime)
	{
		phase = ePhase;
		fingerId = iFingerId;
		position = vPosition;
	}

	public Vector2 GetPosition()
	{
		return position;
	}
}

/// <summary>
/// A touchable item. A press raises down; its release raises up, click and release, in that
/// order, each as a plain event and as one that passes the item.
/// </summary>
public class tk2dUIItem : MonoBehaviour
{
	public event Action OnDown;
	public event Action OnUp;
	public event Action OnClick;
	public event Action OnRelease;
	public event Action OnMove;
	public event Action OnHoverOver;
	public event Action OnHoverOut;
	public event Action<tk2dUIItem> OnDownUIItem;
	public event Action<tk2dUIItem> OnUpUIItem;
	public event Action<tk2dUIItem> OnClickUIItem;
	public event Action<tk2dUIItem> OnReleaseUIItem;

	private tk2dUITouch m_touch;
	private bool m_bPressed;

	/// <summary>
	/// The touch that last pressed the item, as it was last seen.
	/// </summary>
	public tk2dUITouch Touch { get { return m_touch; } }

	internal void Press(tk2dUITouch touch)
	{
		m_touch = touch;
		m_bPressed = true;
		if (OnDown != null)
			OnDown();
		if (OnDownUIItem != null)
			OnDownUIItem(this);
	}

	/// <summary>
	/// The held touch moved: the item sees it at its new place and raises move.
	/// </summary>
	internal void Move(tk2dUITouch touch)
	{
		if (!m_bPressed)
			return;
		m_touch = touch;
		if (OnMove != null)
			OnMove();
	}

	/// <summary>
	/// Ends the press: up always, then click when the touch ended on the item, then release.
	/// </summary>
	internal void Release(tk2dUITouch touch, bool bClick)
	{
		if (!m_bPressed)
			return;
		m_touch = touch;
		m_bPressed = false;
		if (OnUp != null)
			OnUp();
		if (OnUpUIItem != null)
			OnUpUIItem(this);
		if (bClick)
		{
			if (OnClick != null)
				OnClick();
			if (OnClickUIItem != null)
				OnClickUIItem(this);
		}
		if (OnRelease != null)
			OnRelease();
		if (OnReleaseUIItem != null)
			OnReleaseUIItem(this);
	}
}

/// <summary>
/// The touch manager: every frame it hands the Input's touches to the items they land on, then
/// raises OnInputUpdate; it turns the host's presses into the items' events.
/// </summary>
public class tk2dUIManager : MonoBehaviour
{
	private static tk2dUIManager s_pInstance;
	private static List<tk2dUIItem> s_lst_pPressedItems = new List<tk2dUIItem>();
	// The item that took each finger's touch when it went down, until the touch lifts.
	private static Dictionary<int, tk2dUIItem> s_dct_iFingerID_to_pItem = new Dictionary<int, tk2dUIItem>();
	private static tk2dUIItem s_pHeldItem;
	private static Vector2 s_vHeldPosition;

	public static tk2dUIManager Instance { get { return s_pInstance; } }

	public LayerMask raycastLayerMask = -1;

	public event Action OnInputUpdate;
	public event Action<float> OnScrollWheelChange;

	void Awake()
	{
		s_pInstance = this;
	}

	void OnDestroy()
	{
		if (s_pInstance == this)
			s_pInstance = null;
	}

	void Update()
	{
		for (int i = 0; i < Input.touchCount; ++i)
			HandleTouch(Input.GetTouch(i));
		if (OnInputUpdate != null)
			OnInputUpdate();
	}

	/// <summary>
	/// A touch of the frame: one that goes down is cast against the items, and the item in front
	/// under it (ItemAt) takes it, gets its moves and lifts it (with a click where it lifts over
	/// the item); a touch that no item takes reaches nothing here (the town's views read it from
	/// the Input).
	/// </summary>
	private static void HandleTouch(Touch pTouch)
	{
		tk2dUITouch touch = new tk2dUITouch(pTouch.phase, pTouch.fingerId, pTouch.position, Vector2.zero, Time.deltaTime);
		tk2dUIItem pItem;
		if (pTouch.phase == TouchPhase.Began)
		{
			// A finger that an item holds already is the host's press of that item.
			if (s_dct_iFingerID_to_pItem.ContainsKey(pTouch.fingerId))
				return;
			pItem = ItemAt(pTouch.position);
			if (pItem == null)
				return;
			s_dct_iFingerID_to_pItem[pTouch.fingerId] = pItem;
			s_lst_pPressedItems.Add(pItem);
			Raise(pItem, () => pItem.Press(touch));
		}
		else if (s_dct_iFingerID_to_pItem.TryGetValue(pTouch.fingerId, out pItem))
		{
			if (pTouch.phase == TouchPhase.Moved)
			{
				if (s_lst_pPressedItems.Contains(pItem))
					Raise(pItem, () => pItem.Move(touch));
				return;
			}
			s_dct_iFingerID_to_pItem.Remove(pTouch.fingerId);
			if (pItem != null && s_lst_pPressedItems.Remove(pItem))
				Raise(pItem, () => pItem.Release(touch, IsOver(pItem, touch.position)));
		}
	}

	/// <summary>
	/// The item that a touch going down at the screen position lands on: of the items that take a
	/// touch and have a box collider under it, the one in front. The game draws its UI in render
	/// layers: the GameObject's layer, which TK2DFactory sets from MTLTK2D's current render layer
	/// (the HUD on 8, the menus above it, the debug menu on 15). Each layer is drawn over the ones
	/// below it, in the game's scene by a camera of its own (MTLTK2D.m_Cameras), so the item of the
	/// highest layer is in front; here the main camera stands for them all. Within one layer, the
	/// item of the least depth is in front, since the game lays an item's depth as its -z and
	/// draws the lesser depth in front (a menu's buttons before its background and touch
	/// interceptor, the HUD before the town). Without the main camera no item is under a touch.
	/// </summary>
	private static tk2dUIItem ItemAt(Vector2 vScreenPosition)
	{
		if (Camera.main == null)
			return null;
		tk2dUIItem pNearest = null;
		int iNearestLayer = int.MinValue;
		float fNearest = float.MaxValue;
		foreach (tk2dUIItem pItem in FindObjectsOfType<tk2dUIItem>())
		{
			if (!TakesTouch(pItem) || pItem.GetComponent<BoxCollider>() == null || !IsOver(pItem, vScreenPosition))
				continue;
			int iLayer = pItem.gameObject.layer;
			float fDepth = -pItem.transform.position.z;
			if (iLayer > iNearestLayer || (iLayer == iNearestLayer && fDepth < fNearest))
			{
				pNearest = pItem;
				iNearestLayer = iLayer;
				fNearest = fDepth;
			}
		}
		return pNearest;
	}

	/// <summary>
	/// Ends, without a click, the presses of every item below pItem, so a drag that pItem takes
	/// over does not click what it started on.
	/// </summary>
	public void OverrideClearAllChildrenPresses(tk2dUIItem pItem)
	{
		foreach (tk2dUIItem pPressed in s_lst_pPressedItems.ToArray())
		{
			if (pPressed != null && pPressed != pItem && pPressed.transform.IsChildOf(pItem.transform))
			{
				s_lst_pPressedItems.Remove(pPressed);
				pPressed.Release(pPressed.Touch, false);
			}
		}
	}

	/// <summary>
	/// The host's tap on an item, at the item's place on the screen.
	/// </summary>
	public static bool Press(tk2dUIItem pItem)
	{
		return pItem != null && Press(pItem, ScreenPositionOf(pItem));
	}

	/// <summary>
	/// The host's tap on an item at a screen position (pixels, y up): the item is pressed and
	/// released by one touch, raising down, up, click and release. An item that takes no touch
	/// (TakesTouch) takes no press, and the result is false.
	/// </summary>
	public static bool Press(tk2dUIItem pItem, Vector2 vScreenPosition)
	{
		if (!TakesTouch(pItem))
			return false;
		s_lst_pPressedItems.Add(pItem);
		// The finger that presses it goes down and up in the Input next: the item has that touch.
		s_dct_iFingerID_to_pItem[0] = pItem;
		Raise(pItem, () =>
		{
			pItem.Press(new tk2dUITouch(TouchPhase.Began, 0, vScreenPosition, Vector2.zero, 0f));
			// A down handler may have ended the press already.
			if (s_lst_pPressedItems.Remove(pItem))
				pItem.Release(new tk2dUITouch(TouchPhase.Ended, 0, vScreenPosition, Vector2.zero, Time.deltaTime), true);
		});
		return true;
	}

	/// <summary>
	/// The item is enabled, active and has its collider, if any, switched on: a touch can reach it.
	/// </summary>
	public static bool TakesTouch(tk2dUIItem pItem)
	{
		if (pItem == null || !pItem.enabled || !pItem.gameObject.activeInHierarchy)
			return false;
		Collider pCollider = pItem.GetComponent<Collider>();
		return pCollider == null || pCollider.enabled;
	}

	// Raises an item's events; an exception in a handler is logged, as the engine logs a
	// callback's, and ends the item's press.
	private static void Raise(tk2dUIItem pItem, Action pRaise)
	{
		try
		{
			pRaise();
		}
		catch (Exception e)
		{
			s_lst_pPressedItems.Remove(pItem);
			Debug.LogError(e.GetType().FullName + ": " + e.Message + "\n" + e.StackTrace);
		}
	}

	/// <summary>
	/// The host's touch that goes down on an item at its place on the screen and is held there:
	/// the item raises down and keeps the touch until Up. A touch still held is lifted first.
	/// </summary>
	public static bool Down(tk2dUIItem pItem)
	{
		if (!TakesTouch(pItem))
			return false;
		Up();
		Vector2 vScreenPosition = ScreenPositionOf(pItem);
		s_pHeldItem = pItem;
		s_vHeldPosition = vScreenPosition;
		s_lst_pPressedItems.Add(pItem);
		Raise(pItem, () => pItem.Press(new tk2dUITouch(TouchPhase.Began, 0, vScreenPosition, Vector2.zero, 0f)));
		return true;
	}

	/// <summary>
	/// The held touch moves by a screen offset (pixels, y up); the item it went down on follows it.
	/// </summary>
	public static void Move(Vector2 vDelta)
	{
		if (s_pHeldItem == null || !s_lst_pPressedItems.Contains(s_pHeldItem))
			return;
		s_vHeldPosition += vDelta;
		tk2dUIItem pItem = s_pHeldItem;
		Raise(pItem, () => pItem.Move(new tk2dUITouch(TouchPhase.Moved, 0, s_vHeldPosition, vDelta, Time.deltaTime)));
	}

	/// <summary>
	/// The held touch lifts: the item raises up, click when the touch lifts over its collider, and
	/// release.
	/// </summary>
	public static void Up()
	{
		tk2dUIItem pItem = s_pHeldItem;
		s_pHeldItem = null;
		if (pItem != null && s_lst_pPressedItems.Remove(pItem))
			Raise(pItem, () => pItem.Release(new tk2dUITouch(TouchPhase.Ended, 0, s_vHeldPosition, Vector2.zero, Time.deltaTime), IsOver(pItem, s_vHeldPosition)));
	}

	/// <summary>
	/// The screen position, seen through the main camera at the item's depth, lies inside the
	/// item's box collider. A box of no size (its collider's size times the item's scale is 0
	/// across or up) lies under no point, as in the engine.
	/// </summary>
	private static bool IsOver(tk2dUIItem pItem, Vector2 vScreenPosition)
	{
		BoxCollider pCollider = pItem.GetComponent<BoxCollider>();
		Camera pCamera = Camera.main;
		if (pCollider == null || pCamera == null)
			return true;
		Vector3 vSize = Vector3.Scale(pCollider.size, pItem.transform.lossyScale);
		if (vSize.x == 0f || vSize.y == 0f)
			return false;
		Vector3 vWorld = pCamera.ScreenToWorldPoint(new Vector3(vScreenPosition.x, vScreenPosition.y, pItem.transform.position.z - pCamera.transform.position.z));
		Vector3 vLocal = pItem.transform.InverseTransformPoint(vWorld) - pCollider.center;
		return Mathf.Abs(vLocal.x) <= 0.5f * pCollider.size.x && Mathf.Abs(vLocal.y) <= 0.5f * pCollider.size.y;
	}

	/// <summary>
	/// The item's place on the screen (pixels, y up), where the host's press touches it.
	/// </summary>
	public static Vector2 ScreenPositionOf(tk2dUIItem pItem)
	{
		Camera pCamera = Camera.main;
		if (pCamera == null)
			return pItem.transform.position;
		return pCamera.WorldToScreenPoint(pItem.transform.position);
	}
}

public class tk2dUICamera : MonoBehaviour
{
	public void AssignRaycastLayerMask(LayerMask mask)
	{
	}
}

public static class tk2dUITime
{
	/// <summary>
	/// The frame's time, unaffected by the time scale.
	/// </summary>
	public static float deltaTime { get { return Time.unscaledDeltaTime; } }
}

public class tk2dUIBaseItemControl : MonoBehaviour
{
	public static void ChangeGameObjectActiveState(GameObject pGameObject, bool bActive)
	{
		pGameObject.SetActive(bActive);
	}
}

/// <summary>
/// A depth mask of the given size about its anchor; it hides nothing here, but its collider, if
/// it has one, covers its area.
/// </summary>
public class tk2dUIMask : MonoBehaviour
{
	public tk2dBaseSprite.Anchor anchor = tk2dBaseSprite.Anchor.MiddleCenter;
	public Vector2 size = new Vector2(1f, 1f);
	public float depth = 1f;

	public void Build()
	{
		BoxCollider pCollider = GetComponent<BoxCollider>();
		if (pCollider == null)
			return;
		Vector2 vAnchor = tk2dSpriteCollectionData.AnchorToFraction(anchor);
		pCollider.center = new Vector3((0.5f - vAnchor.x) * size.x, (vAnchor.y - 0.5f) * size.y, 0f);
		pCollider.size = new Vector3(size.x, size.y, depth);
	}
}

/// <summary>
/// A scroll position from 0 to 1. Setting Value raises OnScroll; the fixed steps move it by
/// fixedScrollPercent.
/// </summary>
public class tk2dUIScrollbar : MonoBehaviour
{
	public float fixedScrollPercent = 0.1f;

	private float m_fValue;

	public event Action<tk2dUIScrollbar> OnScroll;

	public float Value
	{
		get { return m_fValue; }
		set
		{
			m_fValue = Mathf.Clamp01(value);
			if (OnScroll != null)
				OnScroll(this);
		}
	}

	public void SetScrollPercentWithoutEvent(float fPercent)
	{
		m_fValue = Mathf.Clamp01(fPercent);
	}

	public void ScrollUpFixed()
	{
		Value = m_fValue - fixedScrollPercent;
	}

	public void ScrollDownFixed()
	{
		Value = m_fValue + fixedScrollPercent;
	}
}
