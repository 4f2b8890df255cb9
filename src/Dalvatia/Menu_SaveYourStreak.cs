/*
 * Builds the save-your-streak menu, with a title background, title, a description showing the
 * streak length, a cancel button and a cost button for the given price. Clicking outside does not
 * close it. Cancel closes the menu and then resets the streak through
 * CumulativeFreeParkingManager. The purchase handler does nothing in this class; it is protected
 * virtual, and the cost fields are protected, so a subclass can supply the purchase.
 */
using UnityEngine;
using RALREVAN;
using RALREVAN.TK2D;

namespace Dalvatia
{
  public class Menu_SaveYourStreak : Menu_Base
  {
    private static Menu_SaveYourStreak s_instance;

    private JSON_Menus.JSON_SaveYourStreak m_pConfig;
    private tk2dSlicedSprite m_pSprite_TitleBackground;
    protected UIButtonWithCost m_pButtonWithCost_SaveCost;
    /// <summary>
    /// Kept so a purchase handler can read the price that was shown.
    /// </summary>
    protected ResourceCollection m_pCost;

    #region Singletonism
    // Constructor is called before Awake.
    public Menu_SaveYourStreak() { s_instance = this; }
    ~Menu_SaveYourStreak() { if (ReferenceEquals(s_instance, this)) s_instance = null; }
    public static Menu_SaveYourStreak Get { get { return s_instance; } }
    #endregion
    public void Create(ResourceCollection pCost, int iNumConsecutiveDays)
    {
      //
      m_pCost = pCost;

      //
      // Config Data
      //
      m_pConfig = JSONData.Get.Menus.SaveYourStreak;

      //
      MTLTK2D.Get.PushRenderLayer(10);
      Create("Menu Save Your Streak", SpriteDepths.Get.Menu_SaveYourStreak_MinDepth, SpriteDepths.Get.Menu_SaveYourStreak_TouchInterceptor, m_pConfig.MenuConfig);

      //
      // Sprites
      //
      m_pSprite_TitleBackground = CreateSlicedSprite(m_pConfig.SpriteConfig_TitleBackground);

      //
      // Text
      //
      SetText("Text_Title", m_pConfig.TextConfig_Title, null);

      //
      // Buttons
      //
      CreateButton("Button_Cancel", m_pConfig.ButtonConfig_Cancel, OnClick_Cancel);

      //
      // The text description that displays the info.
      //
      string strText = m_pConfig.TextConfig_Description.TextKey.LocalizeKey().Replace("<NUM>", iNumConsecutiveDays.ToString());
      SetText("Text_Description", m_pConfig.TextConfig_Description, strText);

      //
      // Save Cost Button
      //
      m_pButtonWithCost_SaveCost = new UIButtonWithCost(PositionParent, 0, m_pConfig.ButtonWithCostConfig_Cost, m_pCost, "Save Your Streak Cost Icon", OnClick_PurchaseSave, this);

      //
      MTLTK2D.Get.PopRenderLayer();
    }

    public override void Destroy()
    {
      MTLTK2D.SafeDestroy<tk2dSlicedSprite>(ref m_pSprite_TitleBackground);
      RALREVANEngine.SafeDestroy<UIButtonWithCost>(ref m_pButtonWithCost_SaveCost);

      base.Destroy();
    }

    /// <summary>
    /// Returning false keeps the menu open on outside clicks, so the user has to pick cancel or
    /// purchase.
    /// </summary>
    public override bool ShouldCloseWhenWorldClicked()
    {
      return false;
    }

    protected virtual void OnClick_PurchaseSave(tk2dUIItem pItem)
    {
    }

    private void OnClick_Cancel(tk2dUIItem pItem)
    {
      // The menu is closed before the streak is reset.
      Close();
      CumulativeFreeParkingManager.Get.ResetStreak();
    }

  }
}
