/*
 * Holds ship movement data: a spawn point and, for each string key, an array of paths in which
 * each path is an array of points.
 */
using UnityEngine;
using System.Collections.Generic;
using RALREVAN;
using RALREVAN.Util;

namespace Game {
    public class JSON_ShipPathing_Game : JSON_Base {
        public JSON_ShipPaths ShipPaths;

        public class JSON_ShipPaths : JSON_Base {
            public JSON_ShipPath_Point SpawnPoint;
            public Dictionary<string, JSON_ShipPath_Point[][]> MovementPaths;

            public class JSON_ShipPath_Point : JSON_Base {
                public float[] GridPosition;

                private Vector2 vGridPos = Vector2.zero;

                public Vector2 GetGridPosition() {
                    return vGridPos;
                }

                /// <summary>
                /// Caches GridPosition as a Vector2 after the base step, for example [4, 7] gives
                /// (4, 7); GetGridPosition returns Vector2.zero until this has run.
                /// </summary>
                public override void PostReadOrganize() {
                    base.PostReadOrganize();

                    vGridPos = new Vector2(GridPosition[0], GridPosition[1]);
                }
            }
        }
    }
}
