/*
 * Stores per-phase sorting depths and highlight bits for one visual, indexed by Phase ordinal,
 * with NaN marking a phase the visual lacks. The constructor leaves both fields unset, so derived
 * classes must fill them before any lookup.
 */
using System;

namespace RALREVAN.WB
{
    public class WorldObjectVisualSpec
    {
        public WorldObjectVisualSpec()
        {

        }

        public bool DoesVisualExistInPhase( string strPhase )
        {
            // Enum.Parse accepts alias names such as "Default" and throws for names it does not
            // know.
            WorldObject.Phase ePhase = (WorldObject.Phase)Enum.Parse( typeof( WorldObject.Phase ), strPhase );

            return DoesVisualExistInPhase( ePhase );
        }

        public bool DoesVisualExistInPhase( WorldObject.Phase ePhase )
        {
            // Ordinals past the end of the array count as absent: with five depths, L2 (4) can
            // exist but L3 (5) cannot.
            return ( (int)ePhase < m_ary_fSortingDepths.Length ) && !float.IsNaN( m_ary_fSortingDepths[(int)ePhase] );
        }

        public bool ShouldHighlightInThisPhase( string strPhase )
        {
            WorldObject.Phase ePhase = (WorldObject.Phase)Enum.Parse( typeof( WorldObject.Phase ), strPhase );

            // Bit n stands for the phase with ordinal n, so L1 (3) tests 1 << 3, which is 8.
            return ( ( m_iHighlightedPhases & ( 1 << (int)ePhase ) ) != 0 );
        }

        public void SetSortingDepthForPhase( WorldObject.Phase ePhase, float fSortingOrder )
        {
            m_ary_fSortingDepths[(int)ePhase] = fSortingOrder;
        }

        public float GetSortingDepthForPhase( string strPhase )
        {
            WorldObject.Phase ePhase = (WorldObject.Phase)Enum.Parse( typeof( WorldObject.Phase ), strPhase );

            return GetSortingDepthForPhase( ePhase );
        }

        public float GetSortingDepthForPhase( WorldObject.Phase ePhase )
        {
            return m_ary_fSortingDepths[(int)ePhase];
        }

        protected uint m_iHighlightedPhases;
        protected float[] m_ary_fSortingDepths;
    }
}
