/*
 * Builds the achievements panel on the AboveBlur render layer. Create destroys any earlier
 * content, then adds a close button with an icon, a title background, a title, and a progress text
 * showing completed and total achievement steps. It finishes with Refresh, which rebuilds the
 * "Achievements" scroller and starts a coroutine that adds one entry per visible achievement,
 * spread over several frames. Destroy stops that coroutine before removing the scroller and the
 * sprites, and each constructed instance becomes the one returned by the static Get.
 */
using System.Collections;
using System.Collections.Generic;
using RALREVAN.TK2D;
using RALREVAN.WB;

namespace RALREVAN.WB
{
	public class Menu_Achievements : Menu_Base
	{
		/// <summary>
		/// Each constructor overwrites this, so Get returns the most recently constructed menu. The
		/// finalizer clears it only while it still points at that same instance.
		/// </summary>
		private static Menu_Achievements s_instance;

		private List<Achievement> m_lst_pAchievements;
		private int m_iNumCompletedAchievements;
		/// <summary>
		/// Sum of GetNumStepsTotal over every achievement, hidden ones included, used as the
		/// denominator of the progress text.
		/// </summary>
		private int m_iNumTotalAchievementSteps;
		private Button m_pCloseButton;
		private tk2dSprite m_pCloseIcon;
		private tk2dSlicedSprite m_pTitle_Background;
		private RALREVANText m_pTitle;
		private RALREVANText m_pTitle_Progress;
		/// <summary>
		/// Handle of the running entry-building coroutine, kept so that Refresh and Destroy can
		/// stop one run before starting another or tearing down.
		/// </summary>
		private IEnumerator m_corCreateEntries;

		/// <summary>
		/// Scroller_Min is 6 and Scroller_Max is set to 25, so depths 6 through 25 are left for the
		/// scroller. The values after it continue from 26, which makes COUNT 32 and LAST 31.
		/// </summary>
		public enum LocalSpriteDepth
		{
			UNSPECIFIED = ~0,

			ScrollerBackground,
			Text,
			Text_Outline,
			ButtonDecal,
			Button,
			Icon,
			Scroller_Min,
			Scroller_Max = 25,	//	Reserved
			Rectangle_Front,	//	26
			Rectangle_Mid,		//	27
			Rectangle_Back,		//	28
			TitleBackground,	//	29
			Background,			//	30
			DetailBackground,	//	31

			COUNT,
			LAST = COUNT - 1
		}

		/// <summary>
		/// The type that Refresh passes by typeof. It places entries on depths 2-17, the mask end
		/// on 18 and the scroller background on 19.
		/// </summary>
		public class ScrollableMenu_Achievement : ScrollableMenu
		{
			public enum LocalSpriteDepth
			{
				Scroller_Border,		//	This sprite is also the background for the entry
				Scroller_Mask_Start,

				Entry_MinDepth,
				Entry_MaxDepth = 17,

				Scroller_Mask_End,
				Scroller_Background,

				COUNT,
				LAST = Scroller_Background
			}

			public ScrollableMenu_Achievement() { }

			/// <summary>
			/// Any slot not listed falls to 0, the same depth as the border.
			/// </summary>
			public override int ResolveLocalSpriteDepth(ScrollableMenu.LocalSpriteDepth eLocalSpriteDepth)
			{
				switch(eLocalSpriteDepth)
				{
					case ScrollableMenu.LocalSpriteDepth.Scroller_Border:			{ return 0; }
					case ScrollableMenu.LocalSpriteDepth.Scroller_Mask_Start:		{ return 1; }

					case ScrollableMenu.LocalSpriteDepth.Entry_MinDepth:			{ return 2; }
					case ScrollableMenu.LocalSpriteDepth.Entry_MaxDepth:			{ return 17; }

					case ScrollableMenu.LocalSpriteDepth.Scroller_Background:		{ return 19; }
					case ScrollableMenu.LocalSpriteDepth.Scroller_Mask_End:		{ return 18; }

					default:
					{
						return 0;
					}
				}
			}
		}

		public Menu_Achievements()
		{
			s_instance = this;
		}

		~Menu_Achievements()
		{
			if (ReferenceEquals(s_instance, this)) s_instance = null;
		}

		public static Menu_Achievements Get { get { return s_instance; } }

		/// <summary>
		/// The returned numbers match this class's own LocalSpriteDepth values, for example Text as
		/// 1 and Button as 4. Slots not listed, such as TitleBackground or Icon, return 0.
		/// </summary>
		public override int ResolveLocalSpriteDepth(Menu_Base.LocalSpriteDepth eLocalSpriteDepth)
		{
			switch(eLocalSpriteDepth)
			{
				case Menu_Base.LocalSpriteDepth.Scroller_Min:				{ return 6; }
				case Menu_Base.LocalSpriteDepth.Scroller_Max:				{ return 25; }
				
				case Menu_Base.LocalSpriteDepth.ButtonDecal:				{ return 3; }
				case Menu_Base.LocalSpriteDepth.Button:					{ return 4; }
				case Menu_Base.LocalSpriteDepth.Text:						{ return 1; }
				case Menu_Base.LocalSpriteDepth.Text_Outline:				{ return 2; }
				
				case Menu_Base.LocalSpriteDepth.Rectangle_Front:			{ return 26; }
				case Menu_Base.LocalSpriteDepth.Rectangle_Mid:			{ return 27; }
				case Menu_Base.LocalSpriteDepth.Rectangle_Back:			{ return 28; }

				case Menu_Base.LocalSpriteDepth.Background:				{ return 30; }
			}

			return 0;
		}

		public void Create()
		{
			HUDEventManager.Get.FlagEventTypeAsSeenIfShowing((int)HUDEventManager.EventType.AchievementUnlocked);

			// Tearing down first means a second call to Create rebuilds from scratch instead of
			// stacking new sprites on the old ones.
			Destroy();

			JSON_Menus_WB.JSON_Achievements	pJson = JSONData.Get.Menus_WB.Achievements;

			// Everything created until the matching Pop at the end of Create goes on AboveBlur.
			// Refresh pushes and pops its own layer as well.
			MTLTK2D.Get.PushRenderLayer((int)RenderLayer.AboveBlur);

			Create("Menu Achievements",
				SpriteDepths.Get.Menu_Achievements_MinDepth,
				SpriteDepths.Get.Menu_Achievements_TouchInterceptor,
				pJson.MenuConfig
			);

			// A separate list, so the clear-and-refill in SortAchievements reorders only this
			// menu's copy.
			m_lst_pAchievements	= new List<Achievement>(AchievementManager.Get.AllAchievements); 

			// Must run after the list is filled, because its totals feed the progress text below.
			// The totals are computed only here, not in Refresh.
			UpdateCompletedAchievements();

			TK2DFactory	pTK2DFactory	= TK2DFactory.Get;
			UnityEngine.Transform	pTransform		= Background.transform;

			m_pCloseButton	= pTK2DFactory.CreateButton(null, pJson.Close_Button_Asset, pJson.Close_Button_Asset_Pressed, null, null, -26.0f, null, null, null, null, OnClick_Close, pTransform);
			m_pCloseButton.SetPositionXY(pJson.Close_Button_Pos.V2);

			// The icon uses the button's position, so it sits centred on the button.
			m_pCloseIcon	= pTK2DFactory.CreateSprite(null, pJson.Close_Icon_Asset, -27.0f, pTransform);
			m_pCloseIcon.SetPositionXY(pJson.Close_Button_Pos.V2);
			m_pCloseIcon.SetScaleXY(pJson.Close_Icon_Asset_Scale);

			//	Animate the icon the same as the close button.
			m_pCloseButton.RegisterAnimation("Default", m_pCloseIcon.transform, false);

			//	Title background
			JSON_AssetMap_TK2D.JSON_SlicedSpriteConfig	pTitleBackgroundConfig	= pJson.Title_Background;

			m_pTitle_Background	= pTK2DFactory.CreateSlicedSprite(null, pTitleBackgroundConfig.Asset, pTitleBackgroundConfig.Borders, -1.0f, pTransform);
			m_pTitle_Background.anchor	= pTitleBackgroundConfig.Anchor;
			m_pTitle_Background.SetDimensions(pTitleBackgroundConfig.Size.V2);
			m_pTitle_Background.SetPositionXY(pTitleBackgroundConfig.Pos.V2);

			m_pTitle	= new RALREVANText(pJson.TextConfig_Title, -29.0f, pTransform, MTLTK2D.Get.CurrentRenderLayer);

			// Example: three achievements of two steps each, with four steps done in total, show
			// "4/6".
			m_pTitle_Progress	= new RALREVANText(pJson.TextConfig_Title_Progress, -29.0f, pTransform, MTLTK2D.Get.CurrentRenderLayer, string.Format("{0}/{1}", m_iNumCompletedAchievements, m_iNumTotalAchievementSteps));

			if(pJson.UseMenu_Icon.Bool == true)
			{
				CreateMenuIcon();
			}

			// Called while the menu is still on the AboveBlur layer pushed above.
			Refresh();

			MTLTK2D.Get.PopRenderLayer();
		}

		public override void Destroy()
		{
			// Tracked coroutines are stopped before the scroller is removed, so entry creation
			// cannot continue into a destroyed menu.
			StopAllTrackedCoroutines();

			DestroyScrollableMenu("Achievements");

			//	Clean variables.
			RALREVANEngine.Get.SafeStopCoroutine(ref m_corCreateEntries);

			MTLTK2D.SafeDestroy(ref m_pCloseButton);

			MTLTK2D.SafeDestroy(ref m_pCloseIcon);

			MTLTK2D.SafeDestroy(ref m_pTitle_Background);

			RALREVANEngine.SafeDestroy(ref m_pTitle);
			RALREVANEngine.SafeDestroy(ref m_pTitle_Progress);

			// The base teardown runs last, after this class has released its own sprites and
			// texts.
			base.Destroy();
		}

		public override bool ShouldCloseWhenWorldClicked()
		{
			return true;
		}

		public void Refresh()
		{
			// When the menu is not showing, nothing happens, including the sort.
			if(Showing == true)
			{
				//	Sort the achievements so the collectible ones show up first.
				SortAchievements();

				// The old scroller is removed so the new one can take the same name, which the
				// coroutine later looks up.
				DestroyScrollableMenu("Achievements");

				MTLTK2D.Get.PushRenderLayer((int)RenderLayer.AboveBlur);
				{
					JSON_ScreenPositions_TK2D.JSON_ScrollableMenuConfig	pConfig	= JSONData.Get.Menus_WB.Achievements.ScrollableMenuConfig;

					ScrollableMenu	pScrollableMenu	= CreateScrollableMenu(
						"Achievements",
						pConfig,
						OnClick_Entry,
						null,
						null,
						null,
						null,
						null,
						typeof(ScrollableMenu_Achievement),
						false,
						6
					);

					pScrollableMenu.SetBackgroundAsset(pConfig.Asset_ScrollerBorder, pConfig.Border_ScrollBorder, tk2dBaseSprite.Anchor.UpperLeft);
				}
				MTLTK2D.Get.PopRenderLayer();

				// Any earlier run is stopped first, so two coroutines never add entries to the
				// same scroller.
				RALREVANEngine.Get.SafeStopCoroutine(ref m_corCreateEntries);

				// TrackCoroutine wraps the run, and the handle is stored so both stop paths in
				// Destroy reach it.
				RALREVANEngine.Get.StartCoroutine(m_corCreateEntries	= TrackCoroutine(CreateAchievementEntriesImpl(), string.Empty));
			}
		}

		public virtual void Notify_AchievementRewardCollected()
		{ }

		public override void OnClick_Close(tk2dUIItem pItem)
		{
			Close();
		}

		protected virtual void CreateMenuIcon()
		{ }

		private void UpdateCompletedAchievements()
		{
			int	iCount	= m_lst_pAchievements.Count;

			m_iNumCompletedAchievements	= m_iNumTotalAchievementSteps	= 0;

			for(int i = 0;i < iCount;++i)
			{
				Achievement	pAchievement	= m_lst_pAchievements[i];

				// Steps are summed instead of achievements counted, so a three-step achievement
				// with one step done adds 1 and 3.
				m_iNumCompletedAchievements		+= pAchievement.GetNumStepsCompleted();
				m_iNumTotalAchievementSteps		+= pAchievement.GetNumStepsTotal();
			}
		}

		private void OnClick_Entry(int iEntryIndex)
		{
		}

		/// <summary>
		/// A stable partition: collectible achievements come first and others after, each group
		/// keeping its previous relative order.
		/// </summary>
		private void SortAchievements()
		{
			List<Achievement>	lst_pCollectible	= new List<Achievement>();
			List<Achievement>	lst_pOther			= new List<Achievement>();

			foreach(Achievement pAchievement in m_lst_pAchievements)
			{
				if(pAchievement.IsCollectible() == true)
				{
					lst_pCollectible.Add(pAchievement);
				}
				else
				{
					lst_pOther.Add(pAchievement);
				}
			}

			//	Clear out the whole list and then add each list in their sorted order.
			m_lst_pAchievements.Clear();
			m_lst_pAchievements.AddRange(lst_pCollectible);
			m_lst_pAchievements.AddRange(lst_pOther);
		}

		private IEnumerator CreateAchievementEntriesImpl()
		{
			// The layer is popped before each yield and pushed again afterwards, so the render
			// layer stack is never left pushed while other code runs between frames.
			MTLTK2D.Get.PushRenderLayer((int)RenderLayer.AboveBlur);

			//	Create an entry for each achievement.

			int	iNumEntriesPerFrame	= JSONData.Get.Tuning_WB.AchievementLimits.NumEntriesPerFrame;

			// Looked up once by name, so every entry of this run goes into the scroller that
			// Refresh has just built.
			ScrollableMenu	pScrollableMenu	= GetScrollableMenu("Achievements");

			int	iIndex	= 0;
			while(iIndex < m_lst_pAchievements.Count)
			{
				Achievement	pAchievement	= m_lst_pAchievements[iIndex];

				//	Skip over hidden achievements
				if(true != pAchievement.Spec.Hidden)
				{
					new MenuEntry_Achievement(pScrollableMenu, pAchievement);

					//	Only do the iNumEntriesPerFrame per frame.
					if(iIndex % iNumEntriesPerFrame == 0)
					{
						MTLTK2D.Get.PopRenderLayer();
						yield return CoroutineCaches.NextFrame;
						MTLTK2D.Get.PushRenderLayer((int)RenderLayer.AboveBlur);
					}
				}

				++iIndex;
			}

			// Balances the push at the start of the coroutine once the list is exhausted.
			MTLTK2D.Get.PopRenderLayer();
		}
	}
}
