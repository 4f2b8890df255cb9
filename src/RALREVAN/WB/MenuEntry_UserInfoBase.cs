/*
 * Base for user info rows: it registers the row's layout with its scroll menu and owns an optional
 * sliced background plus a list of sprites that subclasses hand over, removing all of them in
 * Destroy.
 */
namespace RALREVAN.WB
{
    using RALREVAN.TK2D;
    using System;
    using System.Collections.Generic;
    using UnityEngine;

    public class MenuEntry_UserInfoBase : MenuEntry_Base
    {
        private tk2dSlicedSprite m_pBackground;
        /// <summary>
        /// Filled through AddSprite; Destroy destroys and clears every sprite in it, so subclasses
        /// need not keep their own references.
        /// </summary>
        private List<tk2dSprite> m_lst_pSprites = new List<tk2dSprite>();

        protected void AddSprite(tk2dSprite pSprite)
        {
            this.m_lst_pSprites.Add(pSprite);
        }

        public MenuEntry_UserInfoBase(ScrollableMenu pScrollableMenu)
        {
            // Entries.Count is read before the subclass constructor calls AddEntry, so the index
            // passed is the slot this row is about to take, e.g. 0 for the first row.
            base.Create(pScrollableMenu, pScrollableMenu.ScrollableMenuConfig, pScrollableMenu.ContentObject, pScrollableMenu.Entries.Count, 2);
            base.SetBackgroundAsset(null, null, MenuEntry_Base.State.ALL);
        }

        protected void CreateBackground(string strAsset, ScreenVector2 pBackgroundPos, ScreenVector2 pBackgroundSize, ScreenNineGridBorders pBorders, tk2dBaseSprite.Anchor eAnchor, int iDepth)
        {
            this.m_pBackground = RALREVAN.TK2D.TK2DFactory.Get.CreateSlicedSprite(null, strAsset, pBorders, (float) iDepth, this.ParentTransform);
            this.m_pBackground.SetPositionXY(pBackgroundPos.V2);
            this.m_pBackground.SetDimensions(pBackgroundSize.V2);
            this.m_pBackground.anchor = eAnchor;
        }

        public override void Destroy()
        {
            base.Destroy();
            MTLTK2D.SafeDestroy<tk2dSlicedSprite>(ref this.m_pBackground);
            MTLTK2D.SafeDestroyAndClear<tk2dSprite>(this.m_lst_pSprites);
        }
    }
}
