using System.Collections.Generic;
using UnityEngine;
using RALREVAN.TK2D;

namespace RALREVAN.WB2D
{
  /// <summary>
  /// Scenery view. Position is set on one root and mirroring on a child beneath it, so flipping
  /// never disturbs the placement.
  /// </summary>
  public class StaticWorldObjectView_2D : IDestroyable, RALREVAN.WB.WorldObjectView
  {
    #region Variables.
    /// <summary>
    /// Static root object to hold all static objects for 2D mode in the scene.
    /// </summary>
    private static GameObject s_pGameObject_StaticRoot;

    /// <summary>
    /// The structure to subscribe to notifications about.
    /// </summary>
    private RALREVAN.WB.StaticWorldObjectSpec m_pSpec;

    /// <summary>
    /// Root of this object in the global hierarchy. This gets positioned by whatever WorldView is currently active.
    /// </summary>
    private GameObject m_pPositioningRootObject;

    /// <summary>
    /// Between the positional root and the actual asset for the structure, this object handles flipping the structure visual.
    /// </summary>
    private GameObject m_pFlippingRootObject;

    /// <summary>
    /// A reference to all visuals that are under the visual root of this structure.
    /// </summary>
    private RALREVANVisual2D[] m_ary_pVisuals;
    #endregion

    #region Setup
    /// <summary>
    /// Both roots take the art config name; the shared "Static Objects" root is created on first
    /// use.
    /// </summary>
    public StaticWorldObjectView_2D(RALREVAN.WB.StaticWorldObjectSpec pSpec)
    {
      string strName = pSpec.DefaultArtSpec.ArtConfigName;
      if (s_pGameObject_StaticRoot == null)
      {
        s_pGameObject_StaticRoot = MTLTK2D.Get.CreateEmptyGameObject("Static Objects", WorldView.Get.RootObject);
      }
      m_pPositioningRootObject = MTLTK2D.Get.CreateEmptyGameObject(strName, s_pGameObject_StaticRoot);
      m_pFlippingRootObject = MTLTK2D.Get.CreateEmptyGameObject(strName, m_pPositioningRootObject);

      m_pSpec = pSpec;
      CreateVisuals();
    }
    #endregion

    #region Interface: StructureView
    public GameObject GetParentObject()
    {
      return m_pPositioningRootObject;
    }
    /// <summary>
    /// bPushGroundLayersToBack is not read here.
    /// </summary>
    public void SetMacroSortingDepth(int iMacroSortingDepth, bool bPushGroundLayersToBack = true)
    {
      m_pPositioningRootObject.transform.SetGlobalDepth(iMacroSortingDepth);
    }

    public void Show()
    {
      // m_ary_pVisuals stays null when the art spec has no assets.
      if (m_ary_pVisuals != null)
      {
        foreach (RALREVANVisual2D pVisual in m_ary_pVisuals)
        {
          pVisual.SetShow(true, false);
        }
      }
    }
    public void Hide()
    {
      if (m_ary_pVisuals != null)
      {
        foreach (RALREVANVisual2D pVisual in m_ary_pVisuals)
        {
          pVisual.SetShow(false, false);
        }
      }
    }

    public void SetViewPositionFromGridLocationAndFlipStatus(Vector2i vGridLocation, bool bFlipped)
    {
      m_pPositioningRootObject.transform.SetPositionXY(WorldView.Get.GetWorldPositionFromGridLocation(vGridLocation));
      // Mirrors the visual by negating x scale on the flipping root only.
      m_pFlippingRootObject.transform.SetScaleX(!bFlipped ? 1.0f : -1.0f);
    }

    /// <summary>
    /// Call this when the destroy on whatever prompted by StructureView is about to be called.
    /// </summary>
    public void Destroy()
    {
      // The visual wrappers are destroyed before the roots that parent them.
      if (m_ary_pVisuals != null)
      {
        foreach (RALREVANVisual2D pVisual in m_ary_pVisuals)
        {
          pVisual.Destroy();
        }
        m_ary_pVisuals = null;
      }
      MTLTK2D.SafeDestroy(ref m_pFlippingRootObject);
      MTLTK2D.SafeDestroy(ref m_pPositioningRootObject);
    }
    #endregion

    #region Interface: StructureViewNotify
    public void Notify_Selected() { }
    public void Notify_Deselected() { }
    public void Notify_BeingPlaced(bool bCanPlaceHere) { }
    public void Notify_DoneBeingPlaced() { }
    public void Notify_UniqueWorldObjectBegan() { }
    public void Notify_UniqueObjectHeldOver() { }
    public void Notify_UniqueWorldObjectEnded() { }
    public void Notify_UniqueObjectHeldOver_Finished() { }
    public void Update(float fDeltaTime) { }
    #endregion

    #region Visual Utility.
    /// <summary>
    /// Note that all assets for a given structure should use the same Atlas (permitting one Atlas per state change).
    /// </summary>
    private void CreateVisuals()
    {
      RALREVAN.WB.WorldObjectArtSpec pArtSpec = m_pSpec.DefaultArtSpec;
      // With no assets, no visuals are created and m_ary_pVisuals stays null.
      if (pArtSpec.ArtAssetSpecs == null || pArtSpec.ArtAssetSpecs.Length == 0)
      {
        return;
      }
      List<RALREVANVisual2D> lst_ArtAssetsInPhase = new List<RALREVANVisual2D>(pArtSpec.ArtAssetSpecs.Length);
      for (int i = 0; i < pArtSpec.ArtAssetSpecs.Length; ++i)
      {
        RALREVAN.WB.WorldObjectArtAssetSpec pArtAssetSpec = pArtSpec.ArtAssetSpecs[i];
        // Only the L1 phase is built; assets absent from that phase are skipped.
        if (pArtAssetSpec.DoesVisualExistInPhase(RALREVAN.WB.WorldObject.Phase.L1) == false)
        {
          continue;
        }

        RALREVANVisual2D pVisual = null;
        if (pArtAssetSpec.Type == RALREVAN.WB.WorldObjectArtAssetSpec.AssetType.Spine)
        {
          // The Spine asset name gets the current spine set appended as a suffix.
          pVisual = new RALREVAN.Spine.RALREVANSkeleton2D(pArtAssetSpec.Asset + "_" + WorldObjectSpecManager.Get.SpineSet, 
                                                pArtAssetSpec.GetSortingDepthForPhase(RALREVAN.WB.WorldObject.Phase.L1), 
                                                m_pFlippingRootObject.transform, 
                                                "World", 
                                                8);
        }
        else if (pArtAssetSpec.Type == RALREVAN.WB.WorldObjectArtAssetSpec.AssetType.TK2D)
        {
          string strAtlas, strTexture;
          RALREVAN.WB.GameUtility.GetAtlasAndTextureForStructureAsset(pArtAssetSpec.Asset, pArtAssetSpec.SubFolder, out strAtlas, out strTexture);
          tk2dSprite pSprite = RALREVAN.TK2D.TK2DFactory.Get.CreateSprite(strTexture, strAtlas, pArtAssetSpec.GetSortingDepthForPhase(RALREVAN.WB.WorldObject.Phase.L1), m_pFlippingRootObject.transform);
          pVisual = new RALREVAN.TK2D.RALREVANSprite(pSprite);
        }
        // Assumes every asset is Spine or Sprite; any other type leaves pVisual null and throws
        // here.
        pVisual.SetScaleXY(new Vector2(1f, 1f));

        pVisual.SetPositionXY(pArtAssetSpec.PixelOffset);

        lst_ArtAssetsInPhase.Add(pVisual);
      }
      m_ary_pVisuals = lst_ArtAssetsInPhase.ToArray();
    }
    #endregion
  }
}
