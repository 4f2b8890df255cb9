/*
 * Shows a board-tile reward as a centred row of resource doobers and collects it when the
 * background or touch interceptor is tapped. Create stores the reward, builds the menu on render
 * layer 10, spawns one doober per resource code and records each doober's slot index. Orientation
 * changes reuse those indices to recompute positions, and CollectReward hurries the doobers along
 * before closing. The most recently constructed instance is reachable through Get.
 */
using System.Collections.Generic;
using System.Linq;
using RALREVAN;
using RALREVAN.TK2D;
using UnityEngine;

namespace Dalvatia
{
    public class Menu_BoardTileReward : Menu_Base
    {

        //
        // Static Interface
        //

        static private Menu_BoardTileReward s_instance = null;
        static public Menu_BoardTileReward Get { get { return s_instance; } }


        //
        // Member Data
        //

        private ResourceCollection m_pReward = null;
        private bool m_bWaitingForDoobers = false;
        /// <summary>
        /// Slot indices are kept instead of positions so the layout can be recomputed from current
        /// settings after rotation.
        /// </summary>
        private Dictionary<ResourceDoober, int> m_dct_pDoober_to_iPositionIndex = new Dictionary<ResourceDoober, int>();
        private int m_iNumResources = 0;


        //
        // Construction
        //

        public Menu_BoardTileReward()
        {
            // The latest constructed instance replaces any earlier one in Get.
            s_instance = this;
        }
        ~Menu_BoardTileReward()
        {
            // Clears the slot only if it still points here, so finalizing an older instance never
            // erases a newer one.
            if (ReferenceEquals(s_instance, this)) s_instance = null;
        }


        //
        // Interface
        //

        public void Create(ResourceCollection pReward, bool bAutoCollect)
        {
            m_pReward = pReward;
            JSON_Menus.JSON_BoardTileReward pJSON = JSONData.Get.Menus.BoardTileReward;
            // Paired with PopRenderLayer below; the pop runs before any auto-collect.
            MTLTK2D.Get.PushRenderLayer(10);
            Create("Menu Board Tile Reward", SpriteDepths.Get.Menu_BoardTileReward_MinDepth, SpriteDepths.Get.Menu_BoardTileReward_TouchInterceptor, pJSON.MenuConfig);
            
            List<string> lstResourceCodes = m_pReward.GetResourceCodes().ToList();
            m_iNumResources = lstResourceCodes.Count;
            // Centres the row on Pos_RewardCenter: for 3 resources, centre (0,0) and spacing
            // (100,0), this gives (-100,0), so the doobers sit at -100, 0 and 100.
            Vector2 posStart = pJSON.Pos_RewardCenter.V2 - pJSON.Spacing_Rewards.V2 * (m_iNumResources - 1) / 2f;
            for (int i = 0; i < m_iNumResources; i++)
            {
                string strResource = lstResourceCodes[i];
                ResourceDoober pDoober = ResourceDooberManager.Get.CreateResourceDooberAtScreenLocation(posStart + pJSON.Spacing_Rewards.V2 * i, strResource, m_pReward.GetResourceCount(strResource), "BoardTileReward");
                m_dct_pDoober_to_iPositionIndex.Add(pDoober, i);
            }

            AudioManager.Get.PlayAudio(AudioClipContexts.Get.GeneralReward);

            MTLTK2D.Get.PopRenderLayer();

            if (bAutoCollect)
            {
                CollectReward();
            }
        }
        public override void Destroy()
        {
            // Resetting the flag and map lets CollectReward run again if this instance is reused.
            m_bWaitingForDoobers = false;
            m_dct_pDoober_to_iPositionIndex.Clear();
            base.Destroy();
        }
        public void Notify_DooberDestroyed(ResourceDoober pDoober)
        {
            
        }
        public override void Notify_DeviceOrientationChanged()
        {
            base.Notify_DeviceOrientationChanged();
            if (Showing)
            {
                JSON_Menus.JSON_BoardTileReward pJSON = JSONData.Get.Menus.BoardTileReward;
                foreach (var pair in m_dct_pDoober_to_iPositionIndex)
                {
                    // Same start formula as in Create, so each doober goes back to its original
                    // slot under the current settings.
                    Vector2 posStart = pJSON.Pos_RewardCenter.V2 - pJSON.Spacing_Rewards.V2 * (m_iNumResources - 1) / 2f;
                    pair.Key.SetFlyingLocation_Start(posStart + pJSON.Spacing_Rewards.V2 * pair.Value);
                }
            }
        }


        //
        // Event Handlers
        //

        protected override void OnClick_Background(tk2dUIItem pItem)
        {
            CollectReward();
        }
        protected override void OnClick_TouchInterceptor(tk2dUIItem pItem)
        {
            CollectReward();
        }


        //
        // Helper Functions
        //

        private void CollectReward()
        {
            // Stops repeated taps from re-expediting the doobers and closing twice; only Destroy
            // clears the flag.
            if (m_bWaitingForDoobers)
            {
                return;
            }

            foreach (var pair in m_dct_pDoober_to_iPositionIndex)
            {
                pair.Key.ExpeditePostEjectSettleDelay();
            }

            m_bWaitingForDoobers = true;
            Close();
        }
    }
}
