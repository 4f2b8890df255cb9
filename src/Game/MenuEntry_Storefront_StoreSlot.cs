/*
 * Adds a bouncing tutorial hand to the first store slot of the player-market storefront when the
 * sell-at-auction tutorial presentation is due. Update moves the hand each frame along a
 * configured offset and destroys it as soon as the create-sale menu is showing. Destroy releases
 * the hand if it still exists.
 */
using RALREVAN;
using RALREVAN.TK2D;
using RALREVAN.WB;
using RALREVAN.WB2D;
using UnityEngine;

namespace Game
{
//=============================================================================
//=============================================================================
//=============================================================================
public class MenuEntry_Storefront_StoreSlot : RALREVAN.WB.MenuEntry_Storefront_StoreSlot
{
	//-------------------------------------------------------------------------
	//-------------------------------------------------------------------------
	public MenuEntry_Storefront_StoreSlot(ScrollableMenu pScrollableMenu) : base(pScrollableMenu)
	{
		// ViewIndex is read after the base constructor has run, so only the slot at index 0 can
		// get the hand. Once the hand is destroyed, it is never recreated for this row.
		if(TutorialManager.Get.ShouldShowSellAtAuctionHouseTutorialPresentation() == true && ViewIndex == 0)
		{
			m_pSprite_TutorialHand = TK2DFactory.Get.CreateSprite(null, JSONData.Get.Menus_Game.PlayerMarket_Storefront.Entry.Asset_TutorialHand, 0, ParentTransform);
			m_pSprite_TutorialHand.SetRotation_Degrees(JSONData.Get.Menus_Game.PlayerMarket_Storefront.Entry.Rotation_TutorialHand);
		}
	}

	//-------------------------------------------------------------------------
	//-------------------------------------------------------------------------
	public override void Update(float fDeltaTime)
	{
		base.Update(fDeltaTime);
		
		// A null hand means either the condition failed at construction or the hand was already
		// removed, and then nothing more runs.
		if(m_pSprite_TutorialHand != null)
		{
			if(Menu_PlayerMarket_CreateSale.Get.Showing == true)
			{
				MTLTK2D.SafeDestroy(ref m_pSprite_TutorialHand);
			}
			else
			{
				Vector2 vPos = JSONData.Get.Menus_Game.PlayerMarket_Storefront.Entry.Pos_TutorialHand.V2;
				// The sine input advances by π every Time_Bounce seconds, and the absolute value
				// below turns that into one bounce out and back per Time_Bounce. With 0.5 s at 60
				// frames per second, it grows by about 0.105 per frame and the hand returns to its
				// base every 30 frames.
				m_fSinInputForBounce += fDeltaTime * Mathf.PI / JSONData.Get.Menus_Game.PlayerMarket_Storefront.Entry.Time_Bounce_TutorialHand;
				// Because |sin| stays between 0 and 1, the hand moves only from its base position
				// toward base plus the full offset, never past either end.
				vPos.x += Mathf.Abs(Mathf.Sin(m_fSinInputForBounce)) * JSONData.Get.Menus_Game.PlayerMarket_Storefront.Entry.Offset_Bounce_TutorialHand.V2.x;
				vPos.y += Mathf.Abs(Mathf.Sin(m_fSinInputForBounce)) * JSONData.Get.Menus_Game.PlayerMarket_Storefront.Entry.Offset_Bounce_TutorialHand.V2.y;

				m_pSprite_TutorialHand.SetPositionXY(vPos);
			}
		}
	}
	
	//-------------------------------------------------------------------------
	//-------------------------------------------------------------------------
	public override void Destroy()
	{
		MTLTK2D.SafeDestroy(ref m_pSprite_TutorialHand);	
		base.Destroy();
	}
	
	//=======================================================================
	// DATA
	//=======================================================================
	private tk2dSprite m_pSprite_TutorialHand = null;
	private float m_fSinInputForBounce = 0;
}
}
