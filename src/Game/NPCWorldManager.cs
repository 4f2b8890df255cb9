/*
 * Game-level NPC world manager that keeps a static instance for the object constructed last and
 * asks TutorialManager whether to use forced NPC items and which ones.
 */
using RALREVAN;
using RALREVAN.WB;
using System.Collections.Generic;

namespace Game
{
	public class NPCWorldManager : RALREVAN.WB.NPCWorldManager
	{
		public NPCWorldManager()
		{
			s_instance = this;
		}
		public static new NPCWorldManager Get => s_instance;
		/// <summary>
		/// Clears the instance only while it still points to this object, so a newer instance stays
		/// registered.
		/// </summary>
		~NPCWorldManager()
		{
			if (ReferenceEquals(s_instance, this))
				s_instance = null;
		}

		protected override bool ShouldUseForcedNPCItems()
		{
			return TutorialManager.Get.ShouldUseNPCForcedItems();
		}
		protected override List<RALREVAN.WB.PlayerMarketSaleInfo> GetNPCForcedItems()
		{
			return TutorialManager.Get.GetNPCForcedItems();
		}

		private static NPCWorldManager s_instance = null;
	}
}
