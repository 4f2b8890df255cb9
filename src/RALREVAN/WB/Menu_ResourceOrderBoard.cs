/*
 * Shows the order board for one context, with a selectable view for each resource order and one
 * detail view for the selected order. Create maps the context to a positioning context, and that
 * positioning context picks both the menu layout and the title texts. It then builds one
 * View_ResourceOrder per order on the board and selects the first one. Update polls the board, and
 * notification methods from elsewhere rebuild single order views through RefreshOrder while
 * keeping the selection. The context string is the shared state: Destroy clears it, and Update and
 * the notifications check it before touching the board. Subclasses can override the lock,
 * return-queue and rush-logging hooks.
 */
using RALREVAN.TK2D;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace RALREVAN.WB
{
public class Menu_ResourceOrderBoard : Menu_Base    
{
	//
	// constructors
	//
  public Menu_ResourceOrderBoard() : base()
  {
    // The newest constructed instance becomes the one returned by Get.
    s_instance = this;
  }

  static Menu_ResourceOrderBoard()
  {
  }

  public override int ResolveLocalSpriteDepth(Menu_Base.LocalSpriteDepth eLocalSpriteDepth)
  {
    // Translates base depth names into this menu's enum. Values such as TitleBackground or the
    // view ranges have no base equivalent, and unmatched names fall back to 0.
    switch(eLocalSpriteDepth)
    {
      case Menu_Base.LocalSpriteDepth.Scroller_Min: return 0;
      case Menu_Base.LocalSpriteDepth.Scroller_Max: return ((int)LocalSpriteDepth.Scroller_Max);

      case Menu_Base.LocalSpriteDepth.ButtonDecal: return ((int)LocalSpriteDepth.ButtonDecal);
      case Menu_Base.LocalSpriteDepth.Button: return ((int)LocalSpriteDepth.Button);
      case Menu_Base.LocalSpriteDepth.Text: return ((int)LocalSpriteDepth.Text);
      case Menu_Base.LocalSpriteDepth.Text_Outline: return ((int)LocalSpriteDepth.Text_Outline);

      case Menu_Base.LocalSpriteDepth.Rectangle_Front: return ((int)LocalSpriteDepth.Rectangle_Front);
      case Menu_Base.LocalSpriteDepth.Rectangle_Mid: return ((int)LocalSpriteDepth.Rectangle_Mid);
      case Menu_Base.LocalSpriteDepth.Rectangle_Back: return ((int)LocalSpriteDepth.Rectangle_Back);
      
      case Menu_Base.LocalSpriteDepth.Background: return ((int)LocalSpriteDepth.Background);
    }
    return 0;
  }


	//
	// properties
	//
  public static Menu_ResourceOrderBoard Get
  {
    get
    {
      return s_instance;
    }
  }

  ~Menu_ResourceOrderBoard()
  {
    if (ReferenceEquals(s_instance, this)) s_instance = null;
  }

  public virtual void Create(String strOrderBoardContext)
  {
    // Clears any previous board first, including its context, views and detail view, before
    // rebuilding.
    Destroy();

    // present UI
    MTLTK2D.Get.PushRenderLayer((int)RenderLayer.AboveBlur);
    {
      m_strOrderBoardContext = strOrderBoardContext;
      // Two lookups happen in sequence here. The order board context selects a positioning
      // context, and that key then selects both the menu config and the text positions, so several
      // boards can share one layout.
      string strPositioningContext = JSONData.Get.ScreenPositions_WB.ResourceOrderBoards.OrderBoardContextToPositioningContext[m_strOrderBoardContext];
      ResourceOrderBoard pOrderBoard = ResourceOrderBoardManager.Get.GetOrderBoard(m_strOrderBoardContext);

      JSON_Menus_WB.JSON_ResourceOrderBoard.JSON_ResourceOrderBoardConfig pMenuConfig = JSONData.Get.Menus_WB.ResourceOrderBoard.Contexts[strPositioningContext];

      Create("Menu Order Board", SpriteDepths.Get.Menu_ResourceOrderBoard_MinDepth, SpriteDepths.Get.Menu_ResourceOrderBoard_TouchInterceptor, pMenuConfig.MenuConfig);
      
      // box
      {
        JSON_AssetMap_TK2D.JSON_SlicedSpriteConfig pConfig = pMenuConfig.SpriteConfig_TitleBackground;

        m_pSprite_TitleBackground = TK2DFactory.Get.CreateSlicedSprite(null, pConfig.Asset, pConfig.Borders, ((int)LocalSpriteDepth.TitleBackground), PositionParent.transform);
        m_pSprite_TitleBackground.anchor = pConfig.Anchor;
        m_pSprite_TitleBackground.SetDimensions(pConfig.Size.V2);
        m_pSprite_TitleBackground.SetPositionXY(pConfig.Pos.V2);
        m_pSprite_TitleBackground.SetColor(pConfig.Color.ToColor());
      }

      CreateButton("Button_Close", pMenuConfig.ButtonConfig_Close, OnClick_Close);
      {
        Vector2 vOrigin = pMenuConfig.Pos_TitleIcon_Origin.V2;

        m_pSprite_TitleIcon_Left = TK2DFactory.Get.CreateSprite(null, pMenuConfig.Asset_TitleIcon, ((int)LocalSpriteDepth.Rectangle_Front), PositionParent.transform);
        m_pSprite_TitleIcon_Left.SetPositionXY(vOrigin + pMenuConfig.Pos_TitleIcon_Left.V2);

        m_pSprite_TitleIcon_Right = TK2DFactory.Get.CreateSprite(null, pMenuConfig.Asset_TitleIcon, ((int)LocalSpriteDepth.Rectangle_Front), PositionParent.transform);
        // The right icon starts at the same offset as the left one and is then moved by minus
        // twice that x offset, which mirrors it around the origin. For example, origin x 0 and
        // left offset x -100 put the right icon at x 100. The negative X scale then flips the
        // image.
        m_pSprite_TitleIcon_Right.SetPositionXY(vOrigin + pMenuConfig.Pos_TitleIcon_Left.V2);
        m_pSprite_TitleIcon_Right.TranslateX(-pMenuConfig.Pos_TitleIcon_Left.V2.x * 2.0f);
        m_pSprite_TitleIcon_Right.SetScaleX(-1.0f);
      }

      JSON_ScreenPositions_WB.ScreenPositions_ResourceOrderBoards.ScreenPositions_ResourceOrderBoard pPositioningContext = JSONData.Get.ScreenPositions_WB.ResourceOrderBoards.PositioningContexts[strPositioningContext];

      SetText("Text_Title", pPositioningContext.TextConfig_Title, pPositioningContext.TextKey_Title.LocalizeKey());
      SetText("Text_OrderStatusTitle", pPositioningContext.TextConfig_OrderStatusTitle, pPositioningContext.TextKey_OrderStatusTitle.LocalizeKey());

      int iNumOrders = pOrderBoard.GetNumOrders();

      // populate order displays
      for (int i = 0; i < iNumOrders; i++)
      {
        ResourceOrder pResourceOrder = pOrderBoard.GetOrder(i);
        // Each view gets its order index, which later calls such as Notify_SelectedOrder and
        // RefreshOrder use to address it.
        m_lst_pResourceOrderViews.Add(new View_ResourceOrder(m_strOrderBoardContext, i, pResourceOrder, PositionParent, ((int)LocalSpriteDepth.View_ResourceOrder_Min)));
      }
      // create detail view
      m_pDetailView = new View_ResourceOrderDetails(m_strOrderBoardContext, PositionParent, ((int)LocalSpriteDepth.View_ResourceOrderDetails_Min));

      // default selection to the first order, if any
      m_iSelectedOrderIndex = -1;
      // An empty board keeps m_iSelectedOrderIndex at -1, so no view is selected and the detail
      // view gets no order.
      if (iNumOrders > 0)
      {
        // select the first
        m_iSelectedOrderIndex = 0;
        m_lst_pResourceOrderViews[m_iSelectedOrderIndex].Select();

        // present
        m_pDetailView.SetResourceOrder(m_iSelectedOrderIndex);
      }
    }
    MTLTK2D.Get.PopRenderLayer();
	}

  public override void Destroy()
  {
    // data
    m_strOrderBoardContext = null;

    // pool
    MTLTK2D.SafeDestroy(ref m_pSprite_TitleIcon_Left);
    MTLTK2D.SafeDestroy(ref m_pSprite_TitleIcon_Right);
    MTLTK2D.SafeDestroy(ref m_pSprite_TitleBackground);
    
    RALREVANEngine.SafeDestroyAndClear(m_lst_pResourceOrderViews);
    RALREVANEngine.SafeDestroy(ref m_pDetailView);
    
    // parent
    base.Destroy();
  }

  public override void Update(float fDeltaTime)
  {
    base.Update(fDeltaTime);

    // Only runs while a board is shown. It expects the view list to hold one view for each order
    // the board reports.
    if (m_strOrderBoardContext != null)
    {
      ResourceOrderBoard pOrderBoard = ResourceOrderBoardManager.Get.GetOrderBoard(m_strOrderBoardContext);
      int iNumOrders = pOrderBoard.GetNumOrders();
      for (int i = 0; i < iNumOrders; i++)
      {
        if (m_lst_pResourceOrderViews[i].IsDisplayingAsUnavailable)
        {
          ResourceOrder pOrder = pOrderBoard.GetOrder(i);
          TimeManager pTimeManager = TimeManager.Get;
          // A view shown as unavailable is rebuilt once both its available and fillable moments
          // have been reached.
          if (pTimeManager.HasMomentBeenReached(pOrder.MomentAvailable) && pTimeManager.HasMomentBeenReached(pOrder.MomentFillable))
          {
            RefreshOrder(i);
          }
        }
      }

	  // The detail view is updated only while a context is set, and is skipped if it was never
	  // created.
	  if (m_pDetailView != null)
	  {
		  m_pDetailView.Update(fDeltaTime);
	  }
	}
	}

  public void Notify_SelectedOrder(int iOrderIndex)
  {
    // -1 means nothing is selected yet, so there is no previous view to deselect.
    if (m_iSelectedOrderIndex >= 0)
    {
      m_lst_pResourceOrderViews[m_iSelectedOrderIndex].Deselect();
    }
    // iOrderIndex must be a valid index into the view list.
    m_iSelectedOrderIndex = iOrderIndex;
    m_lst_pResourceOrderViews[m_iSelectedOrderIndex].Select();
    m_pDetailView.SetResourceOrder(m_iSelectedOrderIndex);
  }

  // delegates
  public void RefreshOrder(int iResourceOrderIndex)
  {
    // Does nothing while the menu is hidden.
    if (!Showing)
	{
		return;
	}
	
	ResourceOrderBoard pOrderBoard = ResourceOrderBoardManager.Get.GetOrderBoard(m_strOrderBoardContext);

    View_ResourceOrder pResourceOrder = m_lst_pResourceOrderViews[iResourceOrderIndex];
    // Destroys the old view and overwrites its slot right away, so the list length and indices
    // stay the same.
    RALREVANEngine.SafeDestroy(ref pResourceOrder);
    m_lst_pResourceOrderViews[iResourceOrderIndex] = new View_ResourceOrder(m_strOrderBoardContext, iResourceOrderIndex, pOrderBoard.GetOrder(iResourceOrderIndex), PositionParent, ((int)LocalSpriteDepth.View_ResourceOrder_Min));
    // The new view starts unselected, so a rebuilt selected order is selected again and the detail
    // view is refreshed to match.
    if (m_iSelectedOrderIndex == iResourceOrderIndex)
    {
      m_lst_pResourceOrderViews[iResourceOrderIndex].Select();
      m_pDetailView.SetResourceOrder(iResourceOrderIndex);
    }
  }

  public override bool ShouldCloseWhenWorldClicked()
  {
    return true;
  }

  // delegates
  public void Notify_ResourceOrderFinishedDeparting(int iResourceOrderIndex, string strOrderBoardContext)
  {
    // Events for other board contexts are ignored, as is any event after Destroy has set the
    // context to null.
    if (m_strOrderBoardContext == strOrderBoardContext)
    {
      RefreshOrder(iResourceOrderIndex);
    }
  }
  public void Notify_ResourceOrderArriving(int iResourceOrderIndex, string strOrderBoardContext)
  {
    if (m_strOrderBoardContext == strOrderBoardContext)
    {
      RefreshOrder(iResourceOrderIndex);
    }
  }
  public void Notify_ResourceOrderFinishedArriving(int iResourceOrderIndex, string strOrderBoardContext)
  {
    if (m_strOrderBoardContext == strOrderBoardContext)
    {
      RefreshOrder(iResourceOrderIndex);
    }
  }

  // overrides
  public virtual	 bool OrderLocked(int nSlot)
  {
    return false;
  }
  public virtual bool OrderQueuedForReturn(int iSlot)
  {
    return false;
  }
  public virtual void LogEvent_OrderRushed(ResourceCollection pCost, string strOrderBoardContext)
  {
    
  }

  public override void OnClick_Close(tk2dUIItem pItem)
	{
    Close();
	}

  protected override void RefreshAlpha()
  {
    // Order views and the detail view fade first, then the title sprites, and the base class last.
    if (m_lst_pResourceOrderViews != null)
    {
      foreach(View_ResourceOrder pView in m_lst_pResourceOrderViews)
      {
        pView.RefreshAlpha(Alpha);
      }
    }
    
    if (m_pDetailView != null)
    {
      m_pDetailView.RefreshAlpha(Alpha);
    }

    if(m_pSprite_TitleBackground != null)
    {
      m_pSprite_TitleBackground.SetAlpha(Alpha);
    }
    if (m_pSprite_TitleIcon_Left != null)
    {
      m_pSprite_TitleIcon_Left.SetAlpha(Alpha);
    }
    if (m_pSprite_TitleIcon_Right != null)
    {
      m_pSprite_TitleIcon_Right.SetAlpha(Alpha);
    }

    base.RefreshAlpha();
  }
	
	protected override void OnClick_Background(tk2dUIItem pItem)
	{
		base.OnClick_Background(pItem);
		
		// After the base handling, the resource details menu is told that another UI item was
		// clicked.
		Menu_ResourceDetails.Get.OnClick_OtherUIItem();
	}

  private static Menu_ResourceOrderBoard s_instance;

  public enum LocalSpriteDepth
  {
    Scroller_Min,
    Scroller_Max = 12,

    // above scroller but below Button
    ButtonDecal,
    Button,
    Text,
    Text_Outline,

    Rectangle_Front,
    Rectangle_Mid,
    Rectangle_Back,

    /// <summary>
    /// View_ResourceOrder takes 20–28 and the detail view takes 29–50, which puts TitleBackground
    /// at 51 and Background at 52.
    /// </summary>
    View_ResourceOrder_Min,
    View_ResourceOrder_Max = 28,
    View_ResourceOrderDetails_Min = 29,
    View_ResourceOrderDetails_Max = 50,
    TitleBackground,

    Background,

    // count
    COUNT,
    LAST = Background,
  };

  private String m_strOrderBoardContext;

  /// <summary>
  /// -1 when nothing is selected, otherwise an index into m_lst_pResourceOrderViews.
  /// </summary>
  private int m_iSelectedOrderIndex;
  private View_ResourceOrderDetails m_pDetailView;
  
  private tk2dSlicedSprite m_pSprite_TitleBackground;
  private tk2dSprite m_pSprite_TitleIcon_Left;
  private tk2dSprite m_pSprite_TitleIcon_Right;
  
  private List<View_ResourceOrder> m_lst_pResourceOrderViews = new List<View_ResourceOrder>();
}
}
