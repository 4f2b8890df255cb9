/*
 * Defines the board's three render layer names as string constants.
 */
namespace Dalvatia
{
    public class RenderLayer
    {
        public const string Board = "Board";
        public const string BoardGlow = "BoardGlow";
        public const string BoardText = "BoardText";
    }
}
