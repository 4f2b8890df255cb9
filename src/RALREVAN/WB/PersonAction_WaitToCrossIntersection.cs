using UnityEngine;

namespace RALREVAN.WB
{
  /// <summary>
  /// Holds the person until the intersection calls SafeToEnterIntersection. The action never
  /// finishes on its own.
  /// </summary>
  public class PersonAction_WaitToCrossIntersection : PersonAction
  {
    private bool                                m_bWaiting;    //Have we tried to wait yet.
    private bool                                bSafeToEnter;  //Is it safe to enter the desired desired intersection.
    private Intersection                        m_pIntersection;

    /*===============================================================
    CONSTRUCTOR.
    -----------------------------------------------------------------
    INPUT:	pPerson	- The person that is using this action.
            pIntersection - The intersection the person waits to cross.
    OUTPUT: 
    ===============================================================*/
    public PersonAction_WaitToCrossIntersection(Person pPerson, Intersection pIntersection ) : base(pPerson)
    {
        // A null intersection is allowed. Then nothing registers the person, and only a direct
        // call to SafeToEnterIntersection ends the wait.
        m_pIntersection = pIntersection;
    }

    /*===============================================================
    CONSTRUCTOR.
    -----------------------------------------------------------------
    INPUT:	pPerson - The person that is using this action.
                    pBytes - The bytestring with the data for the this action.
    OUTPUT:
    ===============================================================*/
    public PersonAction_WaitToCrossIntersection(Person pPerson, Google.Protobuf.ByteString pBytes) : base(pPerson, pBytes)
    {
    }

    /*===============================================================
    FUNCTION: Write the the data associated with this action.
    =================================================================
    INPUT:
    OUTPUT:	The message to store to the file system.
    ===============================================================*/
    public override Google.Protobuf.IMessage WriteData()
    {
      // Only the base data is written. After a restore, the intersection and both flags start at
      // their defaults.
      return base.WriteData();
    }

    /*===============================================================
    FUNCTION: Tells the person to wait to cross the intersection.
    =================================================================
    INPUT:	fDeltaTime - The elapsed time since the last frame.
    OUTPUT:	bComplete - True if the action is finished and false otherwise.
                    fLeftOverTime - The leftover time from the specified delta time
                            if this action does not need it.
    ===============================================================*/
    public override void Handle(float fDeltaTime, out bool bComplete, out float fLeftOverTime)
    {
      bComplete = false;
      fLeftOverTime = 0.0f;

      // The first Handle only registers the person with the intersection. It never completes in
      // that same frame, even if the person was already marked safe.
      if (!m_bWaiting)
      {
          //To start we need to make sure we only run a singular pass on the code in here.
          m_bWaiting = true;
          if(m_pIntersection != null)
          {
            m_pIntersection.StopPerson(this.Person);
          }
      }
      else
      {
          if(bSafeToEnter)
          {
            // The leftover time stays 0, so the whole frame counts as spent waiting.
            bComplete = true;
          }          
      }
    }

    /*===============================================================
    FUNCTION: Denotes that the person can pass this action and enter
        the intersection.
    =================================================================
    INPUT:
    OUTPUT:
    ===============================================================*/
    public void SafeToEnterIntersection()
    {
        // This may be called before the first Handle. The flag is only checked on a later Handle.
        bSafeToEnter = true;
    }

    /*===============================================================
    FUNCTION: Signal that this action needs to be destroyed.
    =================================================================
    INPUT:
    OUTPUT:
    ===============================================================*/
    public override void Destroy()
    {
        if(this.m_pIntersection != null)
        {
            // Destroying the action releases the person from the intersection's hold.
            m_pIntersection.RemovePerson(this.Person);
        }
    }

    /*===============================================================
    FUNCTION: Get the id of the action type.
    =================================================================
    INPUT:
    OUTPUT:	The id of the action type.
    ===============================================================*/
    public override int GetActionTypeID()
    {
      return (int)PersonActionType.WaitToCrossIntersection;
    }

    /*===============================================================
    FUNCTION: Read the extended attributes for this action type from
            the bytestring.
    =================================================================
    INPUT:	pBytes - The bytestring contianing the data.
    OUTPUT:
    ===============================================================*/
    protected override void ReadData(Google.Protobuf.ByteString pBytes)
    {
      base.ReadData(pBytes);
    }
  }
}
