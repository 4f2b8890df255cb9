/*
 * The only filter, ALL, is 0, so COUNT is 1 and LAST equals ALL.
 */
namespace Game
{
    public enum CardFilterType_Production
    {
        ALL,
        COUNT,
        LAST = ALL,
    }
}
