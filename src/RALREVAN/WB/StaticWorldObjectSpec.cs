/*
 * Builds a static object's spec from properties, fetching its default art spec from the spec
 * manager by the configured art config name.
 */
using RALREVAN.Util;
using System.Collections.Generic;

namespace RALREVAN.WB
{
    public class StaticWorldObjectSpec : WorldObjectSpec
    {
        public StaticWorldObjectSpec( Dictionary<string, string> properties ) : base( properties )
        {
            string strArtConfigName = properties.GetString( "Art Config Name" );
            SetDefaultArtSpec( WorldObjectSpecManager.Get.GetArtSpecWithConfigName( strArtConfigName ) );
        }
    }
}
