/*
 * Builds keyed animation configs from a SimpleJSON node. Deserialize fills KeyFramedAnimations
 * only from the node's "KeyFramedAnimations" entry, so any other keys in the node are ignored.
 */
using RALREVAN.Util;
using SimpleJSON;
using System.Collections.Generic;

namespace RALREVAN.TK2D
{
    public class JSON_KeyFramedAnimations_TK2D : JSON_BaseSimple
    {
        public Dictionary<string, KeyFramedAnimation.JSON_Config> KeyFramedAnimations;

        #region JSON_BaseSimple Methods

        public override void Deserialize(JSONNode pNode)
        {
            KeyFramedAnimations = pNode.GetStringToObjectDictionary<KeyFramedAnimation.JSON_Config>("KeyFramedAnimations");
        }

        #endregion // JSON_BaseSimple Methods
    }
}
