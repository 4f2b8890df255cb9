/*
 * Starts loading icon textures for selectable decals from the runtime bundle, and records each
 * load handle in a list so the whole set can later be unloaded at once. The public field and the
 * Handles_SelectableDecalIcons property expose the same list.
 */
using System.Collections.Generic;

using AssetBundles;

using RALREVAN.Util;

namespace RALREVAN.WB
{
    public class ResourceLoadingManager : TK2D.ResourceLoadingManager
    {
        private static ResourceLoadingManager s_instance;

        // Container queues
        public List<long> m_lst_lHandles_SelectableDecalIcons = new List<long>();

        public ResourceLoadingManager()
            : base()
        {
            s_instance = this;
        }
        ~ResourceLoadingManager()
        {
            if (ReferenceEquals(s_instance, this)) s_instance = null;
        }
        public static ResourceLoadingManager Get
        {
            get
            {
                return s_instance;
            }
        }

        public List<long> Handles_SelectableDecalIcons
        {
            get
            {
                return m_lst_lHandles_SelectableDecalIcons;
            }
        }

        public void BeginLoadingSelectableDecalIcons(List<BuildingObject.SelectableDecal> lst_pSelectableDecals)
        {
            for (int i = 0; i < lst_pSelectableDecals.Count; ++i)
            {
                string strIconUVs;
                // A decal whose visual ID has no icon entry falls back to the "Default" entry.
                if (JSONData.Get.AssetMap_WB.SelectableDecalVisualsIcons.TryGetValue(lst_pSelectableDecals[i].BaseDecalSpec.VisualID, out strIconUVs) == false)
                {
                    strIconUVs = JSONData.Get.AssetMap_WB.SelectableDecalVisualsIcons.TryGetValueOrReturnDefault("Default");
                }
                long lIconHandle = 0L;
                BeginLoadingTextureFromRuntimeBundle(strIconUVs, out lIconHandle, "selectable_decal_icons");
                // One handle is added per decal, in input order, after any handles still held from
                // an earlier call.
                m_lst_lHandles_SelectableDecalIcons.Add(lIconHandle);
            }
        }
        /// <summary>
        /// Unloads every recorded handle, then clears the list so the same handles are not unloaded
        /// a second time.
        /// </summary>
        public void UnloadSelectableDecalIcons()
        {
            for (int i = 0; i < m_lst_lHandles_SelectableDecalIcons.Count; ++i)
            {
                UnloadAsset(m_lst_lHandles_SelectableDecalIcons[i]);
            }
            m_lst_lHandles_SelectableDecalIcons.Clear();
        }
    }
}
