/*
 * Builds the purchase-roll menu, with a title, a close button wired to the caller's cancel action,
 * and a cost button priced by DiceRollManager that calls the caller's purchase action. Create
 * pushes render layer 10, builds the elements and pops it, then turns off the touch interceptor's
 * collider. CreateDisabledIAPText can then anchor two floating texts to the cost button, and
 * Destroy removes them by the same keys before it frees the button. Close turns off the button's
 * collider before the base close, and RefreshAlpha passes the menu alpha on to the button.
 */
using UnityEngine;
using RALREVAN;
using RALREVAN.TK2D;

namespace Dalvatia
{
  public class Menu_PurchaseRoll : Menu_Base
  {
    /// <summary>
    /// ButtonWithCost_Min to _Max (13–21) is a block set aside for the cost button's sprites, which
    /// gets only its minimum when the button is made. COUNT is 30 + 1 = 31.
    /// </summary>
    public enum LocalSpriteDepth
    {
      UNSPECIFIED = -1,

      Scroller_Min = 0,
      Scroller_Max = 12,
      ButtonWithCost_Min = 13,
      ButtonWithCost_Max = 21,
      ButtonDecal = 22,
      Button = 23,
      Text = 24,
      Text_Outline = 25,
      Rectangle_Front = 26,
      Rectangle_Mid = 27,
      Rectangle_Back = 28,
      TitleBackground = 29,

      Background = 30,

      COUNT = Background + 1,
      LAST = COUNT - 1
    }

    private static Menu_PurchaseRoll s_instance;

    private UIButtonWithCost m_pButtonWithCost_PurchaseRoll;

    #region Singletonism 
    // Constructor is called before Awake.
    public Menu_PurchaseRoll() { s_instance = this; }
    ~Menu_PurchaseRoll() { if (ReferenceEquals(s_instance, this)) s_instance = null; }
    public static Menu_PurchaseRoll Get { get { return s_instance; } }
    #endregion
    /// <summary>
    /// The live cost button. CreateDisabledIAPText reaches it through the singleton, so it must be
    /// called after Create.
    /// </summary>
    public UIButtonWithCost PurchaseRoll { get { return m_pButtonWithCost_PurchaseRoll; } }

    /// <summary>
    /// ButtonWithCost depths are not among the shared names and are passed straight to the button.
    /// Any unmapped name resolves to 0.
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

    public void Create(System.Action<tk2dUIItem> pAction_Purchase, System.Action<tk2dUIItem> pAction_Cancel)
    {
      //
      // Config Data
      //
      JSON_Menus.JSON_PurchaseRoll cConfig = JSONData.Get.Menus.PurchaseRoll;

      //
      MTLTK2D.Get.PushRenderLayer(10);
      Create("Menu Purchase Roll", SpriteDepths.Get.Menu_PurchaseRoll_MinDepth, SpriteDepths.Get.Menu_PurchaseRoll_TouchInterceptor, cConfig.MenuConfig);

      //
      // Text
      //
      SetText("Text_Title", cConfig.TextConfig_Title, "Roll Now");

      //
      // Buttons
      //
      CreateButton("Button_Close", cConfig.ButtonConfig_Close, pAction_Cancel);

      //
      // Purchase Roll Button
      //
      ResourceCollection cached_cost = DiceRollManager.Get.GetPurchaseRollCost();
      // The cost is read once, when the menu is built. A price change while the menu is open is
      // not shown until the menu is created again.
      m_pButtonWithCost_PurchaseRoll = new UIButtonWithCost(PositionParent, (int)LocalSpriteDepth.ButtonWithCost_Min, cConfig.ButtonWithCostConfig_PurchaseRoll, cached_cost, "Hurry Roll Cost Icon", pAction_Purchase, this);

      //
      MTLTK2D.Get.PopRenderLayer();

      // Done after the layer pop. The interceptor's collider takes no touches, so the close button
      // is how the user dismisses this menu.
      TouchInterceptor.DisableCollider();
    }
    public override void Destroy()
    {
      // These keys match the keys CreateDisabledIAPText presents with, so any of that text still
      // on screen is removed along with the menu.
      FloatingTextManager.Get.DestroyText(RALREVAN.JSONData.Get.IAP_Base.IAPDisabled_FloatTextKey);
      FloatingTextManager.Get.DestroyText(RALREVAN.JSONData.Get.IAP_Base.IAPDisabled_ResourceDetail_FloatTextKey);
      RALREVANEngine.SafeDestroy<UIButtonWithCost>(ref m_pButtonWithCost_PurchaseRoll);

      base.Destroy();
    }
    public override void Close()
    {
      //
      // Disable the buy button input.  It will affect the button animation if the user can spam the Button.
      //
      m_pButtonWithCost_PurchaseRoll.ButtonObject.DisableCollider();

      //
      base.Close();
    }
    public Vector2 GetPurchaseButtonPosition()
    {
      // Adds the parent's local position, the button root's local offset and the button object's
      // position. Example: parent (0,100), root (20,0) and button (5,5) give (25,105).
      return PositionParent.transform.GetLocalPositionXY() + m_pButtonWithCost_PurchaseRoll.RootObject.transform.GetLocalPositionXY() + m_pButtonWithCost_PurchaseRoll.ButtonObject.GetPositionXY();
    }
    public void CreateDisabledIAPText(ResourceCollection pResources_Cost)
    {
      //
      // Config Data
      //
      JSON_IAP_Base cConfig = RALREVAN.JSONData.Get.IAP_Base;

      //
      MTLTK2D.Get.PushRenderLayer(10);
      // The config key is passed both as the first and as the third argument, and Destroy uses
      // that key to remove the text. Both texts are attached to the purchase button's game object.
      FloatingTextPresentationManager.Get.PresentText(cConfig.IAPDisabled_FloatTextKey, cConfig.IAPDisabled_NoResourceMessage.LocalizeKey(), cConfig.IAPDisabled_FloatTextKey, Menu_PurchaseRoll.Get.PurchaseRoll.ButtonObject.transform.gameObject, 10);
      // Only the first resource code of the cost is passed in for the detail text. An empty cost
      // collection makes the [0] index throw.
      FloatingTextPresentationManager.Get.PresentText(cConfig.IAPDisabled_ResourceDetail_FloatTextKey, cConfig.IAPDisabled_ResourceDetailMessage.LocalizeKey(), cConfig.IAPDisabled_ResourceDetail_FloatTextKey, Menu_PurchaseRoll.Get.PurchaseRoll.ButtonObject.transform.gameObject, 0, new System.Collections.Generic.List<string>(pResources_Cost.GetResourceCodes())[0]);
      MTLTK2D.Get.PopRenderLayer();
    }

    protected override void RefreshAlpha()
    {
      base.RefreshAlpha();

      // The cost button is not a base-created element, so its alpha is set here. The null check
      // skips this when the button does not exist.
      if (m_pButtonWithCost_PurchaseRoll != null)
      {
        m_pButtonWithCost_PurchaseRoll.SetAlpha(Alpha);
      }
    }
  }
}
