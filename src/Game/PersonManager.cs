/*
 * Spawns and registers the game's people: random pedestrians across walkable world objects at
 * startup, single pedestrians on demand, and residents for a house, either newly rolled or rebuilt
 * from stored data. CreateRandomPedestrian is the shared path: it finds a spawn point through
 * WalkableAreaManager, draws a weighted spec from PersonSpecManager, builds a Person_Game and
 * registers it under its PersonType. Residents are created frozen at speed zero inside a
 * coroutine, then released one by one with a tuned delay between them. Only interactive persons
 * and residents are kept across save and restore.
 */
using Google.Protobuf;
using RALREVAN;
using RALREVAN.Util;
using RALREVAN.WB;
using System.Collections;
using System.Collections.Generic;

namespace Game
{
    public class PersonManager : RALREVAN.WB.PersonManager
    {
        private static PersonManager s_instance;

        public PersonManager()
        {
            s_instance = this;
        }

        ~PersonManager()
        {
            if (ReferenceEquals(s_instance, this)) s_instance = null;
        }

        public static PersonManager Get
        {
            get { return s_instance; }
        }

        public override bool ShouldPersonBeSavedAndRestored(RALREVAN.WB.Person pPerson)
        {
            var ePersonType = (pPerson.Spec as PersonSpec_Game).PersonType;
            // Pedestrians and every other type return false and are left out of saves.
            if (ePersonType == PersonType.Interactive || ePersonType == PersonType.Resident)
                return true;

            return false;
        }

        public void CreateInitialRandomPedestrians()
        {
            foreach (var pWalkableObject in WorldObjectOrganizer.Get.WalkableObjects_CanSpawnPeds)
            {
                if (pWalkableObject != null && pWalkableObject.IsCurrentlyWalkable())
                {
                    var iMinPeds = 0;
                    var iMaxPeds = 0;

                    // Roads and buildings read separate per-object ranges from InitialSpawning
                    // tuning; any other walkable type keeps both bounds at zero.
                    if (pWalkableObject is RoadObject)
                    {
                        iMinPeds = JSONData.Get.Tuning_Game.InitialSpawning.PersonsOnRoads.MinPerObject;
                        iMaxPeds = JSONData.Get.Tuning_Game.InitialSpawning.PersonsOnRoads.MaxPerObject;
                    }
                    else if (pWalkableObject is BuildingObject)
                    {
                        iMinPeds = JSONData.Get.Tuning_Game.InitialSpawning.PersonsOnBuildings.MinPerObject;
                        iMaxPeds = JSONData.Get.Tuning_Game.InitialSpawning.PersonsOnBuildings.MaxPerObject;
                    }

                    var iPedsToSpawn = Math.GetRandomValueInRange(iMinPeds, iMaxPeds);

                    for (int i = 0; i < iPedsToSpawn; i++)
                    {
                        var pPerson = CreateRandomPedestrian(pWalkableObject);
                        // A null result means no spawn point was found; that pedestrian is skipped
                        // and the loop goes on, and each one created starts wandering at once.
                        if (pPerson != null)
                            pPerson.WeightedWander();
                    }
                }
            }
        }

        public Person CreateRandomPedestrian(RALREVAN.WB.WorldObject_Walkable pWalkable = null, PersonType eType = PersonType.Pedestrian, HashSet<PersonSpec> set_pBlacklist = null)
        {
            WorldObjectPedFlowPointSpec pPoint;

            // With a walkable given, the point must lie inside it; without one,
            // WalkableAreaManager picks both the object and the point, and pWalkable is replaced
            // by its choice. Either lookup failing returns null before any spec is drawn.
            if (pWalkable != null)
            {
                if (!WalkableAreaManager.Get.TryGetRandomPedSpawnPointInWorldObject(pWalkable, out pPoint))
                    return null;
            }
            else
            {
                if (!WalkableAreaManager.Get.TryGetRandomPedSpawnPoint(out pWalkable, out pPoint))
                    return null;
            }

            // Specs in set_pBlacklist are excluded from the weighted draw; null means no
            // exclusion.
            var pSpec = PersonSpecManager.Get.GetRandomPersonSpec(eType, set_pBlacklist);

            var pNewPerson = new Person_Game(pSpec, pWalkable, pPoint, new PersonIdentity_Game(eType, null));

            // The person is registered under the integer value of its PersonType.
            RegisterPerson(pNewPerson, (int)eType);
            return pNewPerson;
        }

        public override void CreateResident(BuildingObject pHouse, List<PeopleStorageData> lst_pStoredPeople = null)
        {
            // A null list means a fresh house, so the resident count is rolled from
            // ResidentsInHomes tuning; otherwise each stored entry is rebuilt. Both paths run as
            // tracked coroutines started on the engine.
            if (lst_pStoredPeople == null)
            {
                var iResidentCount = Math.GetRandomValueInRange(JSONData.Get.Tuning_Game.InitialSpawning.ResidentsInHomes.MinPerObject, JSONData.Get.Tuning_Game.InitialSpawning.ResidentsInHomes.MaxPerObject);

                RALREVANEngine.Get.StartCoroutine(TrackCoroutine(SpawnResidents(pHouse, iResidentCount), string.Empty));
            }
            else
            {
                RALREVANEngine.Get.StartCoroutine(TrackCoroutine(SpawnStoredResidents(pHouse, lst_pStoredPeople), string.Empty));
            }
        }

        private Person RecreateStoredPerson(BuildingObject pObject, PersonType eType, PeopleStorageData pData)
        {
            WorldObjectPedFlowPointSpec pPoint;
            if (!WalkableAreaManager.Get.TryGetRandomPedSpawnPointInWorldObject(pObject, out pPoint))
                return null;

            // The stored UniqueID selects the exact spec, so a rebuilt resident keeps the spec it
            // was saved with.
            var pSpec = PersonSpecManager.Get.GetPersonSpec(pData.UniqueID);

            var pNewPerson = new Person_Game(pSpec, pObject, pPoint, new PersonIdentity_Game(eType, null));

            RegisterPerson(pNewPerson, (int)eType);
            return pNewPerson;
        }

        private IEnumerator SpawnResidents(BuildingObject pHouse, int iCount)
        {
            var lst_pResidents = new List<Person>(iCount);

            // Each created resident's spec joins the blacklist, so one house never draws the same
            // spec twice.
            var set_pBlacklist = new HashSet<PersonSpec>();

            for (int i = 0; i < iCount; i++)
            {
                var pNewOwner = CreateRandomPedestrian(pHouse, PersonType.Resident, set_pBlacklist);
                if (pNewOwner != null)
                {
                    set_pBlacklist.Add(pNewOwner.Spec);

                    pNewOwner.SetHome(pHouse);

                    if (IsEditingWorld)
                        pNewOwner.Hide();

                    // Speed zero holds every resident in place until the release loop below resets
                    // it.
                    pNewOwner.CurrentSpeed = 0;

                    lst_pResidents.Add(pNewOwner);
                }
            }

            if (lst_pResidents.Count > 0)
            {
                int iResidentIndex = 0;
                // Releases all but the last resident with a wait after each; the last is released
                // after the loop so no trailing wait follows. For three residents: release 0,
                // wait, release 1, wait, release 2, giving two delays.
                for (iResidentIndex = 0; iResidentIndex < lst_pResidents.Count - 1; iResidentIndex++)
                {
                    lst_pResidents[iResidentIndex].ResetSpeed();

                    yield return new UnityEngine.WaitForSeconds(JSONData.Get.Tuning_Game.InitialSpawning.ResidentsInHomes.Delay);
                }

                lst_pResidents[iResidentIndex].ResetSpeed();
            }
        }

        private IEnumerator SpawnStoredResidents(BuildingObject pHouse, List<PeopleStorageData> lst_pStoredPeople)
        {
            var lst_pResidents = new List<Person>(lst_pStoredPeople.Count);

            // Entries whose spawn point lookup fails are dropped, so fewer residents than stored
            // entries may come back.
            for (int i = 0; i < lst_pStoredPeople.Count; i++)
            {
                var pNewOwner = RecreateStoredPerson(pHouse, PersonType.Resident, lst_pStoredPeople[i]);
                if (pNewOwner != null)
                {
                    pNewOwner.SetHome(pHouse);

                    // While the world is being edited, residents are created hidden.
                    if (IsEditingWorld)
                        pNewOwner.Hide();

                    pNewOwner.CurrentSpeed = 0;

                    lst_pResidents.Add(pNewOwner);
                }
            }

            if (lst_pResidents.Count > 0)
            {
                int iResidentIndex = 0;
                // Same staggered release as SpawnResidents: one delay between each pair of
                // residents and none after the last.
                for (iResidentIndex = 0; iResidentIndex < lst_pResidents.Count - 1; iResidentIndex++)
                {
                    lst_pResidents[iResidentIndex].ResetSpeed();

                    yield return new UnityEngine.WaitForSeconds(JSONData.Get.Tuning_Game.InitialSpawning.ResidentsInHomes.Delay);
                }

                lst_pResidents[iResidentIndex].ResetSpeed();
            }
        }
    }
}
