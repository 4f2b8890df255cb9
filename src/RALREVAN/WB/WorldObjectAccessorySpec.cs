/*
 * Holds where an accessory marker sits on a world object in normal and flipped orientation, read
 * either from JSON art-spec markers or from a protobuf marker. Each constructor stores the pixel
 * offsets and converts them once to local grid locations, and the getters pick one pair by the
 * flip flag.
 */
using static RALREVAN.WB.JSON_WorldObjectArtSpec;

using UnityEngine;

namespace RALREVAN.WB
{
    public class WorldObjectAccessorySpec
    {
        public WorldObjectAccessorySpec( WorldObjectArtSpec_Markers pMarkerPositioning )
        {
            // Each JSON position array needs at least two entries, x then y; a shorter array
            // throws.
            PixelOffset_Normal = new Vector2i( pMarkerPositioning.NormalPosition[0], pMarkerPositioning.NormalPosition[1] );
            PixelOffset_Flipped = new Vector2i( pMarkerPositioning.FlippedPosition[0], pMarkerPositioning.FlippedPosition[1] );

            // Converting from a zero origin makes the grid location an offset local to the object
            // rather than a world position.
            GridLocation_Normal = WorldGridMath.GetLocalGridLocationFromPixelLocation( Vector2i.zero, PixelOffset_Normal );
            GridLocation_Flipped = WorldGridMath.GetLocalGridLocationFromPixelLocation( Vector2i.zero, PixelOffset_Flipped );
        }

        public WorldObjectAccessorySpec( Proto.Structure.Marker pMarker )
        {
            PixelOffset_Normal = new Vector2i( pMarker.NormalPosition.X, pMarker.NormalPosition.Y );
            PixelOffset_Flipped = new Vector2i( pMarker.FlippedPosition.X, pMarker.FlippedPosition.Y );

            GridLocation_Normal = WorldGridMath.GetLocalGridLocationFromPixelLocation( Vector2i.zero, PixelOffset_Normal );
            GridLocation_Flipped = WorldGridMath.GetLocalGridLocationFromPixelLocation( Vector2i.zero, PixelOffset_Flipped );
        }

        public Vector2 GetGridLocation( bool bFlipped )
        {
            return !bFlipped ? GridLocation_Normal : GridLocation_Flipped;
        }

        public Vector2i GetPixelOffset( bool bFlipped )
        {
            return !bFlipped ? PixelOffset_Normal : PixelOffset_Flipped;
        }

        private Vector2 GridLocation_Normal;
        private Vector2 GridLocation_Flipped;

        private Vector2i PixelOffset_Normal;
        private Vector2i PixelOffset_Flipped;
    }
}
