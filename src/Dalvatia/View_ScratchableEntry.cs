using System;
using System.Collections.Generic;
using RALREVAN;
using RALREVAN.TK2D;
using ResourceSpecManager = RALREVAN.TK2D.ResourceSpecManager;
using UnityEngine;

namespace Dalvatia
{
    /// <summary>
    /// One scratch card of the Take A Chance menu: a cover over the reward icon and count. A drag
    /// that passes the drag threshold leaves scratch marks; once the marks cover the configured
    /// share of the reward area the card counts as revealed.
    /// </summary>
    public class View_ScratchableEntry : IDestroyable
    {
        public View_ScratchableEntry(GameObject pParentObject, int iDepth_Min, int iIndex, string strResourceCode, long iCount,
                                     Action<int> onDown, Action<int> onReveal)
        {
            m_pConfig = JSONData.Get.Menus.TakeAChance.Scratchable;
            m_iIndex = iIndex;
            m_onDown = onDown;
            m_onReveal = onReveal;

            m_pRootObject = MTLTK2D.Get.CreateEmptyGameObject("View Scratchable Entry", pParentObject);
            m_pRootObject.transform.SetPositionXY(JSONData.Get.Menus.TakeAChance.PosArray_Scratchables[iIndex].V2);
            m_pRootObject.transform.SetLocalDepth(iDepth_Min);

            m_pSprite_Background = TK2DFactory.Get.CreateSprite(null, m_pConfig.Asset_ScratchableBackground, (int)LocalSpriteDepth.Background, m_pRootObject.transform);
            m_pSprite_Background.SetPositionXY(m_pConfig.Pos_ScratchableBackground.V2);

            // The reward lies under the cover; its count text hangs off the icon so both move
            // together once the menu takes them.
            m_pSprite_Reward = TK2DFactory.Get.CreateSprite(null, ResourceSpecManager.Get.GetAsset(strResourceCode, ResourceAssetContext.Icon_BoardGame_TileReward), (int)LocalSpriteDepth.Reward, m_pRootObject.transform);
            m_pSprite_Reward.SetPositionXY(m_pConfig.Pos_ScratchableTexture.V2);
            m_pText_Reward_Count = new RALREVANText(m_pConfig.TextConfig_Reward, -1.0f, m_pSprite_Reward.transform, MTLTK2D.Get.CurrentRenderLayer, iCount.ToString());

            m_pSprite_Cover = TK2DFactory.Get.CreateSprite(null, m_pConfig.Asset_ScratchableTexture.String, (int)LocalSpriteDepth.Cover, m_pRootObject.transform);
            m_pSprite_Cover.SetPositionXY(m_pConfig.Pos_ScratchableTexture.V2);
            m_pSprite_Cover.SetScaleForSize(m_pConfig.Size_ScratchableTexture.V2);

            m_pSprite_RewardArea = TK2DFactory.Get.CreateSprite(null, m_pConfig.Asset_ScratchableRewardArea.String, (int)LocalSpriteDepth.RewardArea, m_pRootObject.transform);
            m_pSprite_RewardArea.SetPositionXY(m_pConfig.Pos_ScratchableTexture.V2);
            Vector2 vAreaSize = m_pSprite_RewardArea.GetSize();
            m_rRewardArea = new Rect(m_pConfig.Pos_ScratchableTexture.V2 - 0.5f * vAreaSize, vAreaSize);

            // The button is clear and covers the whole card; its touches do the scratching.
            m_pButton = TK2DFactory.Get.CreateButton(null, "WhiteSquare_MiddleCenter", "WhiteSquare_MiddleCenter", null, null,
                (int)LocalSpriteDepth.Button, OnDown, OnMove, null, null, null, m_pRootObject.transform, true);
            m_pButton.SetPositionXY(m_pConfig.Pos_ScratchableTexture.V2);
            m_pButton.SetScaleForSize(m_pConfig.Size_ScratchableTexture.V2);
            m_pButton.SetColor(new Color(0, 0, 0, 0));
            m_pButton.DisableCollider();
        }

        public void Destroy()
        {
            MTLTK2D.SafeDestroy(ref m_pButton);
            MTLTK2D.SafeDestroyAndClear(m_lst_pSprite_ScratchMarks);
            MTLTK2D.SafeDestroy(ref m_pSprite_RewardArea);
            MTLTK2D.SafeDestroy(ref m_pSprite_Cover);
            RALREVANEngine.SafeDestroy(ref m_pText_Reward_Count);
            MTLTK2D.SafeDestroy(ref m_pSprite_Reward);
            MTLTK2D.SafeDestroy(ref m_pSprite_Background);
            RALREVANEngine.SafeDestroy(ref m_pRootObject);
        }

        public void EnableScratching()
        {
            m_pButton.EnableCollider();
        }

        public void DisableScratching()
        {
            m_pButton.DisableCollider();
        }

        /// <summary>
        /// Fades the cover, the reward area and the scratch marks; the reward under them stays.
        /// </summary>
        public void SetScratchableAreaAlpha(float fAlpha)
        {
            m_pSprite_Cover.SetAlpha(fAlpha);
            m_pSprite_RewardArea.SetAlpha(fAlpha);
            foreach (tk2dSprite pSprite_Mark in m_lst_pSprite_ScratchMarks)
            {
                pSprite_Mark.SetAlpha(fAlpha);
            }
        }

        /// <summary>
        /// The caller owns the reward icon and its count text from here on.
        /// </summary>
        public void RelinquishRewardVisuals(out tk2dSprite pSprite_Reward, out RALREVANText pText_Reward_Count)
        {
            pSprite_Reward = m_pSprite_Reward;
            pText_Reward_Count = m_pText_Reward_Count;
            m_pSprite_Reward = null;
            m_pText_Reward_Count = null;
        }

        private void OnDown(tk2dUIItem pItem)
        {
            m_vTouchPosition_Down = m_pButton.GetMostRecentLocalTouchPosition(m_pRootObject.transform);
            m_bScratching = false;
            m_onDown(m_iIndex);
        }

        /// <summary>
        /// A drag scratches only once it has passed the drag threshold from where it went down.
        /// Each scratch leaves a mark and uncovers the reward area cells under it.
        /// </summary>
        private void OnMove(tk2dUIItem pItem)
        {
            if (m_bRevealed)
            {
                return;
            }

            Vector2 vTouchPosition = m_pButton.GetMostRecentLocalTouchPosition(m_pRootObject.transform);
            if (!m_bScratching && (vTouchPosition - m_vTouchPosition_Down).magnitude < m_pConfig.DragThreshold.Float)
            {
                return;
            }
            m_bScratching = true;

            tk2dSprite pSprite_Mark = TK2DFactory.Get.CreateSprite(null, m_pConfig.Asset_ScratchMark.String, (int)LocalSpriteDepth.ScratchMark, m_pRootObject.transform);
            pSprite_Mark.SetPositionXY(vTouchPosition);
            m_lst_pSprite_ScratchMarks.Add(pSprite_Mark);

            float fRadius = 0.5f * Mathf.Max(pSprite_Mark.GetSize().x, pSprite_Mark.GetSize().y);
            for (int iX = 0; iX < NUM_AREA_CELLS_PER_SIDE; ++iX)
            {
                for (int iY = 0; iY < NUM_AREA_CELLS_PER_SIDE; ++iY)
                {
                    Vector2 vCellCenter = new Vector2(m_rRewardArea.xMin + (iX + 0.5f) * m_rRewardArea.width / NUM_AREA_CELLS_PER_SIDE,
                                                      m_rRewardArea.yMin + (iY + 0.5f) * m_rRewardArea.height / NUM_AREA_CELLS_PER_SIDE);
                    if ((vCellCenter - vTouchPosition).magnitude <= fRadius)
                    {
                        m_set_iRevealedCells.Add(iX * NUM_AREA_CELLS_PER_SIDE + iY);
                    }
                }
            }

            if (m_set_iRevealedCells.Count >= m_pConfig.RatioOfRewardAreaRequiredToBeRevealed * NUM_AREA_CELLS_PER_SIDE * NUM_AREA_CELLS_PER_SIDE)
            {
                m_bRevealed = true;
                m_onReveal(m_iIndex);
            }
        }

        /// <summary>
        /// Local depths within the card, from the front.
        /// </summary>
        public enum LocalSpriteDepth
        {
            Button = 0,
            ScratchMark,
            RewardArea,
            Cover,
            Reward,
            Background,
        }

        /// <summary>
        /// The reward area is checked as a grid of this many cells per side.
        /// </summary>
        private const int NUM_AREA_CELLS_PER_SIDE = 10;

        private JSON_Menus.JSON_TakeAChance.JSON_Scratchable m_pConfig;
        private int m_iIndex;
        private Action<int> m_onDown;
        private Action<int> m_onReveal;
        private GameObject m_pRootObject;
        private tk2dSprite m_pSprite_Background;
        private tk2dSprite m_pSprite_Reward;
        private RALREVANText m_pText_Reward_Count;
        private tk2dSprite m_pSprite_Cover;
        private tk2dSprite m_pSprite_RewardArea;
        private Button m_pButton;
        private List<tk2dSprite> m_lst_pSprite_ScratchMarks = new List<tk2dSprite>();
        private Rect m_rRewardArea;
        private HashSet<int> m_set_iRevealedCells = new HashSet<int>();
        private Vector2 m_vTouchPosition_Down;
        private bool m_bScratching = false;
        private bool m_bRevealed = false;
    }
}
