/*
 * A small yes/no prompt that holds an optional resource collection. Answering yes closes it and
 * opens Menu_Social in its gifting context with that collection; answering no only closes it. The
 * constructor stores the newest instance in a static field that Get returns, and the finalizer
 * clears that field only when it still points at the object being finalized.
 */
using UnityEngine;
using RALREVAN;

namespace Game
{
    public class Menu_Gifting : RALREVAN.TK2D.Menu_Base
    {
        public Menu_Gifting()
        {
            s_instance = this;
        }

        ~Menu_Gifting()
        {
            // The reference check keeps an older instance's finalizer from clearing a newer
            // instance that registered itself later.
            if (ReferenceEquals(s_instance, this)) s_instance = null;
        }

        #region PublicInterface

        public static Menu_Gifting Get
        {
            get
            {
                return s_instance;
            }
        }

        /// <summary>
        /// The gift is stored before the menu is built so OnClick_Yes can pass it on later; a null
        /// gift is passed on unchanged. The layer pushed here (10 when bAlwaysOnTop, otherwise 9)
        /// is popped at the end, so every element created in between is placed on it.
        /// </summary>
        public void Create(RALREVAN.ResourceCollection pGift = null, bool bAlwaysOnTop = false)
        {
            m_pGift = pGift;
            RALREVAN.TK2D.MTLTK2D.Get.PushRenderLayer(bAlwaysOnTop ? 10 : 9);
            Create("Menu Gifting",
					2341,
					2362,
					JSONData.Get.Menus_Game.Gifting.MenuConfig);

            SetText("Text_Title", JSONData.Get.Menus_Game.Gifting.TextConfig_Title, JSONData.Get.Menus_Game.Gifting.TextKey_Title.LocalizeKey(), default(int?));
            CreateButton("Button_Yes", "Yes", OnClick_Yes, JSONData.Get.Menus_Game.Gifting.Pos_Button_Yes.V2, JSONData.Get.Menus_Game.Gifting.Size_Button_Yes.V2);
            CreateButton("Button_No", "No, thanks", OnClick_No, JSONData.Get.Menus_Game.Gifting.Pos_Button_No.V2, JSONData.Get.Menus_Game.Gifting.Size_Button_No.V2);

            RALREVAN.TK2D.MTLTK2D.Get.PopRenderLayer();
        }

        #endregion

        #region InternalFunctions

        void OnClick_Yes(tk2dUIItem pItem)
        {
            Close();
            // This relies on Menu_Social.Get returning a live instance, and the gift given to
            // Create is handed over as it was stored.
            Menu_Social.Get.Create(Menu_Social.Context.Gifting, m_pGift, true);
        }

        void OnClick_No(tk2dUIItem pItem)
        {
            Close();
        }

        #endregion

        #region Members

        static Menu_Gifting s_instance;
        RALREVAN.ResourceCollection m_pGift;

        #endregion
    }
}
