/*
 * Help context identifiers; Ships has the explicit value 1000000.
 */
namespace Game
{
    public enum HelpContextID
    {
        Ships = 1000000,
    }
}
