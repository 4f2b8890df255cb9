/*
 * Base of the steps a person works through: Handle is called with the frame time and reports
 * whether the step finished and how much time is left over. The base never finishes on its own and
 * writes only its type ID.
 */
using Google.Protobuf;

namespace RALREVAN.WB {

public abstract class PersonAction {

    private Person m_pPerson;
    

    public PersonAction(Person pPerson) {

        m_pPerson = pPerson;
    }

    /// <summary>
    /// ReadData is virtual and called from this constructor, so a subclass override runs before the
    /// subclass constructor body.
    /// </summary>
    public PersonAction(Person pPerson,ByteString pBytes) {
        m_pPerson = pPerson;
        ReadData(pBytes);
    }

    protected Person Person {
        get { return(m_pPerson);}
    }

    public abstract int GetActionTypeID();

    public virtual IMessage WriteData() {
    
        PersonActionData pActionData = new PersonActionData();
        pActionData.ActionTypeID = GetActionTypeID();

        return(pActionData);
    }

    /// <summary>
    /// Default never completes and returns no leftover time, so subclasses that finish must
    /// override.
    /// </summary>
    public virtual void Handle(float fDeltaTime,out bool bComplete,out float fLeftOverTime) {
        
        bComplete = false;
        fLeftOverTime = 0;
    }

    public virtual void Destroy() {}

    protected virtual void ReadData(ByteString pBytes) {}

}

}
