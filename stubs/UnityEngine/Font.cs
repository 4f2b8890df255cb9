// Stand-in for the Unity engine: Font, a placeholder for a font file.
namespace UnityEngine
{
    public class Font : Object
    {
    }
}
