/*
 * Loads person specs from the "Default" entry of a map of property-dictionary lists during scene
 * startup and indexes them three ways: in load order, by unique person ID, and grouped by
 * interactive decoration. Initialize must finish before the lookups are useful, because the
 * getters only read the collections it fills. The constructor sets a static pointer, so Get
 * returns the most recently constructed manager.
 */
namespace RALREVAN.WB
{
    using System.Collections;
    using System.Collections.Generic;

    public class PersonSpecManager : GameComponent
    {
        private static PersonSpecManager s_instance;
        private List<PersonSpec> m_lst_pPersonSpecs = new List<PersonSpec>();
        private Dictionary<string, PersonSpec> m_dct_strUniquePersonID_to_pPersonSpecs = new Dictionary<string, PersonSpec>();
        private Dictionary<string, List<PersonSpec>> m_dct_strInteractiveDecoration = new Dictionary<string, List<PersonSpec>>();

        public PersonSpecManager()
        {
            s_instance = this;
        }

        /// <summary>
        /// Clears the static pointer only if it still refers to this object, so finalizing an older
        /// instance cannot null out a newer one.
        /// </summary>
        ~PersonSpecManager()
        {
            if (ReferenceEquals(s_instance, this)) s_instance = null;
        }

        public static PersonSpecManager Get
        {
            get
            {
                return s_instance;
            }
        }

        protected List<PersonSpec> AllPersonSpecs
        {
            get
            {
                return this.m_lst_pPersonSpecs;
            }
        }

        /// <summary>
        /// If dct_lst_Persons is null or has no "Default" key, nothing is loaded and the coroutine
        /// ends without yielding.
        /// </summary>
        public virtual IEnumerator Initialize(Dictionary<string, List<Dictionary<string, string>>> dct_lst_Persons, RunLoop pSceneStartupThread)
        {
            if ((dct_lst_Persons != null) && dct_lst_Persons.ContainsKey("Default"))
            {
                // All specs are built inside one task on the startup run loop, and Initialize
                // yields until that task has run.
                RunLoop.Task singleTask = new RunLoop.SingleRunTask(delegate {
                    foreach (Dictionary<string, string> dct_strProperties in dct_lst_Persons["Default"])
                    {
                        PersonSpec pPersonSpec = PersonFactory.Get.CreatePersonSpec(dct_strProperties);
                        this.m_lst_pPersonSpecs.Add(pPersonSpec);
                        // Dictionary.Add throws ArgumentException on a duplicate UniquePersonID,
                        // and by then the spec has already been appended to the list.
                        this.m_dct_strUniquePersonID_to_pPersonSpecs.Add(pPersonSpec.UniquePersonID, pPersonSpec);
                        if (!string.IsNullOrEmpty(pPersonSpec.InteractiveDecoration))
                        {
                            // The list for this decoration is fetched or newly inserted, so every
                            // person naming the same decoration ends up in one shared list.
                            List<PersonSpec> lst_pDecorationResidents = this.m_dct_strInteractiveDecoration.TryGetValueOrInsertAndReturnNew<string, List<PersonSpec>>(pPersonSpec.InteractiveDecoration);
                            lst_pDecorationResidents.Add(pPersonSpec);
                        }
                    }
                });
                yield return RALREVANEngine.Get.StartCoroutine(base.TrackCoroutine(pSceneStartupThread.RunTaskCoroutine(singleTask, true), string.Empty));
            }
        }

        public int GetNumPersonSpecs()
        {
            return this.m_lst_pPersonSpecs.Count;
        }

        /// <summary>
        /// Unknown IDs give null rather than an exception, but a null ID makes TryGetValue throw
        /// ArgumentNullException.
        /// </summary>
        public PersonSpec GetPersonSpec(string strUniquePersonID)
        {
            PersonSpec spec;
            if (this.m_dct_strUniquePersonID_to_pPersonSpecs.TryGetValue(strUniquePersonID, out spec))
            {
                return spec;
            }
            return null;
        }

        public List<PersonSpec> GetPersonSpecsForInteractiveDecoration(string strStructureID)
        {
            // The key is matched against each spec's InteractiveDecoration string exactly as it
            // was loaded.
            return this.m_dct_strInteractiveDecoration.TryGetValueOrReturnDefault<string, List<PersonSpec>>(strStructureID);
        }
    }
}
