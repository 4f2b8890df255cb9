/*
 * Builds and runs the property-tile reward menu: it lays out two sliced backgrounds, one reward
 * doober and title, deed and property-name text from the PropertyTile config, and can add a corner
 * view of the board tile. Everything is created inside a pushed render layer that is popped at the
 * end of Create. A click on the background or the touch interceptor goes to CollectReward, which
 * hurries the doober once and closes the menu. Destroy releases the corner view and backgrounds
 * but only drops the doober reference, and it clears the waiting flag so the menu can be built
 * again.
 */
using UnityEngine;
using RALREVAN;
using RALREVAN.TK2D;

namespace Dalvatia
{
  public class Menu_PropertyTile : Menu_Base
  {
    /// <summary>
    /// Local depths for this menu's own sprites, with 0–3 kept for the corner view. COUNT works out
    /// to 26 + 1 = 27 and LAST to 26, so any new slot must stay below Background or both values
    /// must be updated.
    /// </summary>
    public enum LocalSpriteDepth
    {
      UNSPECIFIED = -1,

      View_Corner_Min = 0,
      View_Corner_Max = 3,

      Scroller_Min = 4,
      Scroller_Max = 16,
      ButtonDecal = 17,
      Button = 18,
      Text = 19,
      Text_Outline = 20,
      Rectangle_Front = 21,
      Rectangle_Mid = 22,
      Rectangle_Back = 23,

      TitleBackground = 24,
      InnerBackground = 25,

      Background = 26,

      COUNT = Background + 1,
      LAST = COUNT-1
    }

    private static Menu_PropertyTile s_instance;
    private tk2dSlicedSprite m_pSprite_InnerBackground;
    private tk2dSlicedSprite m_pSprite_TitleBackground;
    private View_BoardTile_Corner_Property m_pView_Corner;
    /// <summary>
    /// Set once CollectReward has run, so later clicks before the menu closes do nothing. Create
    /// and Destroy both reset it.
    /// </summary>
    private bool m_bWaitingForRewards = false;
    private ResourceDoober m_pRewardDoober;

    #region Singletonism 
    // Constructor is called before Awake.
    public Menu_PropertyTile() { s_instance = this; }
    ~Menu_PropertyTile() { if (ReferenceEquals(s_instance, this)) s_instance = null; }
    /// <summary>
    /// Get returns the most recently constructed instance. The finalizer clears it only while it
    /// still points at this object, so an older instance being finalized cannot wipe out a newer
    /// one.
    /// </summary>
    public static Menu_PropertyTile Get { get { return s_instance; } }
    #endregion

    /// <summary>
    /// Maps the shared base depth names onto this menu's numbering. Any name not listed here,
    /// including the View_Corner slots, resolves to 0.
    /// </summary>
    public override int ResolveLocalSpriteDepth(Menu_Base.LocalSpriteDepth eLocalSpriteDepth)
    {
      switch (eLocalSpriteDepth)
      {
        case Menu_Base.LocalSpriteDepth.Scroller_Min: return (int)LocalSpriteDepth.Scroller_Min;
        case Menu_Base.LocalSpriteDepth.Scroller_Max: return (int)LocalSpriteDepth.Scroller_Max;
        case Menu_Base.LocalSpriteDepth.ButtonDecal: return (int)LocalSpriteDepth.ButtonDecal;
        case Menu_Base.LocalSpriteDepth.Button: return (int)LocalSpriteDepth.Button;
        case Menu_Base.LocalSpriteDepth.Text: return (int)LocalSpriteDepth.Text;
        case Menu_Base.LocalSpriteDepth.Text_Outline: return (int)LocalSpriteDepth.Text_Outline;
        case Menu_Base.LocalSpriteDepth.Rectangle_Front: return (int)LocalSpriteDepth.Rectangle_Front;
        case Menu_Base.LocalSpriteDepth.Rectangle_Mid: return (int)LocalSpriteDepth.Rectangle_Mid;
        case Menu_Base.LocalSpriteDepth.Rectangle_Back: return (int)LocalSpriteDepth.Rectangle_Back;
        case Menu_Base.LocalSpriteDepth.Background: return (int)LocalSpriteDepth.Background;
      }
      return 0;
    }

    public void Create(ResourceCollection pRewards, string strBoardTileID)
    {
      //
      // Config Data
      //

      JSON_Menus.JSON_PropertyTile cConfig = JSONData.Get.Menus.PropertyTile;
      // Only the first text entry for the tile ID is used. An unknown ID or an empty entry list
      // fails here, before any sprite is created.
      string strName = JSONData.Get.BoardGame.BoardTileText[strBoardTileID][0].TextKey.LocalizeKey();
      Color cColor = BoardTileSpecManager.Get.GetBoardTileSpec(strBoardTileID).ColorStripColor;

      //
      TK2DFactory pFactory = TK2DFactory.Get;
      // Every sprite, text and doober created between this push and the PopRenderLayer at the end
      // of Create goes on layer 10. A return added in between would leave the layer pushed.
      MTLTK2D.Get.PushRenderLayer(10);
      Create("PropertyTile", SpriteDepths.Get.Menu_PropertyTile_MinDepth, SpriteDepths.Get.Menu_PropertyTile_TouchInterceptor, cConfig.MenuConfig);

      //
      // Backgrounds
      //
      m_pSprite_InnerBackground = pFactory.CreateSlicedSprite(null, cConfig.Asset_InnerBackground, cConfig.Borders_InnerBackground, (int)LocalSpriteDepth.InnerBackground, PositionParent.transform);
      m_pSprite_InnerBackground.SetPositionXY(cConfig.Pos_InnerBackground.V2);
      m_pSprite_InnerBackground.SetDimensions(cConfig.Size_InnerBackground.V2);
      m_pSprite_InnerBackground.anchor = cConfig.Anchor_InnerBackground;

      m_pSprite_TitleBackground = pFactory.CreateSlicedSprite(null, cConfig.Asset_TitleBackground, cConfig.Borders_TitleBackground, (int)LocalSpriteDepth.TitleBackground, PositionParent.transform);
      m_pSprite_TitleBackground.SetPositionXY(cConfig.Pos_TitleBackground.V2);
      m_pSprite_TitleBackground.SetDimensions(cConfig.Size_TitleBackground.V2);
      m_pSprite_TitleBackground.SetColor(cColor);
      m_pSprite_TitleBackground.anchor = cConfig.Anchor_TitleBackground;

      //
      // Create the reward doobers.
      //
      m_pRewardDoober = ResourceDooberManager.Get.CreateResourceDooberAtScreenLocation(cConfig.Pos_Reward.V2, pRewards.GetOnlyResource(), pRewards.GetResourceCountOfOnlyResource(), "BoardTileReward", -1f, null);
      // Tints each doober decal named by a RayColors context with that entry's colour. An empty
      // list leaves the doober's default colours.
      for (int i = 0; i < cConfig.RayColors.Count; ++i)
      {
        m_pRewardDoober.GetDecal(cConfig.RayColors[i].Context).SetColor(cConfig.RayColors[i].Color.ToColor());
      }

      m_bWaitingForRewards = false;

      //
      // Text
      //
      SetText("Title", cConfig.TextConfig_Title, cConfig.TextKey_Title.LocalizeKey());
      SetText("Deed", cConfig.TextConfig_Deed, cConfig.TextKey_Deed.LocalizeKey());
      SetText("PropertyName", cConfig.TextConfig_PropertyName, strName);

      //
      // Other Data
      //
      if (cConfig.CreateCornerView)
      {
        // Built at the menu's minimum depth and not under PositionParent, so Close and Destroy
        // have to handle it directly.
        m_pView_Corner = new View_BoardTile_Corner_Property(strBoardTileID, SpriteDepths.Get.Menu_PropertyTile_MinDepth);
      }
      MTLTK2D.Get.PopRenderLayer();
    }
    public override void Destroy()
    {
      // Comes first so the corner view is released even though it is not among the base menu's
      // children.
      RALREVANEngine.SafeDestroy<View_BoardTile_Corner_Property>(ref m_pView_Corner);

      // The backgrounds are destroyed here; the token is dropped rather than destroyed
      // because it lives on outside the menu to be collected.
      MTLTK2D.SafeDestroy<tk2dSlicedSprite>(ref m_pSprite_InnerBackground);
      MTLTK2D.SafeDestroy<tk2dSlicedSprite>(ref m_pSprite_TitleBackground);
      m_pRewardDoober = null;
      m_bWaitingForRewards = false;

      base.Destroy();
    }
    public override void Close()
    {
      // Null only when the config turned the corner view off.
      if (m_pView_Corner != null)
      {
        m_pView_Corner.Close();
      }

      base.Close();
    }
    public void Notify_DooberDestroyed(ResourceDoober pDoober)
    {
    }
    protected override void OnClick_Background(tk2dUIItem pItem)
    {
      CollectReward();
    }
    protected override void OnClick_TouchInterceptor(tk2dUIItem pItem)
    {
      CollectReward();
    }
    /// <summary>
    /// Called from both click handlers. Without the flag, a second click would hurry the doober
    /// again and call Close again.
    /// </summary>
    private void CollectReward()
    {
      if (m_bWaitingForRewards == true)
        return;

      m_pRewardDoober.ExpeditePostEjectSettleDelay();
      m_bWaitingForRewards = true;

      Close();
    }
  }
}
