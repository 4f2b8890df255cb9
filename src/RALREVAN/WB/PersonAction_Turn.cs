using UnityEngine;
using Google.Protobuf;

namespace RALREVAN.WB
{
	/// <summary>
	/// Rotates the facing from a starting angle to a desired angle at a constant speed, taking the
	/// shorter way round.
	/// </summary>
	public class PersonAction_Turn : PersonAction
	{
		private float					m_fStartingFacingAngle;
		private float					m_fDesiredFacingAngle;
		private float					m_fTotalTime;
		private float					m_fElapsedTime;


		/*===============================================================
		CONSTRUCTOR.
		-----------------------------------------------------------------
		INPUT:	pPerson	- The person that is using this action.
				vDesiredFacingDirection - The desired fecing direction.
				vStartingFacingDirection - The starting facing direction.
				fTurnSpeed - The turn speed in degrees per second.
		OUTPUT: 
		===============================================================*/
		public PersonAction_Turn(Person pPerson, Vector2 vDesiredFacingDirection, Vector2 vStartingFacingDirection, float fTurnSpeed) : base(pPerson)
		{
			//Calculate the angle.
			m_fStartingFacingAngle = RALREVAN.Util.Math.ConvertVectorToAngleInDegrees(vStartingFacingDirection);
			// The wrap below shifts the target by one turn at most. Example: start 170 and desired
			// -170 becomes desired 190, a 20 degree turn rather than 340.
			m_fDesiredFacingAngle = RALREVAN.Util.Math.ConvertVectorToAngleInDegrees(vDesiredFacingDirection);

			//Take the smallest angle.
			if (m_fDesiredFacingAngle > m_fStartingFacingAngle + 180.0f) m_fDesiredFacingAngle -= 360.0f;
			else if (m_fDesiredFacingAngle < m_fStartingFacingAngle - 180.0f) m_fDesiredFacingAngle += 360.0f;

			m_fElapsedTime = 0.0f;
			// Time is the angle divided by speed in degrees per second, so 90 degrees at 180 per
			// second takes 0.5 s. When the angles match this is 0, and the first Handle with
			// positive delta finishes.
			m_fTotalTime = Mathf.Abs(m_fDesiredFacingAngle - m_fStartingFacingAngle) / fTurnSpeed;
		}

		/*===============================================================
		CONSTRUCTOR.
		-----------------------------------------------------------------
		INPUT:	pPerson - The person that is using this action.
				pBytes - The bytestring with the data for the this action.
		OUTPUT:
		===============================================================*/
		public PersonAction_Turn(Person pPerson, Google.Protobuf.ByteString pBytes) : base(pPerson, pBytes)
		{
		}

		/*===============================================================
		FUNCTION: Tells the person to face the specified person.
		=================================================================
		INPUT:	pPerson - The person performing this action.
				pPersonToFace - The person that should be faced.
		OUTPUT:	The created Turn person action.
		===============================================================*/
		public static PersonAction_Turn CreateActionToFacePerson(Person pPerson, Person pPersonToFace)
		{
			// This uses the other person's location at the time of creation. Later movement by
			// them is not followed.
			return CreateActionToFaceLocation(pPerson, pPersonToFace.GridLocation);
		}

		/*===============================================================
		FUNCTION: Tells the person to face the specified location.
		=================================================================
		INPUT:	pPerson - The person performing this action.
				vGridLocation - The location in the grid to face.
		OUTPUT:	The created Turn person action.
		===============================================================*/
		public static PersonAction_Turn CreateActionToFaceLocation(Person pPerson, Vector2 vGridLocation)
		{
			//Get the vector representing the direction the person would need to face.
			Vector3 vPersonToLocTemp = pPerson.GridLocation;
			Vector2 vPersonPosition = new Vector2(vPersonToLocTemp.x, pPerson.GridLocation.y);
			Vector2 vLocationToPersonDir = new Vector2(vGridLocation.x, vGridLocation.y);
			// Only x and y are used. This is the direction from the person towards the target.
			Vector2 vDesiredFacingDirection = vLocationToPersonDir - vPersonPosition;

			//Create and return the new person action.
			return new PersonAction_Turn(pPerson, vDesiredFacingDirection, pPerson.FacingDirection, pPerson.Spec.TurnSpeed);
		}

		/*===============================================================
		FUNCTION: Write the the data associated with this action.
		=================================================================
		INPUT:
		OUTPUT:	The message to store to the file system.
		===============================================================*/
		public override Google.Protobuf.IMessage WriteData()
		{
			PersonAction_TurnData result = new PersonAction_TurnData();

			result.BaseData = base.WriteData().ToByteString();
			result.StartingFacingAngle = m_fStartingFacingAngle;
			result.DesiredFacingAngle = m_fDesiredFacingAngle;
			result.TotalTime = m_fTotalTime;
			result.ElapsedTime = m_fElapsedTime;

			return result;
		}

		/*===============================================================
		FUNCTION: Turns the person towards the desired facing direction.
		=================================================================
		INPUT:	fDeltaTime - The elapsed time since the last frame.
		OUTPUT:	bComplete - True if the action is finished and false otherwise.
				fLeftOverTime - The leftover time from the specified delta time
					if this action does not need it.
		===============================================================*/
		public override void Handle(float fDeltaTime, out bool bComplete, out float fLeftOverTime)
		{
			//Update the timer.
			m_fElapsedTime += fDeltaTime;

			//Create a percent using the elapsed time in relation to the total time.
			float fNormalizedTime = Mathf.Clamp01(m_fElapsedTime / m_fTotalTime);

			//Interpolate the angle we are facing.
			float fNewAngle = RALREVAN.Util.Math.GetInterpolatedValue(m_fStartingFacingAngle, m_fDesiredFacingAngle, fNormalizedTime, true);
			
			//Turn the angle into a vector and set the person's facing direction.
			Vector2 vNewFacingDirection = RALREVAN.Util.Math.ConvertAngleInDegreesToVector(fNewAngle);
			this.Person.SetFacingDirection(vNewFacingDirection);       

			//If we ran out of time we are done but we need to determine the left over time.
			if(fNormalizedTime == 1.0f)
			{
				bComplete = true;
				// Example: a total of 0.5 and an elapsed time of 0.6 returns 0.1 s to the next
				// action.
				fLeftOverTime = m_fElapsedTime - m_fTotalTime;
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
			return (int)PersonActionType.Turn;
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
			PersonAction_TurnData attributes = new PersonAction_TurnData();
			attributes.MergeFrom( pBytes );

			base.ReadData(attributes.BaseData);

			m_fStartingFacingAngle = attributes.StartingFacingAngle;
			m_fDesiredFacingAngle = attributes.DesiredFacingAngle;
			m_fTotalTime = attributes.TotalTime;
			m_fElapsedTime = attributes.ElapsedTime;
		}
	}
}
