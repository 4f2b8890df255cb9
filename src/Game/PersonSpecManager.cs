/*
 * Groups person specs by PersonType once the base manager has loaded them, and draws a spec for a
 * type at random in proportion to each spec's SpawnWeight, optionally excluding some specs. Two
 * maps built in one pass share the same keys: one lists the specs, the other wraps each spec in a
 * weighted entry used by the draw.
 */
using RALREVAN;
using RALREVAN.Util;
using RALREVAN.WB;
using RALREVAN.WB2D;
using System.Collections;
using System.Collections.Generic;

namespace Game
{
    public class PersonSpecManager : RALREVAN.WB2D.PersonSpecManager
    {
        /// <summary>
        /// Pairs a spec with the weight read by the weighted index pick.
        /// </summary>
        private class PersonSpawnChance : RALREVAN.Util.Math.WeightedObject
        {
            public PersonSpec Spec;
        }

        private static PersonSpecManager s_instance;

        private Dictionary<PersonType, List<PersonSpec>> m_dct_ePersonType_to_lst_pPersonSpecs = new Dictionary<PersonType, List<PersonSpec>>();
        private Dictionary<PersonType, List<PersonSpawnChance>> m_dct_ePersonType_to_lst_pPersonSpawnChances = new Dictionary<PersonType, List<PersonSpawnChance>>();

        public PersonSpecManager()
        {
            s_instance = this;
        }

        ~PersonSpecManager()
        {
            if (ReferenceEquals(s_instance, this)) s_instance = null;
        }

        public static PersonSpecManager Get
        {
            get { return s_instance; }
        }

        public override IEnumerator Initialize(Dictionary<string, List<Dictionary<string, string>>> dct_lst_Persons, RunLoop pSceneStartupThread)
        {
            // The base load must finish first, because the grouping task reads AllPersonSpecs.
            yield return RALREVANEngine.Get.StartCoroutine(TrackCoroutine(base.Initialize(dct_lst_Persons, pSceneStartupThread), string.Empty));

            var pTask = new RunLoop.SingleRunTask(() =>
            {
                foreach (var pSpec in AllPersonSpecs)
                {
                    // Every spec must be a PersonSpec_Game, since its PersonType is the key in
                    // both maps.
                    var pGameSpec = pSpec as PersonSpec_Game;
                    var lst_pSpecs = m_dct_ePersonType_to_lst_pPersonSpecs.TryGetValueOrInsertAndReturnNew(pGameSpec.PersonType);

                    lst_pSpecs.Add(pSpec);

                    var pSpawnChance = new PersonSpawnChance();
                    pSpawnChance.Spec = pSpec;
                    pSpawnChance.Weight = pSpec.SpawnWeight;

                    var lst_pSpawnChances = m_dct_ePersonType_to_lst_pPersonSpawnChances.TryGetValueOrInsertAndReturnNew(pGameSpec.PersonType);

                    lst_pSpawnChances.Add(pSpawnChance);
                }
            });

            // The grouping runs as a task on the scene startup run loop; that coroutine is started
            // but not yielded, so Initialize finishes without waiting for it.
            RALREVANEngine.Get.StartCoroutine(TrackCoroutine(pSceneStartupThread.RunTaskCoroutine(pTask, true), string.Empty));

            yield break;
        }

        public PersonSpec GetRandomPersonSpec(PersonType ePersonType, HashSet<PersonSpec> set_pBlacklist = null)
        {
            var lst_pSpawnChances = m_dct_ePersonType_to_lst_pPersonSpawnChances.TryGetValueOrReturnDefault(ePersonType);

            // Filtering builds a new list and leaves the stored one unchanged. Example: specs A
            // with weight 3 and B with weight 1, with A blacklisted, leave only B, so B is always
            // returned.
            if (set_pBlacklist != null && set_pBlacklist.Count > 0)
            {
                var lst_pNewSpawnChances = new List<PersonSpawnChance>(lst_pSpawnChances.Count - set_pBlacklist.Count);
                foreach (var pSpawnChance in lst_pSpawnChances)
                {
                    if (!set_pBlacklist.Contains(pSpawnChance.Spec))
                        lst_pNewSpawnChances.Add(pSpawnChance);
                }

                lst_pSpawnChances = lst_pNewSpawnChances;
            }

            var iNewIndex = Math.GetRandomIndexForWeightedObjects(lst_pSpawnChances);
            return lst_pSpawnChances[iNewIndex].Spec;
        }
    }
}
