/*
 * Maps each four-way direction to its opposite. Any value outside the four named cases, such as an
 * undefined integer cast, returns Up.
 */
using UnityEngine;

using RALREVAN.Util;


namespace RALREVAN
{
  public static class Extensions_Directions
  {
    public static Direction_2D_4Way  GetOppositeDirection(this Direction_2D_4Way eDirection)
    {
      switch (eDirection)
      {
        case Direction_2D_4Way.Up:
          return Direction_2D_4Way.Down;
        case Direction_2D_4Way.Down:
          return Direction_2D_4Way.Up;
        case Direction_2D_4Way.Left:
          return Direction_2D_4Way.Right;
        case Direction_2D_4Way.Right:
          return Direction_2D_4Way.Left;
      }
      return Direction_2D_4Way.Up;
    }
  }
}
