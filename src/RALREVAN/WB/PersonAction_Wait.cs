using UnityEngine;
using Google.Protobuf;

namespace RALREVAN.WB
{
	/// <summary>
	/// Counts down a fixed time without moving or turning the person.
	/// </summary>
	public class PersonAction_Wait : PersonAction
	{
		private float				m_fWaitTime;


		/*===============================================================
		CONSTRUCTOR.
		-----------------------------------------------------------------
		INPUT:	pPerson	- The person that is using this action.
				fWaitTime - The time to wait.
		OUTPUT: 
		===============================================================*/
		public PersonAction_Wait(Person pPerson, float fWaitTime) : base(pPerson)
		{
			// The wait time is consumed in place. A save made partway through stores only the time
			// that remains.
			m_fWaitTime = fWaitTime;
		}

		/*===============================================================
		CONSTRUCTOR.
		-----------------------------------------------------------------
		INPUT:	pPerson - The person that is using this action.
				pBytes - The bytestring with the data for the this action.
		OUTPUT:
		===============================================================*/
		public PersonAction_Wait(Person pPerson, Google.Protobuf.ByteString pBytes) : base(pPerson, pBytes)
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
			PersonAction_WaitData result = new PersonAction_WaitData();

			result.BaseData = base.WriteData().ToByteString();
			result.WaitTime = m_fWaitTime;

			return result;
		}

		/*===============================================================
		FUNCTION: Makes the person wait until the wait time has run out.
		=================================================================
		INPUT:	fDeltaTime - The elapsed time since the last frame.
		OUTPUT:	bComplete - True if the action is finished and false otherwise.
				fLeftOverTime - The leftover time from the specified delta time
					if this action does not need it.
		===============================================================*/
		public override void Handle(float fDeltaTime, out bool bComplete, out float fLeftOverTime)
		{
			//Update the wait time.
			m_fWaitTime -= fDeltaTime;

			//If we ran out of time we are done but we need to determine the left over time.
			if(m_fWaitTime <= 0.0f)
			{
				bComplete = true;
				// Example: with 0.3 left and a delta of 0.5 the remainder is -0.2, so 0.2 s is
				// passed on.
				fLeftOverTime = -m_fWaitTime;
			}
			else
			{
				bComplete = false;
				fLeftOverTime = 0.0f;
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
			return (int)PersonActionType.Wait;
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
			PersonAction_WaitData attributes = new PersonAction_WaitData();
			attributes.MergeFrom(pBytes);

			base.ReadData(attributes.BaseData);

			m_fWaitTime = attributes.WaitTime;
		}
	}
}
