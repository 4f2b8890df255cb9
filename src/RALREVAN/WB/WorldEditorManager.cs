/*
 * Tracks which road prefixes and surface IDs the player has bought, and decides whether each is
 * locked or purchasable. The two sets are written to and read from the misc save context, except
 * in lean mode. Each purchase adds to a set and requests a save of that context. Lock state
 * compares a spec's unlock level with the player's "xp" level. An item is purchasable only if it
 * is not yet bought and its spec has a purchase cost.
 */
using static RALREVAN.ServerCommunication;
using Google.Protobuf;
using System.Collections.Generic;
using Ralrevan.Gameserver.Worldbuilder.Proto;

namespace RALREVAN.WB
{
	public class WorldEditorManager : GameComponent
	{
		private static WorldEditorManager s_instance;

		private HashSet<string> m_set_strPurchasesRoads = new HashSet<string>();

		private HashSet<string> m_set_strPurchasedSurfaces = new HashSet<string>();

		public WorldEditorManager()
		{
			s_instance = this;
		}
		public static WorldEditorManager Get
		{
			get { return s_instance; }
		}
		~WorldEditorManager()
		{
			if (ReferenceEquals(s_instance, this)) s_instance = null;
		}

		#region GameSave
		public void WriteToRestoreCode(IMessage pMessage, int iMode)
		{
			// Lean saves leave the purchase data out entirely.
			if (iMode == (int)RestoreCodeMode.Lean)
			{
				return;
			}

			MiscContextData lMisc = pMessage as MiscContextData;

			WorldEditorManager_WorldBuilderData lData = new WorldEditorManager_WorldBuilderData();

			foreach(string strRoad in m_set_strPurchasesRoads)
			{
				lData.PurchasedRoads.Add(strRoad);
			}
			foreach(string strSurface in m_set_strPurchasedSurfaces)
			{
				lData.PurchasedSurfaces.Add(strSurface);
			}

			lMisc.WorldEditorManagerData = lData.ToByteString();
		}
		public void ReadFromRestoreCode(IMessage pMessage, int iMode)
		{
			if (iMode == (int)RestoreCodeMode.Lean)
			{
				return;
			}

			MiscContextData lMisc = pMessage as MiscContextData;

			WorldEditorManager_WorldBuilderData lData = new WorldEditorManager_WorldBuilderData();

			lData.MergeFrom(lMisc.WorldEditorManagerData);

			// Restored entries are added to the existing sets rather than replacing them, and
			// duplicates collapse in the HashSet.
			for (int i = 0; i < lData.PurchasedRoads.Count; i++)
			{
				m_set_strPurchasesRoads.Add(lData.PurchasedRoads[i]);
			}
			for (int i = 0; i < lData.PurchasedSurfaces.Count; i++)
			{
				m_set_strPurchasedSurfaces.Add(lData.PurchasedSurfaces[i]);
			}
		}
		#endregion

		public bool IsRoadLocked(string strRoadPrefix)
		{
			RoadSpec lRequestedRoadSpec = GetRoadSpec(strRoadPrefix);
			// An item is locked when its unlock level is above the current level: unlock level 5
			// is locked at level 4 and unlocked at level 5.
			return lRequestedRoadSpec.LevelUnlocked > LevelManager.Get.GetLevel("xp");
		}

		public bool IsSurfaceLocked(string strSurfaceID)
		{
			WorldSurfaceSpec lRequestedSurfaceSpec = GetSurfaceSpec(strSurfaceID);
			return lRequestedSurfaceSpec.LevelUnlocked > LevelManager.Get.GetLevel("xp");
		}

		public bool IsRoadPurchasable(string strRoadPrefix)
		{
			// A road already bought is never purchasable again, whatever its spec says.
			if (m_set_strPurchasesRoads.Contains(strRoadPrefix))
			{
				return false;
			}

			RoadSpec lRequestedRoadSpec = GetRoadSpec(strRoadPrefix);
			// A spec without a purchase cost is not purchasable.
			return lRequestedRoadSpec.PurchaseCost != null;
		}

		public bool IsSurfacePurchasable(string strSurfaceID)
		{
			if (m_set_strPurchasedSurfaces.Contains(strSurfaceID))
			{
				return false;
			}

			WorldSurfaceSpec lRequestedSpec = GetSurfaceSpec(strSurfaceID);
			return lRequestedSpec.PurchaseCost != null;
		}

		public void PurchaseRoad(string strRoadPrefix)
		{
			// Adding a prefix twice leaves the set unchanged, but a save is still requested.
			m_set_strPurchasesRoads.Add(strRoadPrefix);
			GameSaver.Get.RequestSave(SaveGameContexts_WB.Get.Misc);
		}

		public void PurchaseSurface(string strSurfaceID)
		{
			m_set_strPurchasedSurfaces.Add(strSurfaceID);
			GameSaver.Get.RequestSave(SaveGameContexts_WB.Get.Misc);
		}

		private RoadSpec GetRoadSpec(string strRoadPrefix)
		{
			// Road specs are looked up by road prefix through the spec manager.
			return WorldObjectSpecManager.Get.GetRoadSpec_NONE_ForRoadPrefix(strRoadPrefix);
		}

		private WorldSurfaceSpec GetSurfaceSpec(string strSurfaceID)
		{
			return WorldSurfaceSpecManager.Get.GetSurfaceSpec(strSurfaceID);
		}
	}
}
