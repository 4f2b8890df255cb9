/*
 * Builds two board-tile menus from JSON config, and each menu registers itself as a static
 * singleton when it is constructed. Each Create pushes render layer 10, builds the base menu and
 * its ray bursts, and then pops the layer. The GO menu also builds one icon list per rewarded
 * resource. On the first tap on its background or touch interceptor, it spawns one doober per
 * resource, tells BoardGamePresentation the rewards were collected, and closes. Destroy tears that
 * state down and re-arms doober creation.
 */
using UnityEngine;
using System.Collections.Generic;
using RALREVAN; 
using RALREVAN.TK2D; 


namespace Dalvatia
{
	//  All the 'Specific' parts (instance stuff) for the Menu_ classes.
	public class Menu_GOTile : Menu_ComplexRays_Base 
	{
		/// <summary>
		/// Slots are packed one after another: four corner-view slots 0–3, thirteen scroller slots
		/// 4–16, single slots 17–25, then five ray layers 26–30, giving COUNT 31 and LAST 30.
		/// Resizing any range shifts every later value.
		/// </summary>
		public enum LocalSpriteDepth
		{   
			UNSPECIFIED = -1, 

			View_Corner_Min	= 0,
			View_Corner_Max	= View_Corner_Min + 4 - 1, 
			
			Scroller_Min	= View_Corner_Max + 1,
			Scroller_Max	= (Scroller_Min + 13 - 1),
			
			ButtonDecal		= Scroller_Max + 1,
			
			Button			= ButtonDecal + 1,
			Text			= Button + 1,
			Text_Outline	= Text + 1,
			
			Rectangle_Front	= Text_Outline + 1,
			Rectangle_Mid	= Rectangle_Front + 1,
			Rectangle_Back	= Rectangle_Mid + 1,
			
			Resources		= Rectangle_Back + 1,
			
			Background		= Resources + 1, 
			
			Icon_Ray_Layer_Min	= Background + 1, 
			Icon_Ray_Layer_Max	= (Icon_Ray_Layer_Min + 5 - 1),	
			
			COUNT			= Icon_Ray_Layer_Max + 1,
			LAST			= COUNT - 1
		}



		/// <summary>
		/// Maps the shared base depth names onto this menu's own LocalSpriteDepth above
		/// (Scroller_Min 4, Background 25). Unlisted names fall back to 0.
		/// </summary>
		public override int ResolveLocalSpriteDepth(Menu_Base.LocalSpriteDepth eLocalSpriteDepth)
		{
			switch (eLocalSpriteDepth)
			{
				case Menu_Base.LocalSpriteDepth.Scroller_Min: 			return (int)LocalSpriteDepth.Scroller_Min;
				case Menu_Base.LocalSpriteDepth.Scroller_Max: 			return (int)LocalSpriteDepth.Scroller_Max;
				case Menu_Base.LocalSpriteDepth.ButtonDecal: 				return (int)LocalSpriteDepth.ButtonDecal;
				case Menu_Base.LocalSpriteDepth.Button: 					return (int)LocalSpriteDepth.Button;
				case Menu_Base.LocalSpriteDepth.Text: 					return (int)LocalSpriteDepth.Text;
				case Menu_Base.LocalSpriteDepth.Text_Outline: 			return (int)LocalSpriteDepth.Text_Outline;
				case Menu_Base.LocalSpriteDepth.Rectangle_Front:			return (int)LocalSpriteDepth.Rectangle_Front;
				case Menu_Base.LocalSpriteDepth.Rectangle_Mid:			return (int)LocalSpriteDepth.Rectangle_Mid;
				case Menu_Base.LocalSpriteDepth.Rectangle_Back:			return (int)LocalSpriteDepth.Rectangle_Back;
				case Menu_Base.LocalSpriteDepth.Background: 				return (int)LocalSpriteDepth.Background;
			}

			return 0;
		}

		/// <summary>
		/// Each construction overwrites the static slot, so Get returns the most recently
		/// constructed menu.
		/// </summary>
		public Menu_GOTile()
		{
			s_instance = this;
		}

		public static Menu_GOTile Get
		{
			get { return s_instance; }
		}

		/// <summary>
		/// Clears the slot only while it still points at this object, so a newer instance stays
		/// registered.
		/// </summary>
		~Menu_GOTile()
		{
			if (ReferenceEquals(s_instance, this)) s_instance = null;
		}
		



		////////////////////////////////////////////////////////////
		//  APIs
		//
		public void Create(ResourceCollection pRewards)
		{
			// Tears down any earlier build first, so a second Create starts with no stale icons,
			// corner view or doober state.
			Destroy();

			JSON_Menus.JSON_GOTile pGOTile = JSONData.Get.Menus.GOTile;

			// Everything built up to the PopRenderLayer below goes onto render layer 10, so the
			// push and pop must stay paired.
			MTLTK2D.Get.PushRenderLayer(10);
			{
				Create("GOTile", SpriteDepths.Get.Menu_GOTile_MinDepth, SpriteDepths.Get.Menu_GOTile_TouchInterceptor, pGOTile.MenuConfig);
				
				//  The ray bursts.
				base.CreateComplexRays(pGOTile.ComplexRays, (int)LocalSpriteDepth.Icon_Ray_Layer_Min, (int)LocalSpriteDepth.Icon_Ray_Layer_Max);

				//  The resource rewards.
				foreach (string strResourceCode in pRewards.GetResourceCodes())
				{
					// Each code gets its own single-resource collection so CreateDoobers can use
					// GetOnlyResource on it. For example, rewards holding 200 of one code yield
					// one collection with just that code and count 200. The two lists below grow
					// in step, index for index.
					ResourceCollection pRC = new ResourceCollection(strResourceCode, pRewards.GetResourceCount(strResourceCode));
					
					UIResourceCostList pResourceCostsScroller = new UIResourceCostList(pRC, pGOTile.ResourceGrids[strResourceCode], 
					                                                                   (int)LocalSpriteDepth.Resources, "GO Rewards Icon", 
					                                                                   PositionParent.transform);
					m_lst_pResourceRewards.Add(pResourceCostsScroller);
					m_lst_pResourceCollections.Add(pRC);
				}

				//  Create the corner view if configured.
				if (pGOTile.CreateCornerView)
				{
					// Built only when the config flag is set, which is why Close checks it for
					// null.
					m_pView_Corner = new View_BoardTile_Corner_GO("Go", SpriteDepths.Get.Menu_GOTile_MinDepth);
				}
				
			}
			MTLTK2D.Get.PopRenderLayer();
		}
		
		public override void Close()
		{
			// Null when CreateCornerView was false.
			if (m_pView_Corner != null)
			{
				m_pView_Corner.Close();
			}
			
			base.Close();
		}
		
		public override void Destroy()
		{	
			RALREVANEngine.SafeDestroy(ref m_pView_Corner); 
			RALREVANEngine.SafeDestroyAndClear(m_lst_pResourceRewards);
			// Nothing else resets this flag, so doobers can spawn again only after Destroy, which
			// Create calls.
			m_bCreatedDoobers = false; 
			// Drops the list's references only; the doobers are not destroyed here.
			m_lst_pDoobers.Clear(); 
			m_lst_pResourceCollections.Clear();
			
			base.Destroy();
		}

		public void Notify_DooberDestroyed(ResourceDoober pDoober)
		{
		}



		protected override void OnClick_Background(tk2dUIItem pItem)
		{
			// The first tap spawns doobers and closes the menu before the base handler runs.
			CreateDoobers();

			base.OnClick_Background(pItem); 
		}

		protected override void OnClick_TouchInterceptor(tk2dUIItem pItem)
		{
			// Same order as the background tap: doobers and Close first, then the base handler.
			CreateDoobers();

			base.OnClick_TouchInterceptor(pItem); 
		}
	
		private void CreateDoobers()
		{
			// Later taps return here, so doobers are not spawned again and the presentation is not
			// notified a second time.
			if (m_bCreatedDoobers == true)
			{
				//  Already created the doobers (which only happens once per close). 
				return; 
			}
			
			//  Multiple resources don't make sense for GO, but let's have this hook in case we need it in the future.
			Dictionary<string, ScreenVector2> dictResourceToOrigin = JSONData.Get.Menus.GOTile.Pos_Doobers;
			// Spawns one doober per collection at the screen origin configured for its resource
			// code. Pos_Doobers is a Dictionary, so a code with no configured origin throws
			// KeyNotFoundException.
			for (int ii = 0; ii < m_lst_pResourceCollections.Count; ii++)
			{
				ResourceCollection pRC = m_lst_pResourceCollections[ii];
				ResourceDoober pDoober = ResourceDooberManager.Get.CreateResourceDooberAtScreenLocation(dictResourceToOrigin[pRC.GetOnlyResource()].V2, pRC.GetOnlyResource(), 
				                                                                                        pRC.GetResourceCountOfOnlyResource(), "PassingGoReward", 
				                                                                                        -1f, null);
				m_lst_pDoobers.Add(pDoober); 
			}

			//  Only create doobers once per close.
			m_bCreatedDoobers = true; 

			//  And don't go asynchronous on this:  
			//  So BoardGamePresentation::Notify_MovementComplete() doesn't go into waiting mode after closing this.
			BoardGamePresentation.Get.Notify_GORewardsCollected();
			// Runs after the notification, so the presentation hears that rewards were collected
			// before the menu closes. Close leaves m_bCreatedDoobers set.
			Close(); 
		}


		private static Menu_GOTile s_instance;

		private View_BoardTile_Corner_GO m_pView_Corner;

		private bool m_bCreatedDoobers; 
		
		/// <summary>
		/// The first two lists are parallel, one entry per rewarded resource code, and Destroy
		/// empties them together.
		/// </summary>
		private List<UIResourceCostList> m_lst_pResourceRewards =   new List<UIResourceCostList>(); 
		private List<ResourceCollection> m_lst_pResourceCollections = new List<ResourceCollection>(); 
		private List<ResourceDoober> m_lst_pDoobers =               new List<ResourceDoober>(); 

	}


	public class Menu_GoToJailTile : Menu_ComplexRays_Base 
	{
		/// <summary>
		/// There are no corner-view or Resources slots here, so the scrollers take 0–12, the single
		/// slots 13–20 with Background at 20, and the rays 21–25, giving COUNT 26.
		/// </summary>
		public enum LocalSpriteDepth
		{   
			UNSPECIFIED = -1, 

			Scroller_Min	= 0,
			Scroller_Max	= (Scroller_Min + 13 - 1),
			
			ButtonDecal		= Scroller_Max + 1,
			
			Button			= ButtonDecal + 1,
			Text			= Button + 1,
			Text_Outline	= Text + 1,
			
			Rectangle_Front	= Text_Outline + 1,
			Rectangle_Mid	= Rectangle_Front + 1,
			Rectangle_Back	= Rectangle_Mid + 1,
			
			Background		= Rectangle_Back + 1, 
			
			Icon_Ray_Layer_Min	= Background + 1, 
			Icon_Ray_Layer_Max	= (Icon_Ray_Layer_Min + 5 - 1),	
			
			COUNT			= Icon_Ray_Layer_Max + 1,
			LAST			= COUNT - 1
		}



		/// <summary>
		/// Maps the same base names into this enum, so one name gives a different number per menu.
		/// For example, Background gives 20 here and 25 in Menu_GOTile. Unlisted names give 0.
		/// </summary>
		public override int ResolveLocalSpriteDepth(Menu_Base.LocalSpriteDepth eLocalSpriteDepth)
		{
			switch (eLocalSpriteDepth)
			{
				case Menu_Base.LocalSpriteDepth.Scroller_Min: 			return (int)LocalSpriteDepth.Scroller_Min;
				case Menu_Base.LocalSpriteDepth.Scroller_Max: 			return (int)LocalSpriteDepth.Scroller_Max;
				case Menu_Base.LocalSpriteDepth.ButtonDecal: 				return (int)LocalSpriteDepth.ButtonDecal;
				case Menu_Base.LocalSpriteDepth.Button: 					return (int)LocalSpriteDepth.Button;
				case Menu_Base.LocalSpriteDepth.Text: 					return (int)LocalSpriteDepth.Text;
				case Menu_Base.LocalSpriteDepth.Text_Outline: 			return (int)LocalSpriteDepth.Text_Outline;
				case Menu_Base.LocalSpriteDepth.Rectangle_Front:			return (int)LocalSpriteDepth.Rectangle_Front;
				case Menu_Base.LocalSpriteDepth.Rectangle_Mid:			return (int)LocalSpriteDepth.Rectangle_Mid;
				case Menu_Base.LocalSpriteDepth.Rectangle_Back:			return (int)LocalSpriteDepth.Rectangle_Back;
				case Menu_Base.LocalSpriteDepth.Background: 				return (int)LocalSpriteDepth.Background;
			}

			return 0;
		}

		/// <summary>
		/// Same singleton rule as Menu_GOTile: the latest construction wins.
		/// </summary>
		public Menu_GoToJailTile()
		{
			s_instance = this;
		}

		public static Menu_GoToJailTile Get
		{
			get { return s_instance; }
		}

		~Menu_GoToJailTile()
		{
			// Clears the slot only if no newer instance has replaced this one.
			if (ReferenceEquals(s_instance, this)) s_instance = null;
		}
		



		////////////////////////////////////////////////////////////
		//  APIs
		//
		public void Create()
		{
			// Builds only the base menu and its ray bursts on render layer 10, with no reward
			// icons, corner view or doobers.
			JSON_Menus.JSON_GoToJailTile pGoToJailTile = JSONData.Get.Menus.GoToJailTile;

			MTLTK2D.Get.PushRenderLayer(10);
			{
				Create("GoToJail", SpriteDepths.Get.Menu_GoToJailTile_MinDepth, SpriteDepths.Get.Menu_GoToJailTile_TouchInterceptor, pGoToJailTile.MenuConfig);

				//  The ray bursts.
				base.CreateComplexRays(pGoToJailTile.ComplexRays, (int)LocalSpriteDepth.Icon_Ray_Layer_Min, (int)LocalSpriteDepth.Icon_Ray_Layer_Max);
	
				
			}
			MTLTK2D.Get.PopRenderLayer();
		}
		
		public override void Destroy()
		{	

			base.Destroy();


		}




		private static Menu_GoToJailTile s_instance;

	}
}
