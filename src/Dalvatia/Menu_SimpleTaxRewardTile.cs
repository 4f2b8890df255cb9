/*
 * Shows a popup for the tax and free-parking board tiles. For FreeParking it shows the accumulated
 * pot, and claiming pays out the whole pot and empties it. For IncomeTax and LuxuryTax it shows
 * the amount owed, and claiming adds that amount to the pot. Create records the pot's
 * soft-currency amount at the moment of opening. Once the claim doober is destroyed, or right away
 * if no doober was made, a tracked coroutine counts the top-left text from that starting amount to
 * the pot's new amount and then closes the menu. The doober's owner must call
 * Notify_DooberDestroyed with that same doober to start this step.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;
using System.Text;
using RALREVAN;
using RALREVAN.TK2D;
using RALREVAN.Util;
using ResourceSpecManager = RALREVAN.TK2D.ResourceSpecManager;

namespace Dalvatia
{
public class Menu_SimpleTaxRewardTile : Menu_ComplexRays_Base
  {
  private static Menu_SimpleTaxRewardTile s_instance;
  #region LocalSpriteDepth
  /// <summary>
  /// Depth slots within this menu. The grid and ray ranges are inclusive bands.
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
    ResourceGrid_Min = 20,
    ResourceGrid_Max = 23,
    TopLeftResource = 24,
    CornerTile = 25,
    Stack = 26,
    Background = 27,
    Icon_Ray_Layer_Min = 28,
    Icon_Ray_Layer_Max = 32,
    
    COUNT = 33,
    LAST = 32,
    }
  #endregion
  #region TaxRewardType
  public enum TaxRewardType
    {
    FreeParking,
    IncomeTax,
    LuxuryTax
    }
  #endregion

  public Menu_SimpleTaxRewardTile()
    {
    s_instance = this;
    }
  /// <summary>
  /// Any base depth name not listed here resolves to 0, the Scroller_Min slot.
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
  public static Menu_SimpleTaxRewardTile Get { get { return s_instance; } }
  /// <summary>
  /// Clears the static handle only when it still refers to this instance.
  /// </summary>
  ~Menu_SimpleTaxRewardTile()
    {
    if (ReferenceEquals(s_instance, this)) s_instance = null;
    }

  protected TaxRewardType RewardType { get { return m_eRewardType; } }

  //Overridden Member Functions
  public virtual void Create( TaxRewardType eType, ResourceCollection pAmountToAddToFreeParking )
    {
    //Create all of the models & base components
    JSON_Menus.JSON_SimpleTaxRewardTile pConfig = JSONData.Get.Menus.SimpleTaxRewardTile;

    MTLTK2D.Get.PushRenderLayer( 10 );
    // The type and the donation amount are stored before building, because ClaimReward and
    // GetCurrentAmountText read them later.
    m_eRewardType = eType;
    m_pAmountToAddToFreeParking = pAmountToAddToFreeParking;
    // The enum name is used as the key into MenuConfigs, so each TaxRewardType value needs an
    // entry there.
    Create( eType.ToString(), SpriteDepths.Get.Menu_SimpleTaxRewardTile_MinDepth, SpriteDepths.Get.Menu_SimpleTaxRewardTile_TouchInterceptor, pConfig.MenuConfigs[eType.ToString()] );
    CreateComplexRays( pConfig.ComplexRays, (int)LocalSpriteDepth.Icon_Ray_Layer_Min, (int)LocalSpriteDepth.Icon_Ray_Layer_Max );
    CreateFreeParkingCornerTile( pConfig );

    m_pSprite_StackLeft = TK2DFactory.Get.CreateSprite( null, pConfig.Asset_StackLeft, (int)LocalSpriteDepth.Stack, PositionParent.transform );
    m_pSprite_StackLeft.SetPositionXY( pConfig.Pos_StackLeft.V2 );
    m_pSprite_StackLeft.SetScaleForSize( pConfig.Size_StackLeft.V2 );
    m_pSprite_StackRight = TK2DFactory.Get.CreateSprite( null, pConfig.Asset_StackRight, (int)LocalSpriteDepth.Stack, PositionParent.transform );
    m_pSprite_StackRight.SetPositionXY( pConfig.Pos_StackRight.V2 );
    m_pSprite_StackRight.SetScaleForSize( pConfig.Size_StackRight.V2 );
    // Applied after SetScaleForSize, so the configured X scale takes the place of the size-derived
    // one for the right stack.
    m_pSprite_StackRight.SetScaleX( pConfig.ScaleX_StackRight );

    ResourceCollection pCollection = null;
    string strIconAsset = null;
    JSON_ScreenPositions_TK2D.ScreenPositions_ResourceCostGrid pGrid = null;
    // FreeParking shows the current pot. The two tax types show the amount about to be donated,
    // together with a different icon.
    switch( eType )
      {
      case TaxRewardType.FreeParking:
        strIconAsset = "Free Parking Tile Reward Icon";
        pGrid = pConfig.ResourceGrid_MiddleReward_FreeParking;
        pCollection = CumulativeFreeParkingManager.Get.GetCumulativeAmount();
        break;
      case TaxRewardType.IncomeTax:
      case TaxRewardType.LuxuryTax:
        strIconAsset = "Free Parking Car Daily Reward Icon";
        pGrid = pConfig.ResourceGrid_MiddleReward_TaxTiles;
        pCollection = m_pAmountToAddToFreeParking;
        break;
      }
    m_pResource_MiddleValue = new UIResourceCostList( pCollection, pGrid, (int)LocalSpriteDepth.ResourceGrid_Min, strIconAsset, PositionParent.transform, false, false, null );

    m_pSprite_TopLeftResource = TK2DFactory.Get.CreateSprite( null, ResourceSpecManager.Get.GetAsset( "sc", "Free Parking Tile Reward Icon" ), (int)LocalSpriteDepth.TopLeftResource, PositionParent.transform );
    m_pSprite_TopLeftResource.SetPositionXY( pConfig.Pos_TopLeftResource.V2 );
    m_pSprite_TopLeftResource.SetScaleXY( pConfig.Scale_TopLeftResource.Float );
    // Captured once here. It is the start value of the count animation and the first text shown.
    m_iStartingAmountInFreeParking = CumulativeFreeParkingManager.Get.GetCumulativeAmount().GetResourceCount( ResourceType.SoftCurrency );
    SetText( "TopLeftResource", pConfig.TextConfig_TopLeftResource, GetCurrentAmountText( m_iStartingAmountInFreeParking ) );
    MTLTK2D.Get.PopRenderLayer();
    }

  public void Notify_DooberDestroyed( ResourceDoober pDoober )
    {
    // Only the doober made by ClaimReward starts the count animation. When ClaimReward passes null
    // because no doober was made, it also matches, since m_pDoober is null then.
    if( m_pDoober == pDoober )
      {
      m_pDoober = null;
      ModifyTopLeftAmount();
      }
    }
  public override void Destroy()
    {
    // Stops the count coroutine first so it cannot write text to parts that are about to be
    // destroyed.
    StopAllTrackedCoroutines();
    MTLTK2D.SafeDestroy( ref m_pSprite_FreeParkingCorner );
    MTLTK2D.SafeDestroy( ref m_pSprite_StackLeft );
    MTLTK2D.SafeDestroy( ref m_pSprite_StackRight );
    RALREVANEngine.SafeDestroy( ref m_pResource_MiddleValue );
    MTLTK2D.SafeDestroy( ref m_pSprite_TopLeftResource );

    m_bClaimedReward = false;
    base.Destroy();
    }

  protected override void OnClick_TouchInterceptor( tk2dUIItem pItem )
    {
    base.OnClick_TouchInterceptor( pItem );
    ClaimReward();
    }
  protected override void OnClick_Background( tk2dUIItem pItem )
    {
    base.OnClick_Background( pItem );
    ClaimReward();
    }

  //Implementation
  private void CreateFreeParkingCornerTile( JSON_Menus.JSON_SimpleTaxRewardTile pConfig )
    {
    // Parented one level above PositionParent, unlike the other sprites of this menu.
    m_pSprite_FreeParkingCorner = TK2DFactory.Get.CreateSprite( null, pConfig.Asset_FreeParkingCorner,(int)LocalSpriteDepth.CornerTile, PositionParent.transform.parent );
    m_pSprite_FreeParkingCorner.SetPositionXY( pConfig.Pos_FreeParkingCorner.V2 );
    m_pSprite_FreeParkingCorner.SetScaleForSize( pConfig.Size_FreeParkingCorner.V2 );
    }
  private void ClaimReward()
    {
    // Reset only by Destroy, so repeated clicks after the first do nothing.
    if( m_bClaimedReward )
      return;

    //Create the reward doober for resources
    JSON_Menus.JSON_SimpleTaxRewardTile pConfig = JSONData.Get.Menus.SimpleTaxRewardTile;
    switch( m_eRewardType )
      {
      case TaxRewardType.FreeParking:
        string strCollectFreeParking = ResourceDooberContext.Board_FreeParkingCollection;
        // The pot is read before ClearCumulativeAmount, which would otherwise leave nothing to pay
        // out. For example, a pot of 1000 pays 1000 and then drops to 0.
        long iAmountCollected = CumulativeFreeParkingManager.Get.GetCumulativeAmount().GetResourceCount( ResourceType.SoftCurrency );
        CumulativeFreeParkingManager.Get.ClearCumulativeAmount();
        m_pDoober = ResourceDooberManager.Get.CreateResourceDooberAtScreenLocation( pConfig.Pos_RewardDoober.V2, ResourceType.SoftCurrency, iAmountCollected, strCollectFreeParking, -1, null );
        break;
      default:
        string strTransType = ResourceDooberContext.Board_TaxDonation;
        long iAmount = m_pAmountToAddToFreeParking.GetResourceCount( ResourceType.SoftCurrency );
        // The donation goes into the pot before the animation reads the final amount. For example,
        // a pot of 1000 plus 250 gives a final value of 1250.
        CumulativeFreeParkingManager.Get.AddToCumulativeAmount( m_pAmountToAddToFreeParking );
        m_pDoober = ResourceDooberManager.Get.CreateResourceDooberAtScreenLocation( pConfig.Pos_RewardDoober.V2, ResourceType.SoftCurrency, iAmount, strTransType, -1, null );
        break;
      }

    //It's possible that the doober is just destroyed immediately (if it doesn't exist)
    if( null == m_pDoober )
      Notify_DooberDestroyed( null );

    m_pResource_MiddleValue.Hide();

    // This menu does not close here. It closes when the count animation ends.
    BoardGamePresentation.Get.Notify_TierRewardsFullyProcessed();
    m_bClaimedReward = true;
    }
  private void ModifyTopLeftAmount()
    {
    // Stops any running count so that only one coroutine writes the text. TrackCoroutine lets
    // StopAllTrackedCoroutines in Destroy stop it as well.
    RALREVANEngine.Get.SafeStopCoroutine( ref m_corModifyTopLeftAmount );
    RALREVANEngine.Get.StartCoroutine( m_corModifyTopLeftAmount = TrackCoroutine( ModifyTopLeftAmount_Impl() ) );
    }
  private IEnumerator ModifyTopLeftAmount_Impl()
    {
    JSON_Menus.JSON_SimpleTaxRewardTile pConfig = JSONData.Get.Menus.SimpleTaxRewardTile;
    Progressor_0to1 pProgressor = new Progressor_0to1( pConfig.Time_ModifyTopLeftAmount );

    // The target is read once, after ClaimReward has changed the pot. For a FreeParking claim of
    // 1000 the text counts 1000 down to 0, and for a tax of 250 it counts from +1000 up to +1250.
    long iFinalAmountInFreeParking = CumulativeFreeParkingManager.Get.GetCumulativeAmount().GetResourceCount( ResourceType.SoftCurrency );
    // A do-while loop sets the text at least once, even if the progressor finishes on its first
    // update.
    do
      {
      pProgressor.Update( RALREVANEngine.Get.DeltaTime );
      long iCurrentValue = (long)Math.GetInterpolatedValue( (float)(m_iStartingAmountInFreeParking),
                                                            (float)(iFinalAmountInFreeParking),
                                                            pProgressor.Progress,
                                                            true );
      SetText( "TopLeftResource", pConfig.TextConfig_TopLeftResource, GetCurrentAmountText( iCurrentValue ) );

      yield return CoroutineCaches.NextFrame;
      } while( !pProgressor.Finished );

    Close();
    }

  /// <summary>
  /// FreeParking shows only the formatted number. The tax types put a "+" in front of it.
  /// </summary>
  private string GetCurrentAmountText( long iCurrentAmount )
    {
    StringBuilder sbText = new StringBuilder();
    switch( m_eRewardType )
      {
      case TaxRewardType.FreeParking:
        break;
      default:
        sbText.Append( "+" );
        break;
      }
    sbText.Append( Text.ConvertToStringWithDecimalSeparators( iCurrentAmount ) );

    return sbText.ToString();
    }

  private bool m_bClaimedReward;
  private TaxRewardType m_eRewardType;
  /// <summary>
  /// The pot's soft-currency amount when Create ran, used as the start value of the count.
  /// </summary>
  private long m_iStartingAmountInFreeParking;
  private UIResourceCostList m_pResource_MiddleValue;
  private ResourceCollection m_pAmountToAddToFreeParking;
  private tk2dSprite m_pSprite_FreeParkingCorner;
  private tk2dSprite m_pSprite_StackLeft;
  private tk2dSprite m_pSprite_StackRight;
  private tk2dSprite m_pSprite_TopLeftResource;
  /// <summary>
  /// The doober from the current claim. It is null before a claim and after the doober has reported
  /// its destruction.
  /// </summary>
  private ResourceDoober m_pDoober;
  private IEnumerator m_corModifyTopLeftAmount;
  }
}
