// Stand-in for the Unity engine: ScriptableObject, a script-defined asset.
namespace UnityEngine
{
    public class ScriptableObject : Object
    {
    }
}
