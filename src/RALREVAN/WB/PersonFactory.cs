/*
 * Abstract singleton factory that rebuilds person AI and person actions from protobuf bytes and
 * leaves identities, specs, views, persons and interactive-decoration AI to subclasses.
 * CreatePersonAI parses a PersonAIData and switches on its type id, while CreatePersonAction
 * switches on an action type given by the caller and passes the raw bytes to the action's
 * constructor. A type with no case gives null in both.
 */
using Google.Protobuf;
using RALREVAN.TK2D;
using System.Collections.Generic;

using UnityEngine;

namespace RALREVAN.WB
{
  public abstract class PersonFactory : GameComponent
  {
    private static PersonFactory s_instance;

    public PersonFactory()
    {
      s_instance = this;
    }

    public static PersonFactory Get
    {
      get { return s_instance; }
    }

    ~PersonFactory()
    {
      if (ReferenceEquals(s_instance, this)) s_instance = null;
    }

    /// <summary>
    /// Parses the bytes once and hands the parsed data to the chosen constructor; for example, a
    /// TypeID equal to PersonAIType.Idle gives a PersonAI_Idle.
    /// </summary>
    public PersonAI CreatePersonAI(Person pPerson, ByteString pBytes)
    {
      PersonAIData pData = new PersonAIData();
      pData.MergeFrom(pBytes);

      PersonAIType eType = (PersonAIType)pData.TypeID;

      switch (eType)
      {
        case PersonAIType.Flee: return new PersonAI_Flee(pPerson, pData);
        case PersonAIType.Grab: return new PersonAI_Grab(pPerson, pData);
        case PersonAIType.Idle: return new PersonAI_Idle(pPerson, pData);
        case PersonAIType.VacateWorldObject: return new PersonAI_VacateWorldObject(pPerson, pData);
        case PersonAIType.WeightedWander: return new PersonAI_WeightedWander(pPerson, pData);
        case PersonAIType.Resident: return new PersonAI_Resident(pPerson, pData);
        // Interactive decorations go through the protected abstract overload, so each subclass
        // builds its own AI type.
        case PersonAIType.InteractiveDecoration: return CreateInteractiveAI(pPerson, pData);
      }

      return null;
    }

    /// <summary>
    /// Virtual so subclasses can handle further action types; unlike AI, each action parses its own
    /// bytes in its constructor.
    /// </summary>
    public virtual PersonAction CreatePersonAction(Person pPerson, int iPersonActionType, ByteString pBytes)
    {
      switch (iPersonActionType)
      {
        case (int)PersonActionType.CrossIntersection: return new PersonAction_CrossIntersection(pPerson, pBytes);
        case (int)PersonActionType.Flee: return new PersonAction_Flee(pPerson, pBytes);
        case (int)PersonActionType.Turn: return new PersonAction_Turn(pPerson, pBytes);
        case (int)PersonActionType.Wait: return new PersonAction_Wait(pPerson, pBytes);
        case (int)PersonActionType.WaitToCrossIntersection: return new PersonAction_WaitToCrossIntersection(pPerson, pBytes);
        case (int)PersonActionType.Walk: return new PersonAction_Walk(pPerson, pBytes);
        case (int)PersonActionType.Walk_CircularCurve: return new PersonAction_Walk_CircularCurve(pPerson, pBytes);
      }

      return null;
    }

    public abstract PersonIdentity CreatePersonIdentity(ByteString pBytes);

    public abstract PersonSpec CreatePersonSpec(Dictionary<string, string> properties);

    public abstract PersonView CreatePersonView(Person pPerson);

    public abstract PersonView CreatePersonView(PersonSpec pPersonSpec);

    public abstract Person CreatePerson(PersonSpec pSpec, WorldObject_Walkable pWalkableObject, WorldObjectPedFlowPointSpec pPoint);

    public abstract Person CreatePerson(PersonData pData);

    public abstract PersonAI_InteractiveDecoration CreateInteractiveAI(Person pPerson, WorldObject_Walkable pWalkableObject, WorldObjectPedFlowNodeSpec pNode);
    protected abstract PersonAI_InteractiveDecoration CreateInteractiveAI(Person pPerson, PersonAIData pData);
  }
}
