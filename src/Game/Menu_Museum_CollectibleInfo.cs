/*
 * Builds a detail popup for one collectible under the menu render layer. It creates the base menu
 * from the museum config and fills the title, date and description by putting the collectible's
 * own localized text into localized templates. It then places the collectible's icon sprite and
 * shows two counts. Destroy releases the icon before the base menu teardown.
 */
using UnityEngine;
using System;

using RALREVAN;
using RALREVAN.TK2D;

using RALREVAN.WB;

using static Game.JSON_Menus_Game;
using static Game.JSON_Menus_Game.JSON_Museum;

namespace Game
{
	public class Menu_Museum_CollectibleInfo : Menu_Base
	{
		/// <summary>
		/// Holds the last constructed instance, which Get returns. The finalizer clears it only
		/// while it still points at this object, so collecting an older instance does not wipe a
		/// newer one.
		/// </summary>
		private static Menu_Museum_CollectibleInfo		s_instance;

		private tk2dSprite								m_pSprite_Icon;

		private JSON_CollectibleInfo					m_pConfig;

		public Menu_Museum_CollectibleInfo()
		{
			s_instance = this;
		}
		~Menu_Museum_CollectibleInfo()
		{
			if (ReferenceEquals(s_instance, this)) s_instance = null;
		}

		public static Menu_Museum_CollectibleInfo Get
		{
			get { return s_instance; }
		}

		public void Create(string strCollectibleID)
		{
			MTLTK2D.Get.PushRenderLayer((int)MTLTK2D.RenderLayer.Menu);

			CollectibleSpec pSpec = CollectibleSpecManager.Get.GetCollectibleSpec(strCollectibleID);
			m_pConfig = JSONData.Get.Menus_Game.Museum.CollectibleInfo;

			this.Create("Menu Museum Gallery",
						(int)SpriteDepth.Menu_Museum_CollectibleInfo_MinDepth,
						(int)SpriteDepth.Menu_Museum_CollectibleInfo_TouchInterceptor,
						m_pConfig.MenuConfig);

			// Each template carries a placeholder token (<NAME>, <DATE>, <DESCRIPTION>) that is
			// replaced with the matching localized value from the spec.
			this.SetText("Title", m_pConfig.TextConfig_Name, m_pConfig.TextKey_Name.LocalizeKey().Replace("<NAME>", pSpec.TextKey_DisplayName.LocalizeKey()));
			this.SetText("Date", m_pConfig.TextConfig_DateIntroduced, m_pConfig.TextKey_DateIntroduced.LocalizeKey().Replace("<DATE>", pSpec.TextKey_DateIntroduced.LocalizeKey()));
			this.SetText("Description", m_pConfig.TextConfig_Description, m_pConfig.TextKey_Description.LocalizeKey().Replace("<DESCRIPTION>", pSpec.TextKey_Description.LocalizeKey()));
			this.m_pSprite_Icon = TK2DFactory.Get.CreateSprite(null, CollectibleSpecManager.Get.GetCollectibleSpec(strCollectibleID).Asset_MuseumCollectibleInfoIcon, (int)LocalSpriteDepth.Rectangle_Front, this.PositionParent.transform);
			this.m_pSprite_Icon.SetPositionXY(m_pConfig.Pos_CollectibleIcon.V2);

			// The collected count adds the current stock to the number spent, while the next line
			// shows stock alone. For example, 3 in stock and 2 spent shows 5 collected and 3
			// owned.
			this.SetText("NumCollected", m_pConfig.TextConfig_CollectedCount, m_pConfig.TextKey_CollectedCount.LocalizeKey().Replace("<NUM_COLLECTED>", (ResourceManager.Get.GetResourceCount(strCollectibleID) + CollectibleManager.Get.GetNumCollectiblesSpent(strCollectibleID)).ToString()));
			this.SetText("NumHave", m_pConfig.TextConfig_HaveCount, m_pConfig.TextKey_HaveCount.LocalizeKey().Replace("<NUM_HAVE>", ResourceManager.Get.GetResourceCount(strCollectibleID).ToString()));

			MTLTK2D.Get.PopRenderLayer();
		}

		public override bool ShouldCloseWhenWorldClicked()
		{
			return true;
		}

		public override void Destroy()
		{
			// The icon was created by this class rather than through SetText, so it is released
			// here before base.Destroy.
			MTLTK2D.SafeDestroy(ref this.m_pSprite_Icon);

			base.Destroy();
		}
	}
}
