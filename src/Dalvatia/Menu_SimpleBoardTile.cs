/*
 * Shows a popup for a simple board tile that displays one reward sprite over two sets of complex
 * rays and pays out the reward on the first click. Create first calls Destroy, so calling it again
 * rebuilds the menu from a clean state. A click on the background or on the touch interceptor goes
 * to ClaimReward. ClaimReward spawns a resource doober, tells the board presentation that the tier
 * rewards are done, and closes the menu. m_bClaimedReward makes sure the payout happens only once
 * per Create/Destroy cycle.
 */
using UnityEngine;
using System.Collections.Generic;
using RALREVAN;
using RALREVAN.TK2D;
using RALREVAN.Util;
using ResourceSpecManager = RALREVAN.TK2D.ResourceSpecManager;

namespace Dalvatia
{
public class Menu_SimpleBoardTile : Menu_ComplexRays_Base
  {
  private static Menu_SimpleBoardTile s_instance;

  #region LocalSpriteDepth
  /// <summary>
  /// Depth slots within this menu. The two ray ranges are inclusive bands that CreateComplexRays
  /// spreads its rays across.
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
    Reward = 20,
    Reward_Icon_ComplexRays_Min = 21,
    Reward_Icon_ComplexRays_Max = 25,
    Background = 26,
    Icon_Ray_Layer_Min = 27,
    Icon_Ray_Layer_Max = 31,

    COUNT = 32,
    LAST = 31,
    }
  #endregion

  #region SimpleBoardType
  public enum SimpleBoardType
    {
    Electric,
    Water,
    JustVisiting,
    }
  #endregion
  public Menu_SimpleBoardTile()
    {
    s_instance = this;
    }

  /// <summary>
  /// Maps the base menu's generic depth names onto this menu's slots. Any name not listed, such as
  /// Scroller_Min or UNSPECIFIED, falls to 0, which is the same slot as Scroller_Min.
  /// </summary>
  public override int ResolveLocalSpriteDepth( Menu_Base.LocalSpriteDepth eLocalSpriteDepth )
    {
    switch( eLocalSpriteDepth )
      {
      case Menu_Base.LocalSpriteDepth.Scroller_Max:     return (int)LocalSpriteDepth.Scroller_Max;
      case Menu_Base.LocalSpriteDepth.ButtonDecal:      return (int)LocalSpriteDepth.ButtonDecal;
      case Menu_Base.LocalSpriteDepth.Button:           return (int)LocalSpriteDepth.Button;
      case Menu_Base.LocalSpriteDepth.Text:             return (int)LocalSpriteDepth.Text;
      case Menu_Base.LocalSpriteDepth.Text_Outline:     return (int)LocalSpriteDepth.Text_Outline;
      case Menu_Base.LocalSpriteDepth.Rectangle_Front:	return (int)LocalSpriteDepth.Rectangle_Front;
      case Menu_Base.LocalSpriteDepth.Rectangle_Mid:	  return (int)LocalSpriteDepth.Rectangle_Mid;
      case Menu_Base.LocalSpriteDepth.Rectangle_Back:   return (int)LocalSpriteDepth.Rectangle_Back;
      case Menu_Base.LocalSpriteDepth.Background:       return (int)LocalSpriteDepth.Background;
      default:                                          return 0;
      }
    }
  public static Menu_SimpleBoardTile Get { get { return s_instance; } }
  /// <summary>
  /// Clears the static handle only if it still points to this instance, so a newer instance
  /// registered by its constructor is not unset.
  /// </summary>
  ~Menu_SimpleBoardTile()
    {
    if (ReferenceEquals(s_instance, this)) s_instance = null;
    }

  //Overridden Member Functions
  public void Create( SimpleBoardType eType, ResourceCollection pReward )
    {
    // Removes any earlier reward sprite and reward rays and resets the claim flag before
    // rebuilding.
    Destroy();
    m_pReward = pReward;

    //Create all of the models & base components
    JSON_Menus.JSON_SimpleBoardTile pConfig = JSONData.Get.Menus.SimpleBoardTile;

    // Every sprite created up to the matching PopRenderLayer is placed on render layer 10.
    MTLTK2D.Get.PushRenderLayer( 10 );
    // The enum name, for example "Water", is both the menu name and the key into MenuConfigs, so
    // every SimpleBoardType value needs a matching config entry.
    Create( eType.ToString(), SpriteDepths.Get.Menu_SimpleBoardTile_MinDepth, SpriteDepths.Get.Menu_SimpleBoardTile_TouchInterceptor, pConfig.MenuConfigs[eType.ToString()] );

    //Call the base class to create the complex rays
    CreateComplexRays( pConfig.ComplexRays, (int)LocalSpriteDepth.Icon_Ray_Layer_Min, (int)LocalSpriteDepth.Icon_Ray_Layer_Max );
    // Reward rays are kept in their own list so that Update can spin them and Destroy can free
    // them separately from the base rays.
    CreateComplexRays( ref m_lst_pComplexRays_Reward, pConfig.ComplexRays_Rewards, (int)LocalSpriteDepth.Reward_Icon_ComplexRays_Min, (int)LocalSpriteDepth.Reward_Icon_ComplexRays_Max );

    // The reward art is looked up from the single resource in pReward.
    m_pSprite_Reward = TK2DFactory.Get.CreateSprite( null, ResourceSpecManager.Get.GetAsset( pReward.GetOnlyResource(), "Board Game Tile Reward" ), (int)LocalSpriteDepth.Reward, PositionParent.transform );
    m_pSprite_Reward.SetPositionXY( pConfig.Pos_Reward.V2 );
    m_pSprite_Reward.SetScaleForSize( pConfig.Size_Reward.V2 );
    MTLTK2D.Get.PopRenderLayer();
    }

  public override void Update( float fDeltaTime )
    {
    base.Update( fDeltaTime );
    // Reward rays are only rotated while the menu is visible.
    if( Showing )
      {
      for( int i = 0; i < m_lst_pComplexRays_Reward.Count; i++ )
        {
        m_lst_pComplexRays_Reward[i].Ray.SetRotation_Degrees( m_lst_pComplexRays_Reward[i].Rotation_Degrees * fDeltaTime );
        }
      }
    }
  public override void Destroy()
    {
    // Frees each reward ray sprite, then empties the list so a later Create starts with no stale
    // entries.
    for( int i = 0; i < m_lst_pComplexRays_Reward.Count; i++ )
      {
      tk2dSprite pRay = m_lst_pComplexRays_Reward[i].Ray;
      MTLTK2D.SafeDestroy( ref pRay );
      }
    m_lst_pComplexRays_Reward.Clear();
    MTLTK2D.SafeDestroy( ref m_pSprite_Reward );
    m_bClaimedReward = false;
    // Local sprites are released before base.Destroy tears down the rest of the menu.
    base.Destroy();
    }
  public void Notify_DooberDestroyed( ResourceDoober pDoober )
    {
    }

  protected override void OnClick_Background( tk2dUIItem pItem )
    {
    base.OnClick_Background( pItem );
    ClaimReward();
    }
  protected override void OnClick_TouchInterceptor( tk2dUIItem pItem )
    {
    base.OnClick_TouchInterceptor( pItem );
    ClaimReward();    
    }

  //Implementation
  private void ClaimReward()
    {
    // Both click handlers call this method, so the flag keeps a second click from paying out
    // again.
    if( m_bClaimedReward )
      return;

    //Create the reward doober for resources
    JSON_Menus.JSON_SimpleBoardTile pConfig = JSONData.Get.Menus.SimpleBoardTile;
    ResourceDooberManager.Get.CreateResourceDooberAtScreenLocation( pConfig.Pos_RewardDoober.V2, m_pReward.GetOnlyResource(), m_pReward.GetResourceCountOfOnlyResource(), "UtilityTileReward", -1, null );
    m_bClaimedReward = true;
    // Runs before Close, so the board presentation is told before the menu goes away.
    BoardGamePresentation.Get.Notify_TierRewardsFullyProcessed();
    Close();
    }
  private List<ComplexRayData> m_lst_pComplexRays_Reward = new List<ComplexRayData>();
  private tk2dSprite m_pSprite_Reward;
  private ResourceCollection m_pReward;
  private ResourceDoober m_pRewardDoober;
  private bool m_bClaimedReward;
  }

}
