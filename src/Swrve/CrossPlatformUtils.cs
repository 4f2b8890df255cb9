/*
 * Creates a Unity `WWW` request for the URL with the given body and headers; a non-null body makes
 * Unity send it as a POST.
 */
using UnityEngine;
using System.Collections.Generic;
using RALREVAN;

namespace Swrve
{
    public static class CrossPlatformUtils
    {
        public static WWW MakeWWW ( string url, byte [ ] encodedData, Dictionary<string, string> headers )
        {
            return new WWW ( url, encodedData, headers );
        }
    }
}
