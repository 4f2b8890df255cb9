/*
 * Abstract base for a person's identity that exposes a read-only type id and requires each
 * concrete identity to write its own data as a protobuf message.
 */
using UnityEngine;

namespace RALREVAN.WB
{  
  public abstract class PersonIdentity
  {
    #region Public interface

    public int PersonTypeId
    {
      get
      {
        return m_iPersonTypeId;
      }      
    }

    #endregion // Public interface

    #region Protected data

    /// <summary>
    /// Only this class or a derived class can assign this; other code reads it through
    /// PersonTypeId, and it stays 0 until assigned.
    /// </summary>
    protected int m_iPersonTypeId;

    #endregion // Protected data

    #region Virtual data interface
    
      /*===============================================================
      FUNCTION: Write the the data associated with this person identity.
      =================================================================
      INPUT:
      OUTPUT:	
      ===============================================================*/
      public abstract Google.Protobuf.IMessage WriteData();
    #endregion // Virtual data interface    
  }
}
