using System;
using System.Collections;
using System.Collections.Generic;
using RALREVAN.Util;
using UnityEngine;

namespace RALREVAN.TK2D
{
  /// <summary>
  /// I use this to help me write animated backgrounds for tutorials, story segments, etc.
  /// </summary>
  public class Menu_ScriptedPresentation : Menu_Base
  {
    /// <summary>
    /// Maps each IDName / instance-handle thing to a visual.
    /// </summary>
    private Dictionary<string,RALREVANVisual2D> m_dct_strAssetID_to_pVisual = new Dictionary<string,RALREVANVisual2D>();
    /// <summary>
    /// The scripted presentation config.  Used when you need to pull out a value for an ID.
    /// </summary>
    private JSON_AssetMap_TK2D.JSON_Menu_ScriptedPresentationConfig m_pScriptedPresentationConfig = null;
    /// <summary>
    /// We can also show some particular render layer. We use a custom one for Scripted Presentations.
    /// </summary>
    protected int m_iScriptedPresentationRenderLayer = 8;

    /// <summary>
    /// Set only by CreateScriptedPresentation and cleared by StopScriptedPresentation. While true,
    /// Update treats an idle director script as finished and restarts it.
    /// </summary>
    private bool m_bScriptPresentationStarted = false;
    /// <summary>
    /// Should not repeat if reload or is showing/hiding. So we have to track this simple non-showing reset.
    /// </summary>
    private bool m_bInitialScriptPresentationFinished = false;
    /// <summary>
    /// Are you wondering why I typed JSON_Menu_ScriptedPresentation instead of putting "using JSON_AssetMap_TK2D;"?  Because
    /// it conflicts with Menu_ScriptedPresentation.  Capiche?
    /// </summary>
    protected JSON_AssetMap_TK2D.JSON_Menu_ScriptedPresentationConfig ScriptedPresentationConfig { get { return m_pScriptedPresentationConfig; } }

    #region -------------------- Base Overrides ------------------------

    /// <summary>
    /// Coroutines are stopped before the presentation is torn down, so no running move or scale
    /// step touches a visual after SafeDestroyAndClear has emptied the map.
    /// </summary>
    public override void Destroy()
    {
      StopAllTrackedCoroutines();
      StopScriptedPresentation();
      base.Destroy();
    }
    public override void Update (float fDeltaTime)
    {
      base.Update (fDeltaTime);
      // If it was just now we created, but we stopped running, be sure to notify.
      if (Showing && m_bScriptPresentationStarted && !DirectorScriptRunner.Get.IsRunningFileAndScript(m_pScriptedPresentationConfig.DirectorScript))
      {
        // NOTE: Do not repeat on a hide/show of menu.
        if (!m_bInitialScriptPresentationFinished)
        {
          // The flag is set before the notify call, so an override that hides or reshows the menu
          // cannot fire the finish notice twice. The finish notice fires once per
          // CreateScriptedPresentation call.
          m_bInitialScriptPresentationFinished = true;
          Notify_ScriptPresentationFinished();
        }
        // Restart from scratch.
        RALREVANEngine.Get.StartCoroutine(TrackCoroutine(DirectorScriptRunner.Get.RunDirectorScript(m_pScriptedPresentationConfig.DirectorScript), string.Empty));
      }
    }

    /// <summary>
    /// If we ever changed resolution / device orientation, then we stop the scripted presentation and start it up again.
    /// </summary>
    public override void Notify_DeviceOrientationChanged()
    {
      base.Notify_DeviceOrientationChanged();
      if (m_bScriptPresentationStarted)
      {
        // StopScriptedPresentation nulls the config field, so it is kept in a local first to
        // rebuild from. Visuals are destroyed and recreated, and the script starts over from the
        // beginning.
        JSON_AssetMap_TK2D.JSON_Menu_ScriptedPresentationConfig pConfig = m_pScriptedPresentationConfig;
        StopScriptedPresentation();
        CreateScriptedPresentation(pConfig);
      }
    }

    #endregion -------------------- Base Overrides ------------------------

    #region -------------- Custom Actions Available for Use -----------------


    /// <summary>
    /// A visual ID already in the map is only reshown, so strAssetID, strDepth and bAnimated are
    /// ignored for it. Flip is only applied when true, so passing false never unflips an existing
    /// visual. Scale, then parent, then position are applied in that order because the position is
    /// relative to the parent just set.
    /// </summary>
    public void ShowAsset(string strVisualID, string strAssetID, string strPositionID, string strDepth, bool bAnimated, string strScaleID, string strParentVisualID, bool bFlipped = false) {
      // We allow duplicate calling to show to make sure the item is shown. Also some items could have just been hidden.
      if (m_dct_strAssetID_to_pVisual.ContainsKey(strVisualID))
        m_dct_strAssetID_to_pVisual[strVisualID].SetShow(true, false);
      else if (bAnimated)
        CreateSpineObject(strVisualID, strAssetID, strDepth);
      else
        CreateSprite(strVisualID, strAssetID, strDepth);
      // Flip
      if (bFlipped) m_dct_strAssetID_to_pVisual[strVisualID].SetFlip(bFlipped);
      // Scale
      if (!string.IsNullOrEmpty(strScaleID)) ChangeAssetScale(strVisualID, strScaleID);
      // Set Parent. Doesn't matter if the parent this is assigned to already is removed or hidden or anything. It works as seen in a test file.
      if (!string.IsNullOrEmpty(strParentVisualID))
        ChangeAssetParent(strVisualID, strParentVisualID, null);
      // Set Position
      if (!string.IsNullOrEmpty(strPositionID))
        m_dct_strAssetID_to_pVisual[strVisualID].SetPositionXY(GetPositionFromConfig(strPositionID));
    }
    public void HideAsset(string strVisualID)
    {
      AssertAssetIsCreated(strVisualID);
      m_dct_strAssetID_to_pVisual[strVisualID].SetShow(false, false);
    }
    public IEnumerator Handle_MoveAsset(string strVisualID, string strDestinationPositionID, string strTimeID, float fMoveExponent, Util.Math.SinusoidShape eSinusoidShape)
    {
      AssertAssetIsCreated(strVisualID);
      // If quick mode, then just make it 0.1f of a second.
      float fTime = DebugOptions.Get.QuickDirectorScript ? 0.1f : GetTimeFromConfig(strTimeID);
      // Get start and end positions.
      Vector2 vStartPosition = m_dct_strAssetID_to_pVisual[strVisualID].GetPositionXY();
      // The start point is wherever the visual is now, so it moves from where an earlier step left
      // it rather than from a config position.
      Vector2 vDestinationPosition = GetPositionFromConfig(strDestinationPositionID);
      // Now we make a fake progressor to do the interpolation. We'd do it here actually, but I want to reuse the same format of the files
      // as AssetMap uses.
      Progressor_0to1 pProg = new Progressor_0to1(fTime);
      // A do/while always runs at least one frame, so a time of 0 still lands exactly on the
      // destination on the first update.
      do
      {
        pProg.Update(RALREVANEngine.Get.DeltaTime);
        float fProgress = pProg.Progress.MapToSinusoid(fMoveExponent, eSinusoidShape);
        Vector2 vCurrentPosition = vStartPosition.GetInterpolatedVectorPosition(vDestinationPosition, fProgress, true);
        m_dct_strAssetID_to_pVisual[strVisualID].SetPositionXY(vCurrentPosition);
        yield return CoroutineCaches.NextFrame;
      }
      while (!pProg.Finished);
    }
    /// <summary>
    /// Imagine it takes 1 second to go from the -1,0 to 0,0 speed. How long will it take to go from -1,0 to 1,0? 2 seconds. But use the speed var vs the time var.
    /// </summary>
    public IEnumerator Handle_MoveAssetUsingSpeed(string strVisualID, string strDestinationPositionID, string strSpeedID)
    {
      AssertAssetIsCreated(strVisualID);
      // In quick mode the speed value is not used, since the time below is forced to 0.1 s
      // regardless.
      float fSpeed = DebugOptions.Get.QuickDirectorScript ? 1000f : GetSpeedFromConfig(strSpeedID);
      // Get start and end positions.
      Vector2 vStartPosition = m_dct_strAssetID_to_pVisual[strVisualID].GetPositionXY();
      Vector2 vDestinationPosition = GetPositionFromConfig(strDestinationPositionID);
      // Get distance and time.
      float fDistance = Vector2.Distance(vStartPosition, vDestinationPosition);
      // Time = distance / speed. For example, a distance of 3 at speed 1.5 takes 2 s. A speed of 0
      // gives infinite time unless quick mode is on.
      float fTime = DebugOptions.Get.QuickDirectorScript ? 0.1f : fDistance / fSpeed;
      // Now we make a fake progressor to do the interpolation. We'd do it here actually, but I want to reuse the same format of the files
      // as AssetMap uses.
      Progressor_0to1 pProg = new Progressor_0to1(fTime);
      do
      {
        pProg.Update(RALREVANEngine.Get.DeltaTime);
        // An exponent of 1 with shape NONE gives a constant-speed move, so the configured speed
        // holds across the whole path.
        float fProgress = pProg.Progress.MapToSinusoid(1f, Util.Math.SinusoidShape.NONE);
        Vector2 vCurrentPosition = vStartPosition.GetInterpolatedVectorPosition(vDestinationPosition, fProgress, true);
        m_dct_strAssetID_to_pVisual[strVisualID].SetPositionXY(vCurrentPosition);
        yield return CoroutineCaches.NextFrame;
      }
      while (!pProg.Finished);
    }
    public IEnumerator Handle_ScaleAssetOverTimeForSize(string strVisualID, string strEndSizeID, string strTimeID)
    {
      AssertAssetIsCreated(strVisualID);
      // If quick mode, then just make it 0.1f of a second.
      float fTime = DebugOptions.Get.QuickDirectorScript ? 0.1f : GetTimeFromConfig(strTimeID);
      // We only support sprites that can be resized for now.
      RALREVANSprite pSprite = m_dct_strAssetID_to_pVisual[strVisualID] as RALREVANSprite;
      // Now temporarily set the sprite scale for the size to get the "end scale".
      Vector2 vStartScale = pSprite.GetScaleXY();
      // SetScaleForSize is used only to measure the end scale. The start scale is restored right
      // after, so the tween begins from the current look.
      pSprite.Sprite.SetScaleForSize(GetSizeFromConfig(strEndSizeID));
      Vector2 vEndScale = pSprite.GetScaleXY();
      // Fix the start scale.
      pSprite.SetScaleXY(vStartScale);
      // Now we make a fake progressor to do the interpolation. We'd do it here actually, but I want to reuse the same format of the files
      // as AssetMap uses.
      Progressor_0to1 pProg = new Progressor_0to1(fTime);
      do
      {
        pProg.Update(RALREVANEngine.Get.DeltaTime);
        // NOTE: We don't have an ease-out type of scale. Really? No knowledge?
        float fProgress = pProg.Progress;
        // Scale is tweened linearly on each axis, reusing the vector position lerp. For example,
        // from (1,1) to (2,3) at progress 0.5 gives (1.5,2).
        Vector2 vCurrentScale = vStartScale.GetInterpolatedVectorPosition(vEndScale, fProgress, true);
        m_dct_strAssetID_to_pVisual[strVisualID].SetScaleXY(vCurrentScale);
        yield return CoroutineCaches.NextFrame;
      }
      while (!pProg.Finished);
    }
    public void ChangeDepth(string strVisualID, string strDepth)
    {
      AssertAssetIsCreated(strVisualID);
      m_dct_strAssetID_to_pVisual[strVisualID].SetLocalDepth(GetDepth(strDepth));
    }
    public void ChangeAsset(string strVisualID, string strAssetID, bool bFlipped = false)
    {
      AssertAssetIsCreated(strVisualID);
      RALREVANVisual2D pVisual = m_dct_strAssetID_to_pVisual[strVisualID];
      (pVisual as RALREVANSprite).SafeSetSprite(GetAssetFromConfig(strAssetID));
      pVisual.SetFlip(bFlipped);
    }
    public void PlayAnimation(string strVisualID, string strAnimationID, bool bLooping)
    {
      AssertAssetIsCreated(strVisualID);
      // Skeleton-only action: for sprites the cast gives null and the call is silently skipped.
      RALREVAN.Spine.RALREVANSkeleton2D pSpineVisual = m_dct_strAssetID_to_pVisual[strVisualID] as RALREVAN.Spine.RALREVANSkeleton2D;
      if (pSpineVisual != null) pSpineVisual.PlayAnimation(GetAnimationFromConfig(strAnimationID), true, bLooping);
    }
    public void StopAnimation(string strVisualID)
    {
      AssertAssetIsCreated(strVisualID);
      RALREVAN.Spine.RALREVANSkeleton2D pSpineVisual = m_dct_strAssetID_to_pVisual[strVisualID] as RALREVAN.Spine.RALREVANSkeleton2D;
      if (pSpineVisual != null) pSpineVisual.StopAnimation(false);
    }

    /// <summary>
    /// Uses the scale id.  NOTE: This is a flat scale, and comparative, not in size.
    /// </summary>
    public void ChangeAssetScale(string strVisualID, string strScaleID)
    {
      AssertAssetIsCreated(strVisualID);
      m_dct_strAssetID_to_pVisual[strVisualID].SetScaleXY(GetScaleFromConfig(strScaleID));
    }
    /// <summary>
    /// Keeps aspect ratio. Making it smaller will not increase its scale.
    /// </summary>
    public void ChangeAssetScaleForSize(string strVisualID, string strSizeID)
    {
      AssertAssetIsCreated(strVisualID);
      // We only support sprites that can be resized for now.
      RALREVANSprite pSprite = m_dct_strAssetID_to_pVisual[strVisualID] as RALREVANSprite;
      pSprite.Sprite.SetScaleForSize(GetSizeFromConfig(strSizeID));
    }

    public void ChangeAssetParent(string strVisualID, string strParentVisualID, string strPositionID)
    {
      AssertAssetIsCreated(strVisualID);
      // WARNING: The position is relative to the new parent, so be sure to reset this if it's important.
      if (!string.IsNullOrEmpty(strParentVisualID))
      {
        AssertAssetIsCreated(strParentVisualID);
        // Reparenting keeps the old local position values under the new parent, so the on-screen
        // spot changes unless strPositionID is given.
        m_dct_strAssetID_to_pVisual[strVisualID].GetTransform().parent = m_dct_strAssetID_to_pVisual[strParentVisualID].GetTransform();
      }
      else
      {
        // With no parent ID, the visual goes back under the menu's position root, where all
        // visuals are first created.
        m_dct_strAssetID_to_pVisual[strVisualID].GetTransform().parent = PositionParent.transform;
      }
      if (!string.IsNullOrEmpty(strPositionID)) m_dct_strAssetID_to_pVisual[strVisualID].SetPositionXY(GetPositionFromConfig(strPositionID));
    }
    public IEnumerator Handle_WaitForTime(string strTimeID)
    {
      float fTime = DebugOptions.Get.QuickDirectorScript ? 0.1f : GetTimeFromConfig(strTimeID);
      // This waits in Unity scaled time, not the engine DeltaTime that the move and scale steps
      // advance by.
      yield return new WaitForSeconds(fTime);
    }
    public void ChangeAssetRotation(string strVisualID, float fRotation)
    {
      AssertAssetIsCreated(strVisualID);
      m_dct_strAssetID_to_pVisual[strVisualID].SetRotation(fRotation);
    }
    public void SetAssetColor(string strVisualID, Color pColor)
    {
      AssertAssetIsCreated(strVisualID);
      m_dct_strAssetID_to_pVisual[strVisualID].SetColor(pColor);
    }
    #endregion -------------- Custom Actions Available for Use -----------------

    #region -------------------- Internal Helper Functions ------------------------

    /// <summary>
    /// Derived menu classes should call this instead of making the default director script run happen in Show().
    /// </summary>
    protected virtual void CreateScriptedPresentation (JSON_AssetMap_TK2D.JSON_Menu_ScriptedPresentationConfig pScriptedPresentationConfig)
    {
      m_pScriptedPresentationConfig = pScriptedPresentationConfig;
      // The menu is registered under HandleID so director script commands can reach these actions.
      // StopScriptedPresentation removes it under the same ID.
      DirectorScriptRunner.Get.AddMenu(m_pScriptedPresentationConfig.HandleID, this);
      RALREVANEngine.Get.StartCoroutine(TrackCoroutine(DirectorScriptRunner.Get.RunDirectorScript(m_pScriptedPresentationConfig.DirectorScript), string.Empty));
      // The started flag is raised after the run begins, so Update can detect when the script is
      // no longer running.
      m_bScriptPresentationStarted = true;
      m_bInitialScriptPresentationFinished = false;
    }
    /// <summary>
    /// Make sure to override this if you have anything important to do when all the children are finished animating in.  :D Like 
    /// enable buttons.
    /// </summary>
    protected virtual void Notify_ScriptPresentationFinished()
    {
    }

    /// <summary>
    /// The depth string must name a LocalSpriteDepth member. Derived menus can override this to map
    /// other names.
    /// </summary>
    protected virtual int GetDepth(string strDepth) { return (int)(Extensions_String.ToEnum<LocalSpriteDepth>(strDepth)); }
    protected void StopScriptedPresentation()
    {
      // Just in case the data is loaded/cleared by an external source?
      if (null != m_pScriptedPresentationConfig)
      {
        // Everything keys off the config, so a second call does nothing once the config is null.
        DirectorScriptRunner.Get.TerminateScript(m_pScriptedPresentationConfig.DirectorScript);
        DirectorScriptRunner.Get.RemoveMenu(m_pScriptedPresentationConfig.HandleID);
        // All visuals are destroyed. A later ShowAsset for the same ID creates a fresh one.
        RALREVANEngine.SafeDestroyAndClear(m_dct_strAssetID_to_pVisual);
        m_bScriptPresentationStarted = false;
        m_pScriptedPresentationConfig = null;
      }
    }
    private void CreateSprite(string strVisualID, string strAssetID, string strDepth)
    {
      // The push/pop pair puts the new sprite on the presentation layer without leaving that layer
      // active for later creations.
      MTLTK2D.Get.PushRenderLayer(m_iScriptedPresentationRenderLayer);
      tk2dSprite pSprite = TK2DFactory.Get.CreateSprite(null, GetAssetFromConfig(strAssetID), GetDepth(strDepth), PositionParent.transform);
      MTLTK2D.Get.PopRenderLayer();
      // Dictionary.Add throws if the ID is already present. ShowAsset checks ContainsKey first for
      // that reason.
      m_dct_strAssetID_to_pVisual.Add(strVisualID, new RALREVANSprite(pSprite));
    }
    private void CreateSpineObject(string strVisualID, string strAssetID, string strDepth)
    {
      RALREVAN.Spine.RALREVANSkeleton2D pSkeleton = new RALREVAN.Spine.RALREVANSkeleton2D(GetAssetFromConfig(strAssetID), GetDepth(strDepth), PositionParent.transform);
      // Skeletons take the layer directly rather than through the push/pop stack used for sprites.
      pSkeleton.SetRenderLayer(m_iScriptedPresentationRenderLayer);
      m_dct_strAssetID_to_pVisual.Add(strVisualID, pSkeleton);
    }
    /// <summary>
    /// All config lookups index dictionaries directly, so an unknown ID throws
    /// KeyNotFoundException.
    /// </summary>
    private string GetAssetFromConfig(string strAssetID) { return m_pScriptedPresentationConfig.AssetIDs[strAssetID].String; }
    private Vector2 GetPositionFromConfig(string strPositionID) { return m_pScriptedPresentationConfig.PositionIDs[strPositionID].V2; }
    private float GetTimeFromConfig(string strTimeID) { return m_pScriptedPresentationConfig.TimeIDs[strTimeID].Float; }
    private string GetAnimationFromConfig(string strAnimationID) { return m_pScriptedPresentationConfig.AnimationIDs[strAnimationID]; }
    private float GetScaleFromConfig(string strScaleID) { return m_pScriptedPresentationConfig.AssetScaleIDs[strScaleID].Float; }
    private float GetSpeedFromConfig(string strSpeedID) { return m_pScriptedPresentationConfig.SpeedIDs[strSpeedID].Float; }
    private Vector2 GetSizeFromConfig(string strScaleID) { return m_pScriptedPresentationConfig.AssetSizeIDs[strScaleID].V2; }

    private void AssertAssetIsCreated(string strVisualID)
    {
    }
    #endregion -------------------- Internal Helper Functions ------------------------
  }
}
