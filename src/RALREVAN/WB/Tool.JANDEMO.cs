/*
 * Base class for world input tools. It keeps an active flag that Activate and Deactivate toggle.
 * Touch handlers come in pairs, one for when the tool is active and one for when it is not.
 * Subclasses override the policy queries to opt into behaviors. Coroutines started for the tool go
 * through a private tracker group, so they can be stopped all together or by the context string
 * given when they were tracked.
 */
using System.Collections;
using UnityEngine;
using RALREVAN.Util;
namespace RALREVAN.WB {
  public abstract class Tool : ICoroutineTrackable {
    private bool m_bActive = false;
    private CoroutineTrackerGroup m_pCoroutineTrackerGroup = new CoroutineTrackerGroup();
    public bool Active => m_bActive;
    /// <summary>
    /// Overrides that skip the base call leave Active unchanged.
    /// </summary>
    public virtual void Activate() {
      m_bActive = true;
    }
    public virtual void Deactivate() {
      m_bActive = false;
    }
    public virtual void Update(float fDeltaTime, bool bActiveTool) {
    }
    public virtual void Notify_WorldViewChanged() {
    }
    public virtual void Notify_WorldObjectChangedState(WorldObject pWorldObject) {
    }
    /// <summary>
    /// Every touch handler here returns false; subclasses return their own result when they act on
    /// the touch.
    /// </summary>
    public virtual bool Handle_TouchDownAtGridLocation_WhenActive(Vector2 vTouchLocation, Vector2 vPreciseGridLocation) {
      return false;
    }
    /// <summary>
    /// By default the user may still drag the world view, and edge auto-scroll stays off.
    /// </summary>
    public virtual bool Handle_TouchMoveAtGridLocation_WhenActive(Vector2 vTouchLocation, Vector2 vPreciseGridLocation, out bool bAllowUserControlledWorldViewMovement, out bool bAllowWorldViewAutoScroll) {
      bAllowUserControlledWorldViewMovement = true;
      bAllowWorldViewAutoScroll = false;
      return false;
    }
    public virtual bool Handle_TouchClickAtGridLocation_WhenActive(Vector2 vTouchLocation, Vector2 vPreciseGridLocation) {
      return false;
    }
    public virtual bool Handle_TouchUpAtGridLocation_WhenActive(Vector2 vTouchLocation, Vector2 vPreciseGridLocation) {
      return false;
    }
    /// <summary>
    /// The pinch default leaves user pinching of the world view allowed.
    /// </summary>
    public virtual bool Handle_TouchPinchAtGridLocation_WhenActive(Vector2 vTouchLocation0, Vector2 vTouchLocation1, Vector2 vPreciseGridLocation0, Vector2 vPreciseGridLocation1, out bool bAllowUserControlledWorldViewPinch) {
      bAllowUserControlledWorldViewPinch = true;
      return false;
    }
    public virtual bool Handle_TouchDownAtGridLocation_WhenInactive(Vector2 vTouchLocation, Vector2 vPreciseGridLocation) {
      return false;
    }
    public virtual bool Handle_TouchMoveAtGridLocation_WhenInactive(Vector2 vTouchLocation, Vector2 vPreciseGridLocation, out bool bAllowUserControlledWorldViewMovement, out bool bAllowWorldViewAutoScroll) {
      bAllowUserControlledWorldViewMovement = true;
      bAllowWorldViewAutoScroll = false;
      return false;
    }
    public virtual bool Handle_TouchClickAtGridLocation_WhenInactive(Vector2 vTouchLocation, Vector2 vPreciseGridLocation) {
      return false;
    }
    public virtual bool Handle_TouchUpAtGridLocation_WhenInactive(Vector2 vTouchLocation, Vector2 vPreciseGridLocation) {
      return false;
    }
    public virtual bool Handle_TouchPinchAtGridLocation_WhenInactive(Vector2 vTouchLocation0, Vector2 vTouchLocation1, Vector2 vPreciseGridLocation0, Vector2 vPreciseGridLocation1, out bool bAllowUserControlledWorldViewPinch) {
      bAllowUserControlledWorldViewPinch = true;
      return false;
    }
    /// <summary>
    /// All policy queries default to false, so a tool opts in to each behavior by overriding it.
    /// </summary>
    public virtual bool AllowAutoScrollNearScreenEdge() {
      return false;
    }
    public virtual bool AllowResourceDooberCollectionToCancelTool() {
      return false;
    }
    public virtual bool AllowModalPopupsWhileActive() {
      return false;
    }
    public virtual bool AllowActiveFunctionsWhenVisiting() {
      return false;
    }
    public virtual bool AllowInactiveFunctionsWhenVisiting() {
      return false;
    }
    public virtual bool AllowRunWithOtherActiveTools() {
      return false;
    }
    public virtual bool AllowInactiveFunctionsWithActiveTools() {
      return false;
    }
    /// <summary>
    /// Tagging a coroutine with a context lets StopAllTrackedCoroutinesForContext stop just that
    /// set later.
    /// </summary>
    public IEnumerator TrackCoroutine(IEnumerator coroutine, string strContext = "") {
      return m_pCoroutineTrackerGroup.TrackCoroutine(coroutine, strContext);
    }
    /// <summary>
    /// Stops every coroutine tracked through this tool, whatever its context.
    /// </summary>
    public void StopAllTrackedCoroutines() {
      m_pCoroutineTrackerGroup.StopAllTrackedCoroutines();
    }
    public void StopAllTrackedCoroutinesForContext(string strContext) {
      m_pCoroutineTrackerGroup.StopAllTrackedCoroutinesForContext(strContext);
    }
  }
}
