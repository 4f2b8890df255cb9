/*
 * Rent filters ALL and Special come first, then eight property groups valued 2 to 9.
 */
namespace Game
{
    public enum CardFilterType_Rent
    {
        ALL,
        Special,
        Prop_BmRt,
        Prop_BmLt,
        Prop_LtBm,
        Prop_LtTp,
        Prop_TpLt,
        Prop_TpRt,
        Prop_RtTp,
        Prop_RtBm,
        Prop_FIRST = Prop_BmRt,
        Prop_LAST = Prop_RtBm,
        /// <summary>
        /// COUNT follows the alias Prop_LAST, which is 9, so COUNT is 10.
        /// </summary>
        COUNT,
        LAST = Prop_RtBm,
    }
}
