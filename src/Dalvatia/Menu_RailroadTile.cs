/*
 * Builds the railroad-tile reward menu. For each resource in the reward collection it places an
 * icon, with its own spinning rays, in a row centred on the configured position. Create first
 * calls Destroy to clear any earlier build, then builds the base menu, the menu-level complex rays
 * and the entries inside render layer 10. Update turns each entry's rays while the menu is
 * showing. The first click on the background or touch interceptor spawns one doober per entry,
 * notifies BoardGamePresentation and closes the menu, and Destroy frees the entries and resets the
 * claim flag.
 */
using UnityEngine;
using System.Collections.Generic;
using RALREVAN;
using RALREVAN.TK2D;
using ResourceSpecManager = RALREVAN.TK2D.ResourceSpecManager;
namespace Dalvatia
{
  public class Menu_RailroadTile : Menu_ComplexRays_Base
  {
    /// <summary>
    /// Unlike the other menus, the Icon_Ray_Layer block sits behind Background, so COUNT is 31 + 1
    /// = 32. The reward ray block 21–25 lies between the icons and the background.
    /// </summary>
    public enum LocalSpriteDepth
    {
      UNSPECIFIED = -1,

      Scroller_Min = 0,
      Scroller_Max = 12,
      ButtonDecal = 13,
      Button = 14,
      Text = 15,
      Text_Outline = 16,
      Rectangle_Front = 17,
      Rectangle_Mid = 18,
      Rectangle_Back = 19,
      Rewards = 20,
      Rewards_Icon_ComplexRays_Min = 21,
      Rewards_Icon_ComplexRays_Max = 25,
      Background = 26,
      Icon_Ray_Layer_Min = 27,
      Icon_Ray_Layer_Max = 31,

      COUNT = Icon_Ray_Layer_Max + 1,
      LAST = COUNT-1
    }

    private static Menu_RailroadTile s_instance;
    private ResourceCollection m_pRewards;
    /// <summary>
    /// Makes sure rewards are claimed only once per build. It is set by ClaimRewards and cleared by
    /// Destroy.
    /// </summary>
    private bool m_bCreatedDoobers = false;
    /// <summary>
    /// One entry per resource code, in GetResourceCodes order. The entries own their icon and ray
    /// sprites.
    /// </summary>
    private List<RewardEntry> m_lst_pRewards = new List<RewardEntry>();
    /// <summary>
    /// References to the doobers spawned by ClaimRewards. These are only cleared on Destroy, never
    /// destroyed here, because the doobers live outside the menu.
    /// </summary>
    private List<ResourceDoober> m_lst_pDoobers = new List<ResourceDoober>();

    #region Data Structures
    /// <summary>
    /// Holds the sprites and positions for one reward resource. Destroy frees the icon and every
    /// ray sprite, then empties the ray list.
    /// </summary>
    private class RewardEntry : IDestroyable
    {
      public string ResourceCode;
      public tk2dSprite RewardIcon;
      public Vector2 RewardDooberPos;
      public List<ComplexRayData> ComplexRays;

      public void Destroy()
      {
        tk2dSprite pSprite;

        // Destroy the reward icon.
        pSprite = RewardIcon;
        // SafeDestroy needs a ref local, so the field is copied first and then nulled on its own.
        MTLTK2D.SafeDestroy<tk2dSprite>(ref pSprite);
        RewardIcon = null;

        // Destroy the complex ray system.
        for (int i = 0; i < ComplexRays.Count; ++i)
        {
          pSprite = ComplexRays[i].Ray;
          MTLTK2D.SafeDestroy<tk2dSprite>(ref pSprite);
        }
        ComplexRays.Clear();
      }
    }
    #endregion

    #region Singletonism 
    // Constructor is called before Awake.
    public Menu_RailroadTile() { s_instance = this; }
    ~Menu_RailroadTile() { if (ReferenceEquals(s_instance, this)) s_instance = null; }
    public static Menu_RailroadTile Get { get { return s_instance; } }
    #endregion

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

    /// <summary>
    /// Calling Destroy first frees the entries and resets the claim flag from an earlier build, so
    /// calling Create twice leaves no sprites behind.
    /// </summary>
    public void Create(ResourceCollection pRewards)
    {
      // Ensure we don't already have an open instance.
      Destroy();

      //
      m_pRewards = pRewards;

      //
      // Config Data
      //
      JSON_Menus.JSON_RailroadTile cConfig = JSONData.Get.Menus.RailroadTile;

      //
      MTLTK2D.Get.PushRenderLayer(10);
      Create("RailroadTile", SpriteDepths.Get.Menu_RailroadTile_MinDepth, SpriteDepths.Get.Menu_RailroadTile_TouchInterceptor, cConfig.MenuConfig);
      // These menu-level rays are passed no list, and Update does not rotate them.
      CreateComplexRays(cConfig.ComplexRays, (int)LocalSpriteDepth.Icon_Ray_Layer_Min, (int)LocalSpriteDepth.Icon_Ray_Layer_Max);

      // Create the entries based on reward.
      int iNumEntries = m_pRewards.GetResourceCodes().Count;

      // The count comes from the same GetResourceCodes call that CreateEntries iterates over, so
      // the centring and the loop agree.
      CreateEntries(m_pRewards, iNumEntries);

      //
      MTLTK2D.Get.PopRenderLayer();
    }
    public override void Update(float fDeltaTime)
    {
      base.Update(fDeltaTime);

      if (Showing == true)
      {
        for (int i = 0; i < m_lst_pRewards.Count; ++i)
        {
          List<ComplexRayData> rays = m_lst_pRewards[i].ComplexRays;

          for (int j = 0; j < rays.Count; ++j)
          {
            ComplexRayData ray = rays[j];
            // The turn is rate times elapsed time. Example: Rotation_Degrees 90 with fDeltaTime
            // 0.5 turns the ray 45 degrees this frame.
            ray.Ray.Rotate_Degrees(fDeltaTime * rays[j].Rotation_Degrees);
          }
        }
      }

    }
    public void Notify_DooberCreated(ResourceDoober pDoober)
    {
    }
    public void Notify_DooberDestroyed(ResourceDoober pDoober)
    {
    }
    public override void Destroy()
    {
      // Frees every entry's icon and rays. The doober list is only emptied.
      RALREVANEngine.SafeDestroyAndClear(m_lst_pRewards);
      m_lst_pDoobers.Clear();
      m_bCreatedDoobers = false;

      base.Destroy();
    }
    protected override void OnClick_Background(tk2dUIItem pItem)
    {
      ClaimRewards();
      base.OnClick_Background(pItem);
    }
    protected override void OnClick_TouchInterceptor(tk2dUIItem pItem)
    {
      ClaimRewards();
      base.OnClick_TouchInterceptor(pItem);
    }
    private void ClaimRewards()
    {
      // A second click returns here, so rewards are not spawned twice and the notification is not
      // sent twice.
      if (m_bCreatedDoobers == true)
        return;

      for (int i = 0; i < m_lst_pRewards.Count; ++i)
      {
        RewardEntry cEntry = m_lst_pRewards[i];
        // Each doober gets the full count of its resource and starts at the entry's doober
        // position, not at the icon position.
        ResourceDoober pDoober = ResourceDooberManager.Get.CreateResourceDooberAtScreenLocation(cEntry.RewardDooberPos, cEntry.ResourceCode, m_pRewards.GetResourceCount(cEntry.ResourceCode), "RailroadTileReward", -1f, null);
        m_lst_pDoobers.Add(pDoober);
      }

      m_bCreatedDoobers = true;

      //
      BoardGamePresentation.Get.Notify_TierRewardsFullyProcessed();

      Close();
    }
    private void CreateEntries(ResourceCollection pRewards, int iNumEntries)
    {
      JSON_Menus.JSON_RailroadTile cConfig = JSONData.Get.Menus.RailroadTile;

      // Integer division sets the row start. Example: 3 entries give 3/2 = 1, so the start is the
      // centre minus one spacing and the icons land at −1, 0 and +1 spacing.
      Vector2 v2StartPos_Reward = cConfig.Pos_CenterReward.V2 - cConfig.Spacing_Rewards.V2 * (iNumEntries / 2);
      Vector2 v2StartPos_Doober = cConfig.Pos_CenterDoober.V2 - cConfig.Spacing_Rewards.V2 * (iNumEntries / 2);

      // Create the Icons and the text.
      int iCurrentEntry = 0;
      foreach (string resource in pRewards.GetResourceCodes())
      {
        RewardEntry cEntry = new RewardEntry();

        tk2dSprite pIcon = TK2DFactory.Get.CreateSprite(null, ResourceSpecManager.Get.GetAsset(resource, "Board Game Tile Reward"), (int)LocalSpriteDepth.Rewards, PositionParent.transform);
        Vector2 v2IconPos = v2StartPos_Reward + cConfig.Spacing_Rewards.V2 * iCurrentEntry;
        Vector2 v2DooberPos = v2StartPos_Doober + cConfig.Spacing_Rewards.V2 * iCurrentEntry;

        // For even numbers we need to adjust our numbers to get them nice and centered.
        if ((iNumEntries % 2) == 0)
        {
          v2IconPos += cConfig.Spacing_Rewards.V2 * 0.5f;
          v2DooberPos += cConfig.Spacing_Rewards.V2 * 0.5f;
        }

        pIcon.SetPositionXY(v2IconPos);
        pIcon.SetScaleForSize(cConfig.Size_Reward.V2);

        // Create the complex ray system.
        List<ComplexRayData> cRayData = new List<ComplexRayData>();
        // Each entry gets its own ray list in the reward ray depth block, so every entry's rays
        // can be freed and rotated separately.
        CreateComplexRays(ref cRayData, cConfig.ComplexRays_Rewards, (int)LocalSpriteDepth.Rewards_Icon_ComplexRays_Min, (int)LocalSpriteDepth.Rewards_Icon_ComplexRays_Max);

        // Re-place the rays since every entry needs them in the centre of the icon.
        for (int i = 0; i < cRayData.Count; ++i)
        {
          cRayData[i].Ray.SetPositionXY(v2IconPos);
        }

        // Build out.
        cEntry.RewardDooberPos = v2DooberPos;
        cEntry.ResourceCode = resource;
        cEntry.RewardIcon = pIcon;
        cEntry.ComplexRays = cRayData;

        // Store out.
        m_lst_pRewards.Add(cEntry);

        // Increment.
        ++iCurrentEntry;
      }
    }
  }
}
