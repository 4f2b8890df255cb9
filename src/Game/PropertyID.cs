/*
 * Individual properties numbered from 0, with NONE at -1. Each suffixed member shares its prefix
 * with a PropertySetID member, in the same group order.
 */
namespace Game
{
    public enum PropertyID
    {
        NONE = -1,
        Prop_BmRt_1,
        Prop_BmRt_2,
        Prop_BmLt_1,
        Prop_BmLt_2,
        Prop_BmLt_3,
        Prop_LtBm_1,
        Prop_LtBm_2,
        Prop_LtBm_3,
        Prop_LtTp_1,
        Prop_LtTp_2,
        Prop_LtTp_3,
        Prop_TpLt_1,
        Prop_TpLt_2,
        Prop_TpLt_3,
        Prop_TpRt_1,
        Prop_TpRt_2,
        Prop_TpRt_3,
        Prop_RtTp_1,
        Prop_RtTp_2,
        Prop_RtTp_3,
        Prop_RtBm_1,
        Prop_RtBm_2,
        /// <summary>
        /// The four RR entries take 22 to 25, then Electric is 26 and Water is 27.
        /// </summary>
        RR_1,
        RR_2,
        RR_3,
        RR_4,
        Electric,
        Water,
    }
}
