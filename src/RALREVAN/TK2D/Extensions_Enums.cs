/*
 * Provides an extension method that converts a Unity TextAnchor to the tk2dBaseSprite.Anchor with
 * the same name.
 */
namespace RALREVAN.TK2D
{
    using UnityEngine;
    
    /// <summary>
    /// Set of extensions for working with Enums.  See also LogicAndData
    /// </summary>
    public static class Extensions_Enums
    {                    
        /// <summary>
        /// Translates a given Unity TextAnchor into the equivalent tk2dBaseSprite.Anchor
        /// </summary>
        public static tk2dBaseSprite.Anchor ToAnchor(this UnityEngine.TextAnchor eAnchor)
        {
            // There are nine cases, one for each corner, each edge midpoint and the centre, and
            // each returns the tk2d anchor with the matching name.
            switch (eAnchor)
            {
                case TextAnchor.UpperLeft:      return tk2dBaseSprite.Anchor.UpperLeft;
                case TextAnchor.UpperCenter:    return tk2dBaseSprite.Anchor.UpperCenter;
                case TextAnchor.UpperRight:     return tk2dBaseSprite.Anchor.UpperRight; 
                
                case TextAnchor.MiddleLeft:     return tk2dBaseSprite.Anchor.MiddleLeft;
                case TextAnchor.MiddleCenter:   return tk2dBaseSprite.Anchor.MiddleCenter;
                case TextAnchor.MiddleRight:    return tk2dBaseSprite.Anchor.MiddleRight;
                
                case TextAnchor.LowerLeft:      return tk2dBaseSprite.Anchor.LowerLeft;
                case TextAnchor.LowerCenter:    return tk2dBaseSprite.Anchor.LowerCenter;
                case TextAnchor.LowerRight:     return tk2dBaseSprite.Anchor.LowerRight;                
                
                // Any value that is not listed, such as one cast from an out-of-range integer,
                // falls back to MiddleCenter.
                default: return tk2dBaseSprite.Anchor.MiddleCenter;
            }
        }                                        
    }           
}
