/*
 * Builds a row of segment sprites, optionally over a background, where the first segments use the
 * full asset and the rest use the empty asset. The constructor creates a root object, decides from
 * the background borders whether sprites are sliced, then runs CreateSegments followed by
 * PositionSegments. UpdateProgress and ChangeToDifferentNumberOfSegments repeat that clear, create
 * and position sequence. The sliced flag is fixed at construction and picks which of the two
 * segment lists is filled and read, so only one list ever holds sprites.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using RALREVAN.Util;

namespace RALREVAN.TK2D
{
    public class SegmentedProgressBar : IDestroyable
    {
        #region Inits
        /// <summary>
        /// pGameObject_Parent only receives the new root, and every sprite hangs under that root.
        /// iNumSegmentsFull is only compared against each index, so a value above the total makes
        /// every segment full and zero or less makes every segment empty.
        /// </summary>
        public SegmentedProgressBar(GameObject pGameObject_Parent, AssetsData pAssets, PositionsData pPositions,
            int iMinimumSortingDepth, int iNumSegmentsTotal, int iNumSegmentsFull)
        {
            // create the game object parent
            m_pGameObject_Parent = MTLTK2D.Get.CreateEmptyGameObject("Segmented Progress Bar", pGameObject_Parent);

            // set arguments
            m_pAssets = pAssets;
            m_pPositions = pPositions;
            m_iMinimumSortingDepth = iMinimumSortingDepth;
            m_iNumSegmentsTotal = iNumSegmentsTotal;
            m_iNumSegmentsFull = iNumSegmentsFull;

            // set position
            m_pGameObject_Parent.transform.SetPositionXY(m_pPositions.Pos_Background.V2);

            // are the segments/background sprites sliced or not sliced?
            if (m_pAssets.Background_Borders == null)
                m_bSliced = false;
            else
                m_bSliced = true;

            // create background
            if (m_pAssets.Background != null && m_pAssets.Background != string.Empty)
            {
                // Only Background_Borders sets the flag, yet CreateSegments also uses it to build
                // sliced segments with Segment_Borders, so both border sets are expected together.
                // A null or empty background name skips the background while segments are still
                // built.
                if (m_bSliced)
                {
                    m_pSlicedSprite_Background = TK2DFactory.Get.CreateSlicedSprite(null, m_pAssets.Background, m_pAssets.Background_Borders,  m_iMinimumSortingDepth + (int) LocalSpriteDepth.Background, m_pGameObject_Parent.transform);
                    m_pSlicedSprite_Background.SetPositionXY(0f, 0f);
                    m_pSlicedSprite_Background.SetDimensions(m_pPositions.Size_Background.V2);
                }
                else
                {
                    // A plain background keeps the asset's own size, so Size_Background only
                    // matters in the sliced branch.
                    m_pSprite_Background = TK2DFactory.Get.CreateSprite(null, m_pAssets.Background, m_iMinimumSortingDepth + (int) LocalSpriteDepth.Background, m_pGameObject_Parent.transform);
                    m_pSprite_Background.SetPositionXY(0f, 0f);
                }
            }

            // create segments
            CreateSegments();

            // position segments
            PositionSegments();
        }
        
        #endregion // Inits

        #region Properties
        public Transform transform { get { return m_pGameObject_Parent.transform; } }
        #endregion // Properties

        #region Interface
        /// <summary>
        /// Sprites are released before the root that parents them; SafeDestroy is called on both
        /// background variants and both lists, although at most one of each was filled.
        /// </summary>
        public void Destroy()
        {
            // destroy sprites
            MTLTK2D.SafeDestroy(ref m_pSlicedSprite_Background);
            MTLTK2D.SafeDestroy(ref m_pSprite_Background);
            MTLTK2D.SafeDestroyAndClear(m_lst_pSlicedSprites_Segments);
            MTLTK2D.SafeDestroyAndClear(m_lst_pSprites_Segments);

            // destroy parent cause he is our child!!!
            MTLTK2D.SafeDestroy(ref m_pGameObject_Parent);
        }

        public void Show()
        {
            m_pGameObject_Parent.Show();
        }

        public void Hide()
        {
            m_pGameObject_Parent.Hide();
        }
        
        /// <summary>
        /// Every segment is rebuilt rather than only the changed ones; the total and the sliced
        /// flag stay as they were.
        /// </summary>
        public void UpdateProgress(int iNumSegmentsFull)
        {
            m_iNumSegmentsFull = iNumSegmentsFull;

            // create segments
            MTLTK2D.SafeDestroyAndClear(m_lst_pSlicedSprites_Segments);
            MTLTK2D.SafeDestroyAndClear(m_lst_pSprites_Segments);
            CreateSegments();

            // position segments
            PositionSegments();
        }

        /// <summary>
        /// With sliced sprites the unchanged Size_SegmentedArea width is shared among the new
        /// count, whereas plain sprites keep their width and the row grows or shrinks.
        /// </summary>
        public void ChangeToDifferentNumberOfSegments(int iNumSegmentsTotal, int iNumSegmentsFull)
        {
            // save number of segments
            m_iNumSegmentsTotal = iNumSegmentsTotal;
            m_iNumSegmentsFull = iNumSegmentsFull;

            // destroy old segments
            MTLTK2D.SafeDestroyAndClear(m_lst_pSlicedSprites_Segments);
            MTLTK2D.SafeDestroyAndClear(m_lst_pSprites_Segments);

            // create new segments
            CreateSegments();

            // position new segments
            PositionSegments();
        }
        public Vector2 GetPositionXY()
        {
            if (m_pGameObject_Parent != null)
                return m_pGameObject_Parent.transform.GetLocalPositionXY();
            else
                return new Vector2(0f, 0f);
        }

        /// <summary>  Returns the center of the given segment  </summary>
        public Vector2 GetPositionOfCenterOfSegment(Index_0or1 iSegmentIndex)
        {
            // The index must be below the total or the List indexer throws
            // ArgumentOutOfRangeException; the result is the sprite's position plus half its size.
            if (m_bSliced)
            {
                tk2dSlicedSprite pSprite = m_lst_pSlicedSprites_Segments[iSegmentIndex.Index_0];
                return pSprite.GetPositionXY() + 0.5f * pSprite.GetSize();
            }
            else
            {
                tk2dSprite pSprite = m_lst_pSprites_Segments[iSegmentIndex.Index_0];
                return pSprite.GetPositionXY() + 0.5f * pSprite.GetSize();
            }
        }
        #endregion // Interface

        #region Private
        private void CreateSegments()
        {
            // Sprites are appended in index order into a list that callers have already cleared,
            // so list index i is the i-th segment from the left. Example: total 5 and full 2 give
            // indices 0 and 1 full, 2 to 4 empty.
            if (m_bSliced)
            {
                for (int i = 0; i < m_iNumSegmentsTotal; ++i)
                {
                    tk2dSlicedSprite pSprite = TK2DFactory.Get.CreateSlicedSprite(null, 
                        ((i >= m_iNumSegmentsFull) ? m_pAssets.Segment_Empty : m_pAssets.Segment_Full),
                        m_pAssets.Segment_Borders, m_iMinimumSortingDepth + (int) LocalSpriteDepth.Segment, m_pGameObject_Parent.transform);

                    m_lst_pSlicedSprites_Segments.Add(pSprite);
                }
            }
            else
            {
                for (int i = 0; i < m_iNumSegmentsTotal; ++i)
                {
                    tk2dSprite pSprite = TK2DFactory.Get.CreateSprite(null, 
                        ((i >= m_iNumSegmentsFull) ? m_pAssets.Segment_Empty : m_pAssets.Segment_Full),
                        m_iMinimumSortingDepth + (int) LocalSpriteDepth.Segment, m_pGameObject_Parent.transform);

                    m_lst_pSprites_Segments.Add(pSprite);
                }
            }
        }

        private void PositionSegments()
        {
            if (m_bSliced)
            {
                // Example with area width 100, spacing 5 and 3 segments: gaps take 10 and leave
                // 90; i=0 ends at 30, width 30 at x 0, next start 35; i=1 ends at 65, width 30 at
                // x 35; i=2 ends at 100, width 30 at x 70, flush with the area's right edge.
                float fSpacing = m_pPositions.Spacing_Segments.V2.x;
                float fTotalSpacing = fSpacing * (m_iNumSegmentsTotal - 1); // between each sprite is the spacings

                float fTotalSpace = m_pPositions.Size_SegmentedArea.V2.x - fTotalSpacing;

                // starting at offset position 0 (for no reason, you can easily move the whole thing after its been created)
                // place the first sprite
                float fXPosNew;
                float fXPosOld = 0f;

                for (int i = 0; i < m_iNumSegmentsTotal; ++i)
                {
                    tk2dSlicedSprite pSprite = m_lst_pSlicedSprites_Segments[i];
                    // Each end comes from the cumulative share of the space plus the gaps already
                    // passed, so the last end always lands on the area width, and a single segment
                    // fills it entirely.
                    fXPosNew = (fTotalSpace * ((float) (i + 1) / (float) m_iNumSegmentsTotal)) + (i * fSpacing);
                    float fWidth = fXPosNew - fXPosOld;

                    // Y stays at the area offset and the height comes from Size_SegmentedArea for
                    // every segment.
                    pSprite.SetPositionXY(m_pPositions.Offset_SegmentedArea.V2 + new Vector2(fXPosOld, 0f));
                    pSprite.SetDimensions(new Vector2(fWidth, m_pPositions.Size_SegmentedArea.V2.y));

                    fXPosOld = fXPosNew + fSpacing;
                }
            }
            else
            {
                // not sliced easy math!
                float fSpacingX = m_pPositions.Spacing_Segments.V2.x;

                for (int i = 0; i < m_iNumSegmentsTotal; ++i)
                {
                    tk2dSprite pSprite = m_lst_pSprites_Segments[i];
                    // Each sprite steps right by its own width plus the spacing, times its index,
                    // which gives even steps only when the full and empty assets share one width;
                    // Size_SegmentedArea is not used here.
                    pSprite.SetPositionXY(m_pPositions.Offset_SegmentedArea.V2 + new Vector2((pSprite.GetWidth() + fSpacingX) * i, 0f));
                }
            }
        }
        #endregion // Private

        #region Enums
        /// <summary>
        /// These values are added to the minimum sorting depth: segments get the minimum itself and
        /// the background gets one more.
        /// </summary>
        public enum LocalSpriteDepth { Segment, Background, COUNT, LAST = Background };
        #endregion // Enums

        #region Structures
        public class AssetsData
        {
            public string Background;
            public string Segment_Empty;
            public string Segment_Full;

            public ScreenNineGridBorders Background_Borders;
            public ScreenNineGridBorders Segment_Borders;
        }

        public class PositionsData
        {
            public ScreenVector2 Pos_Background;
            public ScreenVector2 Offset_SegmentedArea;
            public ScreenVector2 Spacing_Segments;

            public ScreenVector2 Size_Background;
            public ScreenVector2 Size_SegmentedArea;
        }
        #endregion // Structures

        #region Datamembers - Private
        // Root
        private GameObject m_pGameObject_Parent;

        // my structures
        private AssetsData m_pAssets;
        private PositionsData m_pPositions; 

        // sprites
        private tk2dSlicedSprite m_pSlicedSprite_Background;
        private tk2dSprite m_pSprite_Background;

        // sprites for segments
        private List<tk2dSlicedSprite> m_lst_pSlicedSprites_Segments = new List<tk2dSlicedSprite>();
        private List<tk2dSprite> m_lst_pSprites_Segments = new List<tk2dSprite>();

        // # of segments
        private int m_iNumSegmentsTotal;
        private int m_iNumSegmentsFull;

        // is the background sliced (true) or is it regular sprite (false)? smae with segments, if one is sliced we assume background is sliced too
        private bool m_bSliced;

        // min
        private int m_iMinimumSortingDepth = -1;
        #endregion // Datamembers - Members
    }
}
