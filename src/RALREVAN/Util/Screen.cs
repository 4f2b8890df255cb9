/*
 * Exposes a shared static ScreenKeys array; the constructor does nothing.
 */
using UnityEngine;

namespace RALREVAN.Util
{
public class Screen
{
    public static string[] ScreenKeys;

    public Screen()
    {
        
    }
}
}
