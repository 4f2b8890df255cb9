/*
 * Overrides Deserialize to read a single float, MasterAudioModifier, from the JSON node.
 */
using SimpleJSON;

namespace RALREVAN
{
	public class JSON_MasterAudio : RALREVAN.Util.JSON_BaseSimple
	{
		public float MasterAudioModifier;

		public override void Deserialize( JSONNode pNode )
		{
			this.MasterAudioModifier = pNode[ "MasterAudioModifier" ].AsFloat;
		}
	}
}
