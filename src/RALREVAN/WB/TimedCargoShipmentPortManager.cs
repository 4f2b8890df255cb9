using System;
using System.Collections.Generic;
using Google.Protobuf;
using static RALREVAN.ServerCommunication;
using RALREVAN.Util;

namespace RALREVAN.WB
{
    /// manages all the cargo ports in a project
    /// Porvides methods to access and print data in protocol buffer
    public class TimedCargoShipmentPortManager : GameComponent, ISocialHelpSystem
    {
        //singleton stuff
        private static TimedCargoShipmentPortManager s_instance;
        //dict for corresponding ports to their IDs
        private Dictionary<int, TimedCargoShipmentPort> m_dct_iPortID_to_pTimedCargoShipmentPort =
            new Dictionary<int, TimedCargoShipmentPort>(ValueComparers.s_IntCompare);

        //dict for corresponding ports to their Contexts
        private Dictionary<string, TimedCargoShipmentPort> m_dct_strPortContext_to_pTimedCargoShipmentPort =
            new Dictionary<string, TimedCargoShipmentPort>();

        public TimedCargoShipmentPortManager()
        {
            s_instance = this;
        }

        public static TimedCargoShipmentPortManager Get
        {
            get { return s_instance; }

        }

        ~TimedCargoShipmentPortManager()
        {
            if (ReferenceEquals(s_instance, this)) s_instance = null;
        }

        //crates a timed cargo port with its context and ID and puts it in a dict
        public void CreateShipmentPort(string strPortContext)
        {
            // The new port's ID is the number of ports already registered, so IDs run 0, 1, 2 in
            // creation order; a repeated context makes Add throw before either dict changes.
            int iPortID = m_dct_strPortContext_to_pTimedCargoShipmentPort.Count;
            TimedCargoShipmentPort pPort = new TimedCargoShipmentPort(strPortContext, iPortID);
            m_dct_strPortContext_to_pTimedCargoShipmentPort.Add(strPortContext, pPort);
            // Both dicts must be filled together, since help tasks find ports by ID and everything
            // else finds them by context.
            m_dct_iPortID_to_pTimedCargoShipmentPort.Add(iPortID, pPort);
            GameSaver.Get.RequestSave(SaveGameContexts_WB.Get.ResourceOrders);
        }

        //collapses data to protobuffer
        public void WriteToRestoreCode(IMessage pMessage, int iMode)
        {
            // Lean mode writes nothing, so this feature's data is left out of that save.
            if(iMode == (int)RestoreCodeMode.Lean) return;
            ResourceOrdersContextData data = pMessage as ResourceOrdersContextData;
            TimedCargoShipmentPortManager_WorldBuilderData protobufManager = new TimedCargoShipmentPortManager_WorldBuilderData();
            foreach(KeyValuePair<string, TimedCargoShipmentPort> pair in m_dct_strPortContext_to_pTimedCargoShipmentPort)
            {
                protobufManager.KeyPortContexts.Add(pair.Key); 
                protobufManager.ValueTimedCargoShipments.Add(pair.Value.WriteData(iMode));
            }
            // The whole manager is stored as one nested byte string, with contexts and shipments
            // as parallel lists at matching indexes.
            data.TimedCargoShipmentPortManagerData = protobufManager.ToByteString();
        }

        //unzips data from protobuffer
        public void ReadFromRestoreCode(IMessage pMessage, int iMode)
        {
            if(iMode == (int)RestoreCodeMode.Lean) return;
            ResourceOrdersContextData data = pMessage as ResourceOrdersContextData;
            TimedCargoShipmentPortManager_WorldBuilderData protobufManager = new TimedCargoShipmentPortManager_WorldBuilderData();
            // Contexts and shipments are read back by the same index, so both lists must have the
            // same length and order as when written.
            protobufManager.MergeFrom(data.TimedCargoShipmentPortManagerData);
            for(int i = 0; i < protobufManager.KeyPortContexts.Count; i++)
            {
                // The port ID comes from the saved port data rather than its list position, so IDs
                // stay stable across save and restore.
                TimedCargoShipmentPort pPort = new TimedCargoShipmentPort(iMode, protobufManager.ValueTimedCargoShipments[i]);
                // This adds to the existing dicts without clearing them, so restoring twice, or
                // after ports exist, throws on a repeated key.
                m_dct_strPortContext_to_pTimedCargoShipmentPort.Add(protobufManager.KeyPortContexts[i],pPort);
                m_dct_iPortID_to_pTimedCargoShipmentPort.Add(pPort.PortID,pPort);
            }
        }


        // iterates through all the ports and update their shipments
        public override void Update(float fDeltaTime)
        {
            foreach(TimedCargoShipmentPort pPort in m_dct_strPortContext_to_pTimedCargoShipmentPort.Values)
            {
                pPort.Update(fDeltaTime);
            }
        }
        //returns the port for the given context
        public TimedCargoShipmentPort GetShipmentPort(string strPortContext)
        {
            // Returns null for an unknown context instead of throwing.
            return m_dct_strPortContext_to_pTimedCargoShipmentPort.TryGetValueOrReturnDefault(strPortContext);
        }

        //empty both dicts to remove all ports from game
        public void DestroyShipmentPorts()
        {
            m_dct_strPortContext_to_pTimedCargoShipmentPort.Clear();
            m_dct_iPortID_to_pTimedCargoShipmentPort.Clear();
            GameSaver.Get.RequestSave(SaveGameContexts_WB.Get.ResourceOrders);
        }

        //marks the parcel of a completed help task as filled using its ID
        //returns true if the help task belongs to this feature
        public bool TryHandleCompletedHelpTask(string strHelpTaskID, UserId pHelperID, string strWorldName)
        {
            int iPortID;
            int iShipmentID;
            int iParcelIndex;
            // A task ID with this feature's prefix always returns true, even when its shipment has
            // since been replaced and nothing is changed.
            if(ConvertHelpTaskIDToShipmentInfo(strHelpTaskID, out iPortID, out iShipmentID, out iParcelIndex))
            {
                // A port ID from the task that is not registered, for example after the ports
                // were destroyed, is ignored.
                TimedCargoShipmentPort pPort;
                if(!m_dct_iPortID_to_pTimedCargoShipmentPort.TryGetValue(iPortID, out pPort))
                {
                    return true;
                }
                TimedCargoShipment pShipment = pPort.CurrentShipment;
                // A help task for an older shipment of the same port is ignored here, because
                // shipment IDs grow per port.
                if(pShipment.UniqueID == iShipmentID)
                {
                    TimedCargoParcel pParcel = pShipment.Parcels[iParcelIndex];
                    // A parcel filled by a helper is marked filled with a count of 0.
                    pParcel.MarkAsFilled(0);
                    if(Menu_TimedCargoShipmentPort.Get.Showing)
                    {
                        Menu_TimedCargoShipmentPort.Get.RefreshParcel(pShipment.UniqueID, iParcelIndex);
                    }
                }
                return true;
            }
            return false;
        }

        //sets a help task as opened using its ID
        // returns true if the help task belongs to this feature
        public bool TryHandleCreatedHelpTask(string strHelpTaskID)
        {
            int iPortID;
            int iShipmentID;
            int iParcelIndex;
            if(ConvertHelpTaskIDToShipmentInfo(strHelpTaskID, out iPortID, out iShipmentID, out iParcelIndex))
            {
                TimedCargoShipmentPort pPort;
                if(!m_dct_iPortID_to_pTimedCargoShipmentPort.TryGetValue(iPortID, out pPort))
                {
                    return true;
                }
                TimedCargoShipment pShipment = pPort.CurrentShipment;
                if(pShipment.UniqueID == iShipmentID)
                {
                    TimedCargoParcel pParcel = pShipment.Parcels[iParcelIndex];
                    pParcel.MarkAsHelpable(strHelpTaskID);
                    if(Menu_TimedCargoShipmentPort.Get.Showing)
                    {
                        Menu_TimedCargoShipmentPort.Get.RefreshParcel(pShipment.UniqueID, iParcelIndex);
                    }
                }
                return true;
            }
            return false;
        }


        //sets a help task as closed using its ID
        //returns true if the help task belongs to this feature
        public bool TryHandleCanceledHelpTask(string strHelpTaskID)
        {
            int iPortID;
            int iShipmentID;
            int iParcelIndex;
            if(ConvertHelpTaskIDToShipmentInfo(strHelpTaskID, out iPortID, out iShipmentID, out iParcelIndex))
            {
                TimedCargoShipmentPort pPort;
                if(!m_dct_iPortID_to_pTimedCargoShipmentPort.TryGetValue(iPortID, out pPort))
                {
                    return true;
                }
                TimedCargoShipment pShipment = pPort.CurrentShipment;
                if(pShipment.UniqueID == iShipmentID)
                {
                    TimedCargoParcel pParcel = pShipment.Parcels[iParcelIndex];
                    pParcel.MarkAsUnhelpable();
                    if(Menu_TimedCargoShipmentPort.Get.Showing)
                    {
                        Menu_TimedCargoShipmentPort.Get.RefreshParcel(pShipment.UniqueID, iParcelIndex);
                    }
                }
                return true;
            }
            return false;
        }

        //makes a unique help task id for each cargo parcel
        public string CreateNewHelpTaskIDForParcel(string m_strPortContext, int iParcelIndex)
        {
            // Throws if no port is registered for this context.
            TimedCargoShipmentPort pTimedCargoShipmentPort = m_dct_strPortContext_to_pTimedCargoShipmentPort[m_strPortContext];
            return ConvertShipmentInfoToHelpTaskID(pTimedCargoShipmentPort.PortID, pTimedCargoShipmentPort.CurrentShipment.UniqueID, iParcelIndex);
        }

        #region Overridable

        public virtual bool CanShipmentArrive()
        {
            return true;
        }

        public virtual void LocalNotification_ShipmentDeparting(string strContext, int iTime_Seconds) { }

        public virtual void LocalNotification_ShipmentArrived(string strContext, int iTime_Seconds) { }

        public virtual void LocalNotification_CancelShipmentDeparting(string strContext) { }

        public virtual void LocalNotification_CancelShipmentArriving(string strContext) { }

        public System.Collections.IEnumerator SendThankYouNoteAndDeleteHelpTask(string strHelpTaskID)
        {
            yield break;
        }

        #endregion

        #region Utility Functions
        //converts the information about a unique parcel to a help task ID which is unique for each parcel
        private string ConvertShipmentInfoToHelpTaskID(int iPortID, int iShipmentID, int iParcelIndex)
        {
            // Format is "prefix:portID:shipmentID:parcelIndex", for example
            // "TimedCargoPorts:2:15:3" for parcel 3 of shipment 15 at port 2.
            return HelpContextID.TimedCargoPorts.ToString() + ":" + iPortID.ToString() + ":" + iShipmentID.ToString()
                   + ":"
                   + iParcelIndex.ToString();
        }

        //gets the refrenced parameter of port ID , shipment and parcel index from the help task 
        //returns true if help task belongs to this feature
        private bool ConvertHelpTaskIDToShipmentInfo(string strHelpTaskID, out int iPortID, out int iShipmentID,out int iParcelIndex)
        {
            string[] strIDextracted = strHelpTaskID.Split(':');
            // Only the prefix is checked; a prefixed ID with fewer than four parts or non-numeric
            // parts throws in int.Parse or on indexing.
            if(strIDextracted.Length > 0 && strIDextracted[0] == HelpContextID.TimedCargoPorts.ToString())
            {
                iPortID = int.Parse(strIDextracted[1]);
                iShipmentID = int.Parse(strIDextracted[2]);
                iParcelIndex = int.Parse(strIDextracted[3]);
                return true;
            }
            // The out values must be set on every path, so they are zeroed when the ID belongs to
            // another feature.
            iPortID = iShipmentID=iParcelIndex =0;
            return false;
        }
        #endregion
    }
}
