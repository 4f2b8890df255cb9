/*
 * Maps a scroll fraction from 0 to 1 onto the local offset of a content container along one axis.
 * The scroll is driven by a scrollbar, by the mouse wheel while the pointer hovers the background
 * item, or by swiping on that item with inertia. Pressing the background subscribes
 * BackgroundOverUpdate to the manager's per-frame input update. That update follows the drag, then
 * lets the content coast with a decaying velocity, and unsubscribes once movement stops or hits an
 * edge. Down, up and click events report the touch with y flipped against the scaled screen
 * height; move events pass the raw position.
 */
using System;
using System.Runtime.CompilerServices;
using UnityEngine;

namespace RALREVAN.TK2D
{
[AddComponentMenu("2D Toolkit/UI/tk2dUIScrollableArea")]
public class ScrollableArea : BaseBehaviour
{
    public enum Axes
    {
        XAxis = 0,
        YAxis = 1
    }

    [SerializeField]
    private float contentLength = 1f;

    [SerializeField]
    private float visibleAreaLength = 1f;

    public Axes scrollAxes = Axes.YAxis;

    public bool allowSwipeScrolling = true;

    public bool allowScrollWheel = true;

    /// <summary>
    /// The main-axis drag since the press must exceed this distance, in touch-position units,
    /// before swipe scrolling starts and child presses are cleared.
    /// </summary>
    private const float SWIPE_SCROLLING_FIRST_SCROLL_THRESHOLD = 0.02f;

    private Vector3 swipeScrollingPressDownStartLocalPos = Vector3.zero;

    private Vector3 swipeScrollingContentStartLocalPos = Vector3.zero;

    private Vector3 swipeScrollingContentDestLocalPos = Vector3.zero;

    /// <summary>
    /// Touch position from the previous swipe frame; the per-frame difference from it becomes
    /// swipeCurrVelocity.
    /// </summary>
    private Vector2 swipePrevScrollingContentPressPos = Vector3.zero;

    public GameObject contentContainer;

    public tk2dUIScrollbar scrollBar;

    public tk2dUIItem backgroundUIItem;

    private bool isBackgroundButtonDown;

    private bool isBackgroundButtonOver;

    private bool isSwipeScrollingInProgress;

    private float swipeCurrVelocity;

    /// <summary>
    /// Cross-axis drag since the press, sign-adjusted per axis, exposed through
    /// GetOrthogonalRelativeDragOffset.
    /// </summary>
    private float m_fOrthogonalRelativeDragOffset;

    private bool m_bEnabled;

    private bool m_bIsLocked;

    private bool m_bIsLockedInMainAxisOnly;

    /// <summary>
    /// Path length the touch has travelled since the last press, compared against the tuning
    /// threshold in HasDraggedTooFarToAllowClick.
    /// </summary>
    private float m_fTouchDistanceTraveledWithButtonDown;

    private Vector2 m_vPreviousTouchPosition;

    /// <summary>
    /// Wheel step applied directly to Value when no scrollbar is assigned; 0.1 is a tenth of the
    /// full range.
    /// </summary>
    private const float WITHOUT_SCROLLBAR_FIXED_SCROLL_WHEEL_PERCENT = 0.1f;

    /// <summary>
    /// Current scroll fraction, kept between 0 and 1 by the Value setter but written directly
    /// during swipes.
    /// </summary>
    private float percent;

    public event Action<Vector2> OnClickEvent;

    public event Action<Vector2> OnDownEvent;

    public event Action<Vector2, bool> OnMoveEvent;

    public event Action<Vector2> OnUpEvent;

    public float ContentLength
    {
        get
        {
            return contentLength;
        }
        set
        {
            // The visible length is passed as both old and new value, so only the content length
            // changes and the offset is preserved.
            ContentLengthVisibleAreaLengthChange(contentLength, value, visibleAreaLength, visibleAreaLength);
        }
    }

    public float VisibleAreaLength
    {
        get
        {
            return visibleAreaLength;
        }
        set
        {
            ContentLengthVisibleAreaLengthChange(contentLength, contentLength, visibleAreaLength, value);
        }
    }

    public float Value
    {
        get
        {
            return percent;
        }
        set
        {
            // Out-of-range input is clamped rather than rejected; for example 1.3 becomes 1 and
            // -0.2 becomes 0.
            value = Mathf.Clamp(value, 0f, 1f);
            if (value != percent)
            {
                UnpressAllUIItemChildren();
            }
            percent = value;
            if (scrollBar != null)
            {
                // Uses the no-event setter because ScrollBarMove, which is subscribed to OnScroll,
                // itself sets Value.
                scrollBar.SetScrollPercentWithoutEvent(percent);
            }
            SetContentPosition();
        }
    }

    public void OnEnable()
    {
        // The flag keeps repeated OnEnable calls from adding the handlers twice.
        if (!m_bEnabled)
        {
            if (scrollBar != null)
            {
                scrollBar.OnScroll += ScrollBarMove;
            }
            if (backgroundUIItem != null)
            {
                backgroundUIItem.OnDown += BackgroundButtonDown;
                backgroundUIItem.OnMove += BackgroundButtonMove;
                backgroundUIItem.OnRelease += BackgroundButtonRelease;
                backgroundUIItem.OnHoverOver += BackgroundButtonHoverOver;
                backgroundUIItem.OnHoverOut += BackgroundButtonHoverOut;
                backgroundUIItem.OnUp += BackgroundButtonUp;
            }
            m_bEnabled = true;
        }
    }

    public void OnDisable()
    {
        if (m_bEnabled)
        {
            if (scrollBar != null)
            {
                scrollBar.OnScroll -= ScrollBarMove;
            }
            if (backgroundUIItem != null)
            {
                backgroundUIItem.OnDown -= BackgroundButtonDown;
                backgroundUIItem.OnMove -= BackgroundButtonMove;
                backgroundUIItem.OnRelease -= BackgroundButtonRelease;
                backgroundUIItem.OnHoverOver -= BackgroundButtonHoverOver;
                backgroundUIItem.OnHoverOut -= BackgroundButtonHoverOut;
                backgroundUIItem.OnUp -= BackgroundButtonUp;
            }
            // The wheel handler is subscribed only while hovering, so it is removed here only in
            // that state.
            if (isBackgroundButtonOver)
            {
                if (tk2dUIManager.Instance != null)
                {
                    tk2dUIManager.Instance.OnScrollWheelChange -= BackgroundHoverOverScrollWheelChange;
                }
                isBackgroundButtonOver = false;
            }
            isBackgroundButtonDown = false;
            // Removes the per-frame update in case a swipe or coast was running when the component
            // was disabled.
            if (tk2dUIManager.Instance != null)
            {
                tk2dUIManager.Instance.OnInputUpdate -= BackgroundOverUpdate;
            }
            swipeCurrVelocity = 0f;
            m_bEnabled = false;
        }
    }

    private void Start()
    {
        // Hides the scrollbar at startup when the content already fits.
        UpdateScrollbarActiveState();
    }

    private void BackgroundHoverOverScrollWheelChange(float mouseWheelChange)
    {
        // A positive wheel change moves toward the start, lowering Value, and a negative one
        // raises it; zero does nothing.
        if (mouseWheelChange > 0f)
        {
            if (scrollBar)
            {
                scrollBar.ScrollUpFixed();
            }
            else
            {
                Value -= WITHOUT_SCROLLBAR_FIXED_SCROLL_WHEEL_PERCENT;
            }
        }
        else if (mouseWheelChange < 0f)
        {
            if (scrollBar)
            {
                scrollBar.ScrollDownFixed();
            }
            else
            {
                Value += WITHOUT_SCROLLBAR_FIXED_SCROLL_WHEEL_PERCENT;
            }
        }
    }

    private void ScrollBarMove(tk2dUIScrollbar scrollBar)
    {
        // Scrollbar input takes over: any coasting is stopped and an active background press is
        // ended.
        Value = scrollBar.Value;
        StopScrollMovement();
        if (isBackgroundButtonDown)
        {
            BackgroundButtonRelease();
        }
    }

    /// <summary>
    /// Content offset in scroll space; x is negated so a larger offset moves the content left. For
    /// example, a localPosition of (-3, 2, 0) reads as (3, 2, 0).
    /// </summary>
    private Vector3 ContentContainerOffset
    {
        get
        {
            return Vector3.Scale(new Vector3(-1f, 1f, 1f), contentContainer.transform.localPosition);
        }
        set
        {
            contentContainer.transform.localPosition = Vector3.Scale(new Vector3(-1f, 1f, 1f), value);
        }
    }

    public float GetScrollOffset()
    {
        if (scrollAxes == Axes.XAxis)
        {
            return ContentContainerOffset.x;
        }
        return ContentContainerOffset.y;
    }

    public float GetOrthogonalRelativeDragOffset()
    {
        return m_fOrthogonalRelativeDragOffset;
    }

    public float GetScrollVelocity()
    {
        return swipeCurrVelocity;
    }

    /// <summary>
    /// Writes the container position directly; percent and the scrollbar are not updated.
    /// </summary>
    public void SetScrollOffset(float fOffset)
    {
        Vector3 localPosition = contentContainer.transform.localPosition;
        if (scrollAxes == Axes.XAxis)
        {
            localPosition.x = -fOffset;
        }
        else
        {
            localPosition.y = fOffset;
        }
        contentContainer.transform.localPosition = localPosition;
    }

    public bool IsScrollingInProgress()
    {
        return isSwipeScrollingInProgress;
    }

    public bool DoesUserHaveControl()
    {
        return isBackgroundButtonDown;
    }

    public void StopScrollMovement()
    {
        swipeCurrVelocity = 0f;
        isSwipeScrollingInProgress = false;
        // Leaving the per-frame update ends both drag tracking and coasting until the next press.
        tk2dUIManager.Instance.OnInputUpdate -= BackgroundOverUpdate;
    }

    public bool HasDraggedTooFarToAllowClick()
    {
        return m_fTouchDistanceTraveledWithButtonDown >= JSONData.Get.Tuning_TK2D.ScrollableMenus.DragThresholdToAllowClick.Float;
    }

    public void LockScrollMovement()
    {
        // While locked, the frame that first crosses the swipe threshold returns before child
        // presses are cleared and before the destination is set.
        m_bIsLocked = true;
    }

    public void UnlockScrollMovement()
    {
        m_bIsLocked = false;
    }

    public void LockScrollMovementInMainAxisOnly()
    {
        // While this lock is set, the swipe destination stays at the press-time offset, because
        // the drag delta is not added.
        m_bIsLockedInMainAxisOnly = true;
    }

    public void UnlockScrollMovementInMainAxisOnly()
    {
        m_bIsLockedInMainAxisOnly = false;
    }

    private void SetContentPosition()
    {
        Vector3 contentContainerOffset = ContentContainerOffset;
        // With content 10, visible 4 and Value 0.5, the offset is (10 - 4) * 0.5 = 3; content
        // shorter than the view gives a negative result, which is clamped to 0.
        float scrollOffset = (contentLength - visibleAreaLength) * Value;
        if (scrollOffset < 0f)
        {
            scrollOffset = 0f;
        }
        if (scrollAxes == Axes.XAxis)
        {
            contentContainerOffset.x = scrollOffset;
        }
        else if (scrollAxes == Axes.YAxis)
        {
            contentContainerOffset.y = scrollOffset;
        }
        ContentContainerOffset = contentContainerOffset;
    }

    private void BackgroundButtonUp()
    {
    }

    private void BackgroundButtonMove()
    {
    }

    private void BackgroundButtonDown()
    {
        // OnDownEvent fires even when swipe scrolling is disabled.
        Vector2 position = backgroundUIItem.Touch.GetPosition();
        if (this.OnDownEvent != null)
        {
            Vector2 flippedPosition = position;
            // Flips y to measure from the top: scaled device height, minus twice the top bar
            // height, minus the touch y.
            flippedPosition.y = MTLTK2D.Get.ScaledDeviceHeight - 2f * LetterBoxManager.Get.GetTopBarHeight() - position.y;
            this.OnDownEvent(flippedPosition);
        }
        if (!allowSwipeScrolling)
        {
            return;
        }
        // Skips subscribing if the update is already running for a press or a coast, to avoid a
        // double subscription.
        if (!isBackgroundButtonDown && !isSwipeScrollingInProgress)
        {
            tk2dUIManager.Instance.OnInputUpdate += BackgroundOverUpdate;
        }
        // Stores the press point and starting offset; UpdateSwipeScrollDestinationPosition
        // measures each drag from these.
        swipeScrollingPressDownStartLocalPos = position;
        swipePrevScrollingContentPressPos = swipeScrollingPressDownStartLocalPos;
        swipeScrollingContentStartLocalPos = ContentContainerOffset;
        swipeScrollingContentDestLocalPos = swipeScrollingContentStartLocalPos;
        isBackgroundButtonDown = true;
        swipeCurrVelocity = 0f;
        m_fTouchDistanceTraveledWithButtonDown = 0f;
        m_vPreviousTouchPosition = position;
    }

    private void BackgroundOverUpdate()
    {
        Vector2 position = backgroundUIItem.Touch.GetPosition();
        if (isBackgroundButtonDown)
        {
            // Recomputes the destination and velocity only while the finger is down; after release
            // the last velocity drives the coast.
            UpdateSwipeScrollDestinationPosition();
        }
        if (isSwipeScrollingInProgress)
        {
            if (this.OnMoveEvent != null)
            {
                this.OnMoveEvent(position, isBackgroundButtonDown);
            }
            // Distance keeps growing during a coast after release too; it is reset on the next
            // press.
            m_fTouchDistanceTraveledWithButtonDown += Vector2.Distance(m_vPreviousTouchPosition, position);
            m_vPreviousTouchPosition = position;
            float destOffset = 0f;
            if (scrollAxes == Axes.XAxis)
            {
                destOffset = swipeScrollingContentDestLocalPos.x;
            }
            else if (scrollAxes == Axes.YAxis)
            {
                destOffset = swipeScrollingContentDestLocalPos.y;
            }
            float minOffset = 0f;
            float maxOffset = Mathf.Max(0f, contentLength - visibleAreaLength);
            if (isBackgroundButtonDown)
            {
                // While pressed, the destination is hard-clamped to the range from 0 to
                // contentLength - visibleAreaLength.
                if (destOffset < minOffset)
                {
                    destOffset = minOffset;
                }
                else if (destOffset > maxOffset)
                {
                    destOffset = maxOffset;
                }
                if (scrollAxes == Axes.XAxis)
                {
                    swipeScrollingContentDestLocalPos.x = destOffset;
                }
                else if (scrollAxes == Axes.YAxis)
                {
                    swipeScrollingContentDestLocalPos.y = destOffset;
                }
                ContentContainerOffset = swipeScrollingContentDestLocalPos;
            }
            else
            {
                // After release, reaching or passing either edge, including sitting exactly at 0,
                // clamps the offset and ends the coast.
                if (destOffset <= minOffset || destOffset >= maxOffset)
                {
                    if (destOffset < minOffset)
                    {
                        destOffset = minOffset;
                    }
                    else if (destOffset > maxOffset)
                    {
                        destOffset = maxOffset;
                    }
                    swipeCurrVelocity = 0f;
                    isSwipeScrollingInProgress = false;
                    tk2dUIManager.Instance.OnInputUpdate -= BackgroundOverUpdate;
                }
                else if (swipeCurrVelocity != 0f)
                {
                    // Velocity is a per-frame touch delta scaled by deltaTime * 20, then decayed
                    // by Lerp toward 0. With a velocity of 0.1 and a deltaTime of 0.02, the
                    // content moves 0.04 and the velocity becomes 0.095.
                    destOffset += swipeCurrVelocity * tk2dUITime.deltaTime * 20f;
                    if (swipeCurrVelocity > 0.001f || swipeCurrVelocity < -0.001f)
                    {
                        swipeCurrVelocity = Mathf.Lerp(swipeCurrVelocity, 0f, tk2dUITime.deltaTime * 2.5f);
                    }
                    else
                    {
                        // Velocities within ±0.001 snap to 0, so the next frame takes the stop
                        // branch and unsubscribes.
                        swipeCurrVelocity = 0f;
                    }
                }
                else
                {
                    isSwipeScrollingInProgress = false;
                    tk2dUIManager.Instance.OnInputUpdate -= BackgroundOverUpdate;
                }
                if (scrollAxes == Axes.XAxis)
                {
                    swipeScrollingContentDestLocalPos.x = destOffset;
                }
                else if (scrollAxes == Axes.YAxis)
                {
                    swipeScrollingContentDestLocalPos.y = destOffset;
                }
                ContentContainerOffset = swipeScrollingContentDestLocalPos;
            }
            {
                // Derives percent from the actual offset and writes it directly, so the Value
                // setter does not reposition the content again. With zero range the result is 0
                // instead of a division by zero.
                float newPercent = percent;
                float currentOffset = (scrollAxes != Axes.XAxis) ? ContentContainerOffset.y : ContentContainerOffset.x;
                float scrollRange = Mathf.Max(0f, contentLength - visibleAreaLength);
                if (scrollRange == 0f)
                {
                    newPercent = 0f;
                }
                else
                {
                    newPercent = currentOffset / scrollRange;
                }
                percent = newPercent;
                if (scrollBar != null)
                {
                    scrollBar.SetScrollPercentWithoutEvent(newPercent);
                }
            }
        }
    }

    private void UpdateSwipeScrollDestinationPosition()
    {
        Vector3 touchPosition = backgroundUIItem.Touch.GetPosition();
        Vector3 dragDelta = touchPosition - swipeScrollingPressDownStartLocalPos;
        // Negating x matches the negated x in ContentContainerOffset, so content follows the
        // finger on both axes.
        dragDelta.x = dragDelta.x * -1f;
        float mainAxisDrag = 0f;
        if (scrollAxes == Axes.XAxis)
        {
            mainAxisDrag = dragDelta.x;
            // For the X axis, velocity is the negated change in touch x since the last swipe
            // frame, matching the flipped drag.
            swipeCurrVelocity = 0f - (touchPosition.x - swipePrevScrollingContentPressPos.x);
            m_fOrthogonalRelativeDragOffset = 0f - dragDelta.y;
        }
        else if (scrollAxes == Axes.YAxis)
        {
            mainAxisDrag = dragDelta.y;
            swipeCurrVelocity = touchPosition.y - swipePrevScrollingContentPressPos.y;
            m_fOrthogonalRelativeDragOffset = dragDelta.x;
        }
        // On the first crossing of the threshold, child presses are cleared so items under the
        // finger do not keep a press that turns into a scroll.
        if (!isSwipeScrollingInProgress && Mathf.Abs(mainAxisDrag) > SWIPE_SCROLLING_FIRST_SCROLL_THRESHOLD)
        {
            isSwipeScrollingInProgress = true;
            if (m_bIsLocked)
            {
                return;
            }
            tk2dUIManager.Instance.OverrideClearAllChildrenPresses(backgroundUIItem);
        }
        if (isSwipeScrollingInProgress)
        {
            Vector3 destination = swipeScrollingContentStartLocalPos;
            if (!m_bIsLockedInMainAxisOnly)
            {
                destination += dragDelta;
            }
            // Only the main-axis component follows the drag; the other axes keep their current
            // offset.
            destination.z = ContentContainerOffset.z;
            if (scrollAxes == Axes.XAxis)
            {
                destination.y = ContentContainerOffset.y;
            }
            else if (scrollAxes == Axes.YAxis)
            {
                destination.x = ContentContainerOffset.x;
            }
            destination.z = ContentContainerOffset.z;
            swipeScrollingContentDestLocalPos = destination;
            // The previous position advances only while swiping, so before the threshold is
            // crossed the velocity is measured from the press point.
            swipePrevScrollingContentPressPos = touchPosition;
        }
    }

    private void BackgroundButtonRelease()
    {
        // OnUpEvent fires before the swipe check, so it is raised even when swiping is disabled.
        Vector2 position = backgroundUIItem.Touch.GetPosition();
        if (this.OnUpEvent != null)
        {
            Vector2 flippedPosition = position;
            flippedPosition.y = MTLTK2D.Get.ScaledDeviceHeight - 2f * LetterBoxManager.Get.GetTopBarHeight() - position.y;
            this.OnUpEvent(flippedPosition);
        }
        if (!allowSwipeScrolling)
        {
            return;
        }
        if (isBackgroundButtonDown)
        {
            m_fTouchDistanceTraveledWithButtonDown += Vector2.Distance(m_vPreviousTouchPosition, position);
            m_vPreviousTouchPosition = position;
            // Counts as a click if no swipe started, or if the total travel stays under the
            // threshold. Otherwise the update keeps running so the content coasts with its last
            // velocity.
            bool isClick = !isSwipeScrollingInProgress || !HasDraggedTooFarToAllowClick();
            if (isClick)
            {
                tk2dUIManager.Instance.OnInputUpdate -= BackgroundOverUpdate;
                isSwipeScrollingInProgress = false;
                if (this.OnClickEvent != null)
                {
                    Vector2 flippedPosition = position;
                    flippedPosition.y = MTLTK2D.Get.ScaledDeviceHeight - 2f * LetterBoxManager.Get.GetTopBarHeight() - position.y;
                    this.OnClickEvent(flippedPosition);
                }
            }
        }
        // Cleared in every case, including when swiping is disabled, so a press never outlives its
        // release.
        isBackgroundButtonDown = false;
    }

    private void BackgroundButtonHoverOver()
    {
        if (allowScrollWheel)
        {
            if (!isBackgroundButtonOver)
            {
                // Subscribes the wheel handler only on the first hover, so repeated hover-over
                // calls do not stack handlers.
                tk2dUIManager.Instance.OnScrollWheelChange += BackgroundHoverOverScrollWheelChange;
            }
            isBackgroundButtonOver = true;
        }
    }

    private void BackgroundButtonHoverOut()
    {
        if (isBackgroundButtonOver)
        {
            tk2dUIManager.Instance.OnScrollWheelChange -= BackgroundHoverOverScrollWheelChange;
        }
        isBackgroundButtonOver = false;
    }

    private void UpdateScrollbarActiveState()
    {
        // The scrollbar is shown only when the content is strictly longer than the visible area;
        // equal lengths hide it.
        bool isScrollbarNeeded = contentLength > visibleAreaLength;
        if (scrollBar != null && scrollBar.gameObject.activeSelf != isScrollbarNeeded)
        {
            // Changes the active state only when it differs from the current one.
            tk2dUIBaseItemControl.ChangeGameObjectActiveState(scrollBar.gameObject, isScrollbarNeeded);
        }
    }

    private void ContentLengthVisibleAreaLengthChange(float prevContentLength, float newContentLength, float prevVisibleAreaLength, float newVisibleAreaLength)
    {
        // Keeps the same absolute offset. With content 10, visible 4 and Value 0.5 the offset is
        // 3; if the content grows to 16, the new Value is 3 / 12 = 0.25. A zero new range gives 0.
        float rescaledValue = ((!(newContentLength - newVisibleAreaLength != 0f)) ? 0f : ((prevContentLength - prevVisibleAreaLength) * Value / (newContentLength - newVisibleAreaLength)));
        contentLength = newContentLength;
        visibleAreaLength = newVisibleAreaLength;
        UpdateScrollbarActiveState();
        // Both lengths are assigned before Value is set, so SetContentPosition uses the new range;
        // the setter clamps the rescaled fraction.
        Value = rescaledValue;
    }

    private void UnpressAllUIItemChildren()
    {
    }
}
}
