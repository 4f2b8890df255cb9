/*
 * Maps color keys to Color32 values using the "Default" table of a color map, where each row
 * either gives RGBA channels or names another key whose color it shares. Initialize runs in two
 * passes: it first gathers every row into ColorData, then resolves each entry and stores the
 * result. GetColor reads only that resolved table. The last constructed instance is reachable
 * through the static Get.
 */
using UnityEngine;
using System.Collections.Generic;

namespace RALREVAN
{
    public class ColorMapManager : GameComponent
    {
        //
        // Static Member Variables
        //
        
        private static ColorMapManager          s_instance = null;

        static ColorMapManager ()
        {
        }

        public static ColorMapManager Get
        {
            get { return s_instance; }
        }

        //
        // Member Variables
        //

        private Dictionary< string, Color32 >   m_dct_strColorKey_to_tResolvedColor = new Dictionary<string, Color32>();

        //
        // Initialization and Cleanup
        //

        public ColorMapManager ()
        {
            s_instance = this;
        }

        ~ColorMapManager ()
        {
            // Clears the static reference only while it still points to this object, so finalizing
            // an older instance leaves a newer one reachable.
            if( object.ReferenceEquals( s_instance, this ) ) { s_instance = null; }
        }

        //
        // Public Methods
        //

        public void Initialize( Dictionary< string, List< Dictionary< string, string > > > dct_lst_ColorMap )
        {
            Dictionary< string, ColorData > dct_ColorData = new Dictionary<string, ColorData>();
            // Only the "Default" sheet is read, and the dictionary indexer throws
            // KeyNotFoundException if the map has no such entry.
            foreach( Dictionary< string, string > cur_row in dct_lst_ColorMap[ "Default" ] )
            {
                string strColorKey      = cur_row.GetString( "Color Key" );        if( string.IsNullOrEmpty( strColorKey ) ) { continue; }
                string strReferenceKey  = cur_row.GetString_Optional( "Reference Key" ); 
                
                string R_char = cur_row.GetString_Optional( "R" );
                string G_char = cur_row.GetString_Optional( "G" );
                string B_char = cur_row.GetString_Optional( "B" );
                string A_char = cur_row.GetString_Optional( "A" );

                ColorData colorData = new ColorData();
                // A row with a reference key keeps RGBA null and ignores its channels; otherwise
                // all four channels must parse as integers or int.Parse throws.
                if( string.IsNullOrEmpty( strReferenceKey ) ) { colorData.RGBA = new int[] { int.Parse( R_char ), int.Parse( G_char ), int.Parse( B_char ), int.Parse( A_char ) }; }
                else                                          { colorData.ReferenceKey = strReferenceKey; }

                // Add throws on a repeated color key, and the resolved table rejects duplicates
                // the same way, so Initialize can succeed once per instance.
                dct_ColorData.Add( strColorKey, colorData );
            }

            // Resolution starts only after every row is collected, so a key may reference a row
            // that appears later in the sheet.
            foreach( KeyValuePair< string, ColorData > cur_data in dct_ColorData )
            {
                m_dct_strColorKey_to_tResolvedColor.Add( cur_data.Key, ResolveColor( cur_data.Key, cur_data.Value, dct_ColorData ) );
            }
        }

        public Color32 GetColor( string strKey )
        {
            if( m_dct_strColorKey_to_tResolvedColor.TryGetValue( strKey, out Color32 tColor ) )
            {
                return tColor;
            }
            else
            {
                // An unknown key falls back to white instead of throwing.
                return Color.white;
            }
        }
        
        //
        // Private Methods
        //

        private Color32 ResolveColor( string strColorKey, ColorData pData, Dictionary< string, ColorData > dct_ColorData )
        {
            // Follows the reference chain until it reaches a row with RGBA, stopping early if the
            // referenced key is already resolved. Example: Accent names Primary and Primary is
            // 255,0,0,255, so Accent gets Primary's color whichever row comes first.
            if( !string.IsNullOrEmpty( pData.ReferenceKey ) )
            {
                if( m_dct_strColorKey_to_tResolvedColor.ContainsKey( pData.ReferenceKey ) )
                {
                    return m_dct_strColorKey_to_tResolvedColor[ pData.ReferenceKey ];
                }
                else
                {
                    return ResolveColor( strColorKey, dct_ColorData[ pData.ReferenceKey ], dct_ColorData );
                }
            }
            else
            {
                return pData.RGBA.ToColor();
            }
        }

        //
        // Member Classes
        //

        public struct ColorData
        {
            public int[]    RGBA;
            public string   ReferenceKey;
        }
    }
}
