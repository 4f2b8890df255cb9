using System.Collections.Generic;

using RALREVAN.Util;

namespace RALREVAN.WB
{
	public class JSON_Achievements:JSON_Base
	{
		public Dictionary<string, Dictionary<string, string>> Achievements;
		//So that you can access the correct place in Achievements List
		public Dictionary<string, string> ConstructedAchievements;

        /// <summary>
        /// Keeps only the entry for the running bundle id, keyed by achievement name. An
        /// achievement without that bundle id makes the indexer throw, and duplicate keys cannot
        /// occur since they come from a dictionary.
        /// </summary>
        public override void PostReadOrganize()
        {
            base.PostReadOrganize();

            ConstructedAchievements = new Dictionary<string, string>();

            //Do any construction of accelerator dictionaries here
            foreach( var KeyPair in Achievements)
            {
                //We'll want to create a constructed achievement for each one...
                ConstructedAchievements.Add(KeyPair.Key, KeyPair.Value[Device.BundleId]);
            }

            // Raw data is dropped after the lookup is built, so Achievements is null afterwards.
            Achievements = null;
        }
	}
}
