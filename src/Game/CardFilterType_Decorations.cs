/*
 * Decoration card filters take the values 0 to 6; COUNT is 7 and LAST equals CostsHC.
 */
namespace Game
{
    public enum CardFilterType_Decorations
    {
        ALL,
        Plants,
        Bench,
        Interactive,
        Gifts,
        CostsSC,
        CostsHC,
        COUNT,
        LAST = CostsHC,
    }
}
