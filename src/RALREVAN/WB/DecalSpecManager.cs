/*
 * Loads decal specs from JSON text assets under Resources/JSON/Decals on first request and caches
 * them by decal ID.
 */
using Ralrevan.Gameserver.Worldbuilder.Proto;
using RALREVAN;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace RALREVAN.WB
{
    public class DecalSpecManager : GameComponent
    {
        public class DecalSpec
        {
            public string[] Assets;
        }

        static DecalSpecManager s_instance;

        /// <summary>
        /// This cache is filled only by LoadDecalSpec.
        /// </summary>
        Dictionary<string, DecalSpec> m_dct_strDecalID_to_pDecalSpec = new Dictionary<string, DecalSpec>();

        public DecalSpecManager()
        {
            s_instance = this;
        }

        public static DecalSpecManager Get
        {
            get
            {
                return s_instance;
            }
        }

        ~DecalSpecManager()
        {
            if (ReferenceEquals(s_instance, this)) s_instance = null;
        }

        #region Accessors/Mutators
        public DecalSpec LoadDecalSpec(string strDecalID)
        {
            DecalSpec pDecalSpec;
            if (m_dct_strDecalID_to_pDecalSpec.TryGetValue(strDecalID, out pDecalSpec))
                return pDecalSpec;

            // A missing asset returns null and is not cached, so a later call tries the load
            // again.
            var pJSONAsset_DecalSpec = UnityEngine.Resources.Load("JSON/Decals/" + strDecalID) as TextAsset;
            if (pJSONAsset_DecalSpec != null)
            {
                // Deserializes into DecalSpec, whose only field is the Assets array.
                var pDecal = RALREVAN.Util.JSON.DeserializeString<DecalSpec>(pJSONAsset_DecalSpec.text);
                m_dct_strDecalID_to_pDecalSpec.Add(strDecalID, pDecal);
                return pDecal;
            }

            return null;
        }

        public DecalSpec GetDecalSpec(string strDecalID)
        {
            // Reads only the cache and never loads from Resources, so a decal must first go
            // through LoadDecalSpec to be found here.
            return m_dct_strDecalID_to_pDecalSpec.TryGetValueOrReturnDefault(strDecalID);
        }
        #endregion
    }
}
