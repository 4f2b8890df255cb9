/*
 * A reward menu that shows a resource collection in a grid and turns it into flying resource
 * doobers when the player taps the background or the touch interceptor. Create stores the reward
 * and computes the screen point where the doobers appear. AttemptRewardCollection spawns them once
 * and sets a flag so that later taps are ignored. Notify_DooberDestroyed removes each reported
 * doober and closes the menu when none remain. Close always calls the Jailbird Jake manager's
 * collect, and a static field tracks the latest instance for Get.
 */
using System.Collections.Generic;
using UnityEngine;
using RALREVAN;
using RALREVAN.TK2D;

namespace Game
{
    public class Menu_GoToJailReward : Menu_Base
    {
        /// <summary>
        /// These depths are local to this menu. The scroller band takes 0 to 12 and the resource
        /// grid 13 to 16, then ButtonDecal 17 through Background 25 take one value each, so COUNT
        /// is 26 and LAST is 25.
        /// </summary>
        public enum LocalSpriteDepth
        {
            UNSPECIFIED = -1,

            Scroller_Min = 0,
            /// <summary>
            /// C# enums allow forward references, so this resolves to 13 - 1 = 12 even though
            /// ResourceDisplay_Min is declared below.
            /// </summary>
            Scroller_Max = ResourceDisplay_Min - 1,

            ResourceDisplay_Min = 13,
            ResourceDisplay_Max = ButtonDecal - 1,

            ButtonDecal = 17,
            Button = ButtonDecal + 1,
            Text = Button + 1,
            Text_Outline = Text + 1,
            Rectangle_Front = Text_Outline + 1,
            Rectangle_Mid = Rectangle_Front + 1,
            Rectangle_Back = Rectangle_Mid + 1,
            TitleBackground = Rectangle_Back + 1,
            Background = TitleBackground + 1,

            COUNT,
            LAST = COUNT - 1,
        }

        /// <summary>
        /// Each listed base depth name maps to this menu's value; for example, Text resolves to 19.
        /// Any base value not listed here falls through to 0, which is the same value as
        /// Scroller_Min.
        /// </summary>
        public override int ResolveLocalSpriteDepth(Menu_Base.LocalSpriteDepth eLocalSpriteDepth)
        {
            switch (eLocalSpriteDepth)
            {
                case Menu_Base.LocalSpriteDepth.Scroller_Max: return (int)LocalSpriteDepth.Scroller_Max;
                case Menu_Base.LocalSpriteDepth.ButtonDecal: return (int)LocalSpriteDepth.ButtonDecal;
                case Menu_Base.LocalSpriteDepth.Button: return (int)LocalSpriteDepth.Button;
                case Menu_Base.LocalSpriteDepth.Text: return (int)LocalSpriteDepth.Text;
                case Menu_Base.LocalSpriteDepth.Text_Outline: return (int)LocalSpriteDepth.Text_Outline;
                case Menu_Base.LocalSpriteDepth.Rectangle_Front: return (int)LocalSpriteDepth.Rectangle_Front;
                case Menu_Base.LocalSpriteDepth.Rectangle_Mid: return (int)LocalSpriteDepth.Rectangle_Mid;
                case Menu_Base.LocalSpriteDepth.Rectangle_Back: return (int)LocalSpriteDepth.Rectangle_Back;
                case Menu_Base.LocalSpriteDepth.Background: return (int)LocalSpriteDepth.Background;
            }

            return 0;
        }

        public Menu_GoToJailReward()
        {
            s_instance = this;
        }

        ~Menu_GoToJailReward()
        {
            if (ReferenceEquals(s_instance, this)) s_instance = null;
        }

        #region PublicInterface.

        public static Menu_GoToJailReward Get
        {
            get
            {
                return s_instance;
            }
        }

        public virtual void Create(ResourceCollection pReward, Vector2 vCarLocation)
        {
            m_pReward = pReward;

            m_pConfig = JSONData.Get.Menus_Game.GoToJailReward;

            MTLTK2D.Get.PushRenderLayer(9);

            Create("Menu GoToJail Reward", SpriteDepths.Get.Menu_DecalSelection_MinDepth, SpriteDepths.Get.Menu_DecalSelection_TouchInterceptor, m_pConfig.MenuConfig);

            // The grid's depths start at ResourceDisplay_Min (13), and the grid is parented under
            // PositionParent so it moves with the menu.
            m_pResourceGrid_Reward = new UIResourceCostList(m_pReward, m_pConfig.ResourceGrid_Reward, (int)LocalSpriteDepth.ResourceDisplay_Min, "Jailbird Jake Reward Icon", PositionParent.transform, false);
            // Doobers spawn where the grid's first resource sits, which is the background position
            // plus the first-resource offset. For example, a background at (0, 40) and an offset
            // of (-60, 10) give (-60, 50).
            m_vRewardSpawnLocation = m_pConfig.MenuConfig.Pos_Background.V2 + m_pConfig.ResourceGrid_Reward.Pos_FirstResource.V2;

            MTLTK2D.Get.PopRenderLayer();
        }

        /// <summary>
        /// This clears the collection state and releases the grid before the base teardown runs.
        /// </summary>
        public override void Destroy()
        {
            m_bWaitingForDoobers = false;
            m_lst_pRewardDoobers.Clear();

            RALREVANEngine.SafeDestroy(ref m_pResourceGrid_Reward);

            base.Destroy();
        }

        /// <summary>
        /// The collect runs on every close path, including the case of an empty reward in
        /// AttemptRewardCollection and the removal of the last doober.
        /// </summary>
        public override void Close()
        {
            base.Close();

            JailbirdJakeManager.Get.CollectJailbirdJake();
        }

        /// <summary>
        /// Only doobers in this menu's list count, and unknown ones are ignored. The menu closes
        /// when the last listed doober is removed, so three doobers close it on the third
        /// notification.
        /// </summary>
        public void Notify_DooberDestroyed(RALREVAN.TK2D.ResourceDoober pDoober)
        {
            if (m_lst_pRewardDoobers.Contains(pDoober))
            {
                m_lst_pRewardDoobers.Remove(pDoober);

                if (m_lst_pRewardDoobers.Count == 0)
                {
                    Close();
                }
            }
        }

        #endregion

        #region UI Callbacks.

        /// <summary>
        /// A tap on the background and a tap on the touch interceptor both lead to the same single
        /// collection attempt.
        /// </summary>
        protected override void OnClick_Background(tk2dUIItem pItem)
        {
            AttemptRewardCollection();
        }

        protected override void OnClick_TouchInterceptor(tk2dUIItem pItem)
        {
            AttemptRewardCollection();
        }

        #endregion

        /// <summary>
        /// The grid is not part of the base menu's alpha, so it gets the same alpha here. The null
        /// check covers calls made before Create has built the grid.
        /// </summary>
        protected override void RefreshAlpha()
        {
            base.RefreshAlpha();

            if (m_pResourceGrid_Reward != null)
            {
                m_pResourceGrid_Reward.SetAlpha(Alpha);
            }
        }

        /// <summary>
        /// The flag turns repeat taps into no-ops while doobers are in flight. The manager's list
        /// replaces the field, and if that list is empty no doober can call Notify_DooberDestroyed,
        /// so the menu closes at once.
        /// </summary>
        void AttemptRewardCollection()
        {
            if (m_bWaitingForDoobers)
            {
                return;
            }

            m_lst_pRewardDoobers = RALREVAN.WB.ResourceDooberManager.Get.CreateResourceDoobersAtScreenLocation(m_vRewardSpawnLocation, m_pReward, "JailbirdJakeReward");

            if (m_lst_pRewardDoobers.Count > 0)
            {
                m_bWaitingForDoobers = true;
            }
            else
            {
                Close();
            }
        }

        #region Members.

        static Menu_GoToJailReward s_instance;

        JSON_Menus_Game.JSON_GoToJailReward m_pConfig;

        ResourceCollection m_pReward;
        Vector2 m_vRewardSpawnLocation;
        UIResourceCostList m_pResourceGrid_Reward;

        /// <summary>
        /// The list is created up front so that Destroy and Notify_DooberDestroyed work before any
        /// collection has happened.
        /// </summary>
        List<RALREVAN.TK2D.ResourceDoober> m_lst_pRewardDoobers = new List<RALREVAN.TK2D.ResourceDoober>();
        bool m_bWaitingForDoobers;

        #endregion
    }
}
