/*
 * Property groups with NONE at -1; the eight Prop_ sets take 0 to 7, then RR is 8 and Utilities is
 * 9.
 */
namespace Game
{
    public enum PropertySetID
    {
        NONE = -1,
        Prop_BmRt,
        Prop_BmLt,
        Prop_LtBm,
        Prop_LtTp,
        Prop_TpLt,
        Prop_TpRt,
        Prop_RtTp,
        Prop_RtBm,
        RR,
        Utilities,
    }
}
