/*
 * Empty base type that CollisionCircle derives from.
 */
using UnityEngine;

namespace RALREVAN
{
public class CollisionPrimitive
{
}
}
