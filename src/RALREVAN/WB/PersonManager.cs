/*
 * Owns the list of live persons, updates them each frame and passes world-object and world-editing
 * events to each one. Removal is either immediate through the destroy methods or deferred through
 * a queue that Update drains first. Restore-code writing filters persons through the subclass's
 * ShouldPersonBeSavedAndRestored and stores matching lists of type ids and person data, which
 * ReadFromRestoreCode rebuilds through PersonFactory. It also answers spatial queries over persons
 * and counts persons outside against a tuning limit.
 */
using Google.Protobuf;
using System;
using System.Collections.Generic;
using System.Diagnostics;

using UnityEngine;

namespace RALREVAN.WB
{
  public abstract class PersonManager : GameComponent
  {
    private static PersonManager s_instance;

    /// <summary>
    /// Persons queued by AddPersonToDestroyList are destroyed at the start of Update, so queuing
    /// instead of calling DestroyPerson leaves the main list unchanged while Update iterates it.
    /// </summary>
    private List<Person> m_lst_pPersonToDestroy = new List<Person>();
    private List<Person> m_lst_pPersons = new List<Person>();

    protected bool m_bCurrentlyEditingWorld;

    /// <summary>
    /// Raised by TryMovePersonOutside and lowered by MovePersonInside; it is neither saved nor
    /// reset in this class.
    /// </summary>
    private int m_iOutdoorPersonCount;

    public PersonManager()
    {
      s_instance = this;
    }

    public static PersonManager Get
    {
      get { return s_instance; }
    }

    ~PersonManager()
    {
      if (ReferenceEquals(s_instance, this)) s_instance = null;
    }

    public int PersonCount
    {
      get { return m_lst_pPersons.Count; }
    }

    public List<Person> AllPersons
    {
      get { return m_lst_pPersons; }
    }

    /// <summary>
    /// Defaults to false, so Update and Notify_SortingChanged do nothing until it is set.
    /// </summary>
    public bool EnableUpdate
    {
      protected get;
      set;
    }

    protected bool IsEditingWorld
    {
      get { return m_bCurrentlyEditingWorld; }
    }

    /// <summary>
    /// Works in two passes: it first collects persons that pass the save filter, then writes each
    /// one's type id and data at the same index in PersonTypes and Persons, the pairing
    /// ReadFromRestoreCode depends on.
    /// </summary>
    public virtual void WriteToRestoreCode(IMessage pMessage, int iMode)
    {
      PersonManagerData pPersonManagerData = pMessage as PersonManagerData;

      int iPersonCount = 0;

      List<Person> lst_pPersonsToRestore = new List<Person>();

      int iMax = m_lst_pPersons.Count;

      for (int i = 0; i < iMax; ++i)
      {
        Person pPerson = m_lst_pPersons[i];

        if (ShouldPersonBeSavedAndRestored(pPerson) == false)
        {
          continue;
        }

        lst_pPersonsToRestore.Add(pPerson);
        ++iPersonCount;
      }

      iMax = lst_pPersonsToRestore.Count;

      for (int i = 0; i < iMax; ++i)
      {
        Person pPerson = lst_pPersonsToRestore[i];
        pPersonManagerData.PersonTypes.Add(pPerson.PersonIdentity.PersonTypeId);
        pPersonManagerData.Persons.Add(pPerson.WriteData());
      }
    }

    /// <summary>
    /// Reads PersonTypes[i] together with Persons[i], so both lists need the same length. A person
    /// whose creation throws is logged, reported to SaveErrorHandler with its id and type, and
    /// skipped; a null result is skipped too, and no save is requested.
    /// </summary>
    public virtual void ReadFromRestoreCode(IMessage pMessage, int iMode)
    {
      PersonManagerData pPersonManagerData = pMessage as PersonManagerData;

      for (int i = 0; i < pPersonManagerData.Persons.Count; ++i)
      {
        int iPersonType = pPersonManagerData.PersonTypes[i];
        PersonData pPersonData = pPersonManagerData.Persons[i];
        Person pPerson = null;

        try
        {
          pPerson = PersonFactory.Get.CreatePerson(pPersonData);
        }
        catch (Exception e)
        {
          UnityEngine.Debug.LogError(string.Format("Error \"{0}\" with person type {1} and ID {2}\n{3}",
              e.Message,
              iPersonType.ToString(),
              pPersonManagerData.Persons[i].UniquePersonID,
              e.StackTrace));

          SaveErrorHandler.Get.AddFailedPersonData(pPersonData.UniquePersonID, iPersonType);

          continue;
        }

        if (pPerson != null)
        {
          m_lst_pPersons.Add(pPerson);
        }
      }
    }

    /// <summary>
    /// Adds without any duplicate check and requests a save of the persons context.
    /// </summary>
    public void RegisterPerson(Person pPerson, int iPersonType)
    {
      m_lst_pPersons.Add(pPerson);

      GameSaver.Get.RequestSave(SaveGameContexts_WB.Get.Persons);
    }

    /// <summary>
    /// Coroutines stop first, then each person is destroyed, and both the list and the pending
    /// queue are emptied so Update does not destroy anyone a second time.
    /// </summary>
    public void DestroyAllPeople()
    {
      StopAllTrackedCoroutines();

      int iCount = m_lst_pPersons.Count;
      for (int i = 0; i < iCount; ++i)
      {
        m_lst_pPersons[i].Destroy();
      }

      m_lst_pPersonToDestroy.Clear();
      m_lst_pPersons.Clear();

      GameSaver.Get.RequestSave(SaveGameContexts_WB.Get.Persons);
    }

    /// <summary>
    /// Stops searching as soon as the person is found, then requests a save.
    /// </summary>
    public void DestroyPerson(Person pPersonToDestroy)
    {
      // A person not in the list is not destroyed, but a save is still requested.
      int iCount = m_lst_pPersons.Count;
      for (int i = 0; i < iCount; ++i)
      {
        Person pPerson = m_lst_pPersons[i];
        if (pPerson == pPersonToDestroy)
        {
          m_lst_pPersons.Remove(pPerson);
          pPerson.Destroy();
          break;
        }
      }

      GameSaver.Get.RequestSave(SaveGameContexts_WB.Get.Persons);
    }

    /// <summary>
    /// Matches are collected first and removed in a second pass so the list being scanned does not
    /// change inside its own loop; unlike DestroyPerson, no save is requested.
    /// </summary>
    public void DestroyAllPeopleOfType(int iPersonType)
    {
      int iCount = m_lst_pPersons.Count;
      List<Person> lst_pToDestroy = new List<Person>();
      for (int i = 0; i < iCount; ++i)
      {
        Person pPerson = m_lst_pPersons[i];
        if (pPerson.PersonIdentity.PersonTypeId == iPersonType)
        {
          lst_pToDestroy.Add(pPerson);
        }
      }

      iCount = lst_pToDestroy.Count;
      for (int i = 0; i < iCount; ++i)
      {
        Person pPerson = lst_pToDestroy[i];
        m_lst_pPersons.Remove(pPerson);
        pPerson.Destroy();
      }
    }

    public override void Update(float fDeltaTime)
    {
      if (EnableUpdate == false)
      {
        return;
      }

      // clean up people queued for deletion
      int iDeleteCount = m_lst_pPersonToDestroy.Count;
      // Each queued person goes through DestroyPerson, which requests a save per person and does
      // nothing else for a person already removed.
      if (iDeleteCount > 0)
      {
        for (int i = 0; i < iDeleteCount; ++i)
        {
          Person pPerson = m_lst_pPersonToDestroy[i];
          DestroyPerson(pPerson);
        }
        m_lst_pPersonToDestroy.Clear();
      }

      // Persons are not updated during a world edit, though the destroy queue is still drained.
      if (m_bCurrentlyEditingWorld == false)
      {
        int iCount = m_lst_pPersons.Count;
        for (int i = 0; i < iCount; ++i)
        {
          m_lst_pPersons[i].Update(fDeltaTime);
        }
      }
    }

    /// <summary>
    /// While editing, object events are dropped rather than stored; persons receive
    /// Notify_WorldEditCompleted when the edit ends.
    /// </summary>
    public void Notify_WorldObjectAdded(WorldObject pObject)
    {
      if (m_bCurrentlyEditingWorld == false)
      {
        int iCount = m_lst_pPersons.Count;
        for (int i = 0; i < iCount; ++i)
        {
          m_lst_pPersons[i].Notify_WorldObjectAdded(pObject);
        }
      }
    }

    public void Notify_WorldObjectRelocationBegan(WorldObject pObject)
    {
      if (m_bCurrentlyEditingWorld == false)
      {
        int iCount = m_lst_pPersons.Count;
        for (int i = 0; i < iCount; ++i)
        {
          m_lst_pPersons[i].Notify_WorldObjectRelocationBegan(pObject);
        }
      }
    }

    public void Notify_WorldObjectRelocationCanceled(WorldObject pObject)
    {
      if (m_bCurrentlyEditingWorld == false)
      {
        int iCount = m_lst_pPersons.Count;
        for (int i = 0; i < iCount; ++i)
        {
          m_lst_pPersons[i].Notify_WorldObjectRelocationCanceled(pObject);
        }
      }
    }

    public virtual void Notify_WorldObjectRelocated(WorldObject pObject)
    {
      if (m_bCurrentlyEditingWorld == false)
      {
        int iCount = m_lst_pPersons.Count;
        for (int i = 0; i < iCount; ++i)
        {
          m_lst_pPersons[i].Notify_WorldObjectRelocated(pObject);
        }
      }
    }

    public void Notify_WorldObjectRemoved(WorldObject pObject)
    {
      if (m_bCurrentlyEditingWorld == false)
      {
        int iCount = m_lst_pPersons.Count;
        for (int i = 0; i < iCount; ++i)
        {
          m_lst_pPersons[i].Notify_WorldObjectRemoved(pObject);
        }
      }
    }

    public virtual void Notify_WorldObjectChangedState(WorldObject pWorldObject)
    {
      if (m_bCurrentlyEditingWorld == false)
      {
        int iCount = m_lst_pPersons.Count;
        for (int i = 0; i < iCount; ++i)
        {
          m_lst_pPersons[i].Notify_WorldObjectChangedState(pWorldObject);
        }
      }
    }

    public void Notify_WorldEditBegan()
    {
      // The flag is set before persons are notified, so the object notifications that follow are
      // ignored until the edit completes.
      m_bCurrentlyEditingWorld = true;

      int iCount = m_lst_pPersons.Count;
      for (int i = 0; i < iCount; ++i)
      {
        m_lst_pPersons[i].Notify_WorldEditBegan();
      }
    }

    public void Notify_WorldEditCompleted()
    {
      m_bCurrentlyEditingWorld = false;

      int iCount = m_lst_pPersons.Count;
      for (int i = 0; i < iCount; ++i)
      {
        m_lst_pPersons[i].Notify_WorldEditCompleted();
      }
    }

    public void Notify_SortingChanged()
    {
      if (EnableUpdate)
      {
        int iCount = m_lst_pPersons.Count;
        for (int i = 0; i < iCount; ++i)
        {
          m_lst_pPersons[i].Notify_SortingChanged();
        }
      }
    }

    public virtual void CreateResident(BuildingObject pHouse, List<PeopleStorageData> lst_pStoredPeople = null)
    {
    }

    public void AddPersonToDestroyList(Person pPerson)
    {
      m_lst_pPersonToDestroy.Add(pPerson);
    }

    public List<Person> GetPersonsNearGridLocation(Vector2 vGridLocation, float fDistance, int iPersonType)
    {
      // Squared distances avoid a square root; for example, a distance of 3 gives 9, so a person
      // at offset (2,2), with squared length 8, is included.
      float fRadiusSq = fDistance * fDistance;

      List<Person> lst_Res = new List<Person>();

      int iCount = m_lst_pPersons.Count;
      for (int i = 0; i < iCount; ++i)
      {
        Person pPerson = m_lst_pPersons[i];
        if (pPerson.PersonIdentity.PersonTypeId == iPersonType && (vGridLocation - pPerson.GridLocation).sqrMagnitude <= fRadiusSq)
        {
          lst_Res.Add(pPerson);
        }
      }

      return lst_Res;
    }

    public List<Person> GetSetOfPersonsVisibleAtGridLocation(Vector2i vGridLocation)
    {
      List<Person> lst_pPersonsVisible = new List<Person>();

      int iNumObjs = m_lst_pPersons.Count;
      for (int i = 0; i < iNumObjs; ++i)
      {
        Person pPerson = m_lst_pPersons[i];

        // Checks whether the cell lies in the CullingGridSize-wide square that starts at the
        // person's grid location; for example, location (4,6) with size 2 covers x 4 to 5 and y 6
        // to 7.
        if (vGridLocation.x >= pPerson.GridLocation.x && vGridLocation.x <= pPerson.GridLocation.x + pPerson.Spec.CullingGridSize - 1 &&
            vGridLocation.y >= pPerson.GridLocation.y && vGridLocation.y <= pPerson.GridLocation.y + pPerson.Spec.CullingGridSize - 1)
        {
          lst_pPersonsVisible.Add(pPerson);
        }
      }

      return lst_pPersonsVisible;
    }

    public bool DoesPersonExist(Person pPerson)
    {
      bool bPersonExists = m_lst_pPersons.Contains(pPerson);

      return bPersonExists;
    }

    public Person GetPersonNearTouchedGridLocation(Vector2 vPreciseGridLocation, params int[] ary_iPersonTypes)
    {
      Vector2 v2Radius = JSONData.Get.Tuning_WB.PersonInteraction.TouchRadius.V2;
      // The box reaches TouchRadius on each side of the touch point; for example, a touch at
      // (10,10) with radius (1,1) gives a box from (9,9) to (11,11).
      Rect pBoundingBox = new Rect(vPreciseGridLocation - v2Radius, v2Radius * 2.0f);

      Person pPersonNearGridLocation = null;
      float fClosestDistanceSQ = float.MaxValue;

      int iCount = m_lst_pPersons.Count;
      for (int i = 0; i < iCount; ++i)
      {
        Person pPerson = m_lst_pPersons[i];

        if (ary_iPersonTypes.Contains(pPerson.PersonIdentity.PersonTypeId) == false)
        {
          continue;
        }

        // Each person is tested at a point half the culling size across in x and the full culling
        // size along y from its grid location.
        Vector2 vTestPoint = new Vector2(pPerson.GridLocation.x + pPerson.Spec.CullingGridSize * 0.5f, pPerson.GridLocation.y + pPerson.Spec.CullingGridSize);

        if (pBoundingBox.Contains(vTestPoint) == false)
        {
          continue;
        }

        // Among persons whose test point lies in the box, the one with the smallest distance to
        // the box centre wins; null is returned if none qualify.
        float fDistSQ = Vector2.Distance(vTestPoint, pBoundingBox.center);
        if (fDistSQ < fClosestDistanceSQ)
        {
          fClosestDistanceSQ = fDistSQ;
          pPersonNearGridLocation = pPerson;
        }
      }

      return pPersonNearGridLocation;
    }

    public List<Person> GetPersonsCurrentlyOnWorldObject(WorldObject pWorldObject)
    {
      List<Person> lst_pResult = new List<Person>();

      int iCount = m_lst_pPersons.Count;
      for (int i = 0; i < iCount; ++i)
      {
        Person pPerson = m_lst_pPersons[i];
        // Persons without AI are never returned.
        if (pPerson.AI != null && pPerson.AI.CurrentWalkableObject == pWorldObject)
        {
          lst_pResult.Add(pPerson);
        }
      }

      return lst_pResult;
    }

    public int GetNumPersonsOfType(int iPersonType)
    {
      int iCount = 0;

      int iNumPpl = m_lst_pPersons.Count;
      for (int i = 0; i < iNumPpl; ++i)
      {
        Person pPerson = m_lst_pPersons[i];
        if (pPerson.PersonIdentity.PersonTypeId == iPersonType)
        {
          ++iCount;
        }
      }

      return iCount;
    }

    public void UpdateSorting()
    {
      int iCount = m_lst_pPersons.Count;
      for (int i = 0; i < iCount; ++i)
      {
        m_lst_pPersons[i].UpdateSortingDepth();
      }
    }

    /// <summary>
    /// Because of Conditional, calls to this method are compiled away unless MTLDEBUG is defined.
    /// </summary>
    [Conditional("MTLDEBUG")]
    public void Notify_HidePopulationAI()
    {
      int iCount = m_lst_pPersons.Count;
      for (int i = 0; i < iCount; ++i)
      {
        m_lst_pPersons[i].HideAIText();
      }
    }

    public bool TryMovePersonOutside()
    {
      // Counts the person and returns true only below OutdoorLimit; for example, with a limit of
      // 20, a count of 19 allows one more and a count of 20 refuses.
      if (m_iOutdoorPersonCount < JSONData.Get.Tuning_WB.Persons.OutdoorLimit.Int)
      {
        ++m_iOutdoorPersonCount;
        return true;
      }

      return false;
    }

    public void MovePersonInside()
    {
      // Lowers the count with no floor, so each call should match an earlier successful
      // TryMovePersonOutside.
      --m_iOutdoorPersonCount;
    }

    /// <summary>
    /// Filter that WriteToRestoreCode uses to choose which persons go into the restore code.
    /// </summary>
    public abstract bool ShouldPersonBeSavedAndRestored(Person pPerson);
  }
}
