using UnityEngine;
using Google.Protobuf;

namespace RALREVAN.WB
{
	/// <summary>
	/// Moves the person straight away from a fixed point until they stand fFleeDistance from it.
	/// The target is worked out again every frame from where the person currently is.
	/// </summary>
	public class PersonAction_Flee : PersonAction
	{
		private Vector2				m_vGridLocationToFleeFrom;
		private Vector2				m_vGridLocationToRunTowards;

		private Vector2				m_vGridLocationStart;
		private Vector2				m_vGridLocationEnd;
		private Vector2				m_vGridLocationCollisionModifiedEnd;

		private float				m_fFleeDistance;


		/*===============================================================
		CONSTRUCTOR.
		-----------------------------------------------------------------
		INPUT:	pPerson	- The person that is using this action.
				vGridLocationToFleeFrom - The location in the grid the 
					person should move away from.
				fFleeDistance - The distance the person should flee.
		OUTPUT: 
		===============================================================*/
		public PersonAction_Flee(Person pPerson, Vector2 vGridLocationToFleeFrom, float fFleeDistance) : base(pPerson)
		{
			m_vGridLocationToFleeFrom = vGridLocationToFleeFrom;
			m_fFleeDistance = fFleeDistance;

			// The destination lies fFleeDistance from the flee point, on the line from the flee
			// point through the person. It is set here so GridLocationToRunTowards is valid before
			// the first Handle.
			m_vGridLocationToRunTowards = CalculateDestination();      
		}

		/*===============================================================
		CONSTRUCTOR.
		-----------------------------------------------------------------
		INPUT:	pPerson - The person that is using this action.
				pBytes - The bytestring with the data for the this action.
		OUTPUT:
		===============================================================*/
		public PersonAction_Flee(Person pPerson, Google.Protobuf.ByteString pBytes) : base(pPerson, pBytes)
		{
		}

		public Vector2 GridLocationToFleeFrom {
			get { return m_vGridLocationToFleeFrom; }
		}

		public Vector2	GridLocationToRunTowards {
			get { return m_vGridLocationToRunTowards; }
		}

		public Vector2 GridLocationStart {
			get { return m_vGridLocationStart; }
		}

		public Vector2 GridLocationEnd {
			get { return m_vGridLocationEnd; }
		}

		public Vector2 GridLocationCollisionModifiedEnd {
			get { return m_vGridLocationCollisionModifiedEnd; }
		}

		/*===============================================================
		FUNCTION: Write the the data associated with this action.
		=================================================================
		INPUT:
		OUTPUT:	The message to store to the file system.
		===============================================================*/
		public override Google.Protobuf.IMessage WriteData()
		{
			PersonAction_FleeData result = new PersonAction_FleeData();

			// The base state is nested as its own byte string, so ReadData can pass it straight to
			// base.ReadData.
			result.BaseData = base.WriteData().ToByteString();
			result.GridLocationToFleeFrom = m_vGridLocationToFleeFrom.WriteData();
			result.GridLocationToRunTowards = m_vGridLocationToRunTowards.WriteData();

			result.GridLocationStart = m_vGridLocationStart.WriteData();
			result.GridLocationEnd = m_vGridLocationEnd.WriteData();
			result.GridLocationCollisionModifiedEnd = m_vGridLocationCollisionModifiedEnd.WriteData();

			result.FleeDistance = m_fFleeDistance;

			return result;
		}

		/*===============================================================
		FUNCTION: Set the parameters.
		=================================================================
		INPUT:	vGridLocationToFleeFrom - The location in the grid the
					person should flee from.
				fFleeDistance - The distance the person should flee.
		OUTPUT:
		===============================================================*/
		public void SetParameters(Vector2 vGridLocationToFleeFrom, float fFleeDistance)
		{
			m_vGridLocationToFleeFrom = vGridLocationToFleeFrom;
			m_fFleeDistance = fFleeDistance;

			// Handle recomputes the destination each frame anyway. Setting it here keeps the
			// property current between frames.
			m_vGridLocationToRunTowards = CalculateDestination();      
		}

		/*===============================================================
		FUNCTION: Moves the person away from the location to flee from.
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

			// The direction depends on the person's current position, which the collision step
			// below can push sideways. That is why it is recalculated every frame.
			m_vGridLocationToRunTowards = CalculateDestination();      
			Vector2 vDiff = m_vGridLocationToRunTowards - Person.GridLocation;
			float fCurrentDistance = vDiff.magnitude;

			// A person already standing on the destination finishes at once and hands back the
			// whole delta time.
			if (fCurrentDistance > 0.0f)
			{
				vDiff = vDiff / fCurrentDistance;
				fCurrentDistance -= Person.GetWalkSpeed() * fDeltaTime;
				if (fCurrentDistance <= 0.0f)
				{
					bComplete = true;
					// The overshoot distance is turned back into time. At speed 2, a delta of 0.5
					// and 0.6 remaining, the remainder is -0.4, so 0.2 s is returned.
					fLeftOverTime = -(fCurrentDistance / Person.GetWalkSpeed());
					fCurrentDistance = 0.0f;
				}

				m_vGridLocationStart = this.Person.GridLocation;
				// This places the person fCurrentDistance short of the destination along the
				// travel direction. Once clamped to zero, it is the destination itself.
				m_vGridLocationEnd = m_vGridLocationToRunTowards - (vDiff * fCurrentDistance);
				// The collision check may shorten the step. Completion was already decided above
				// from the unadjusted distance.
				m_vGridLocationCollisionModifiedEnd = PersonCollision.GetCollisionModifiedGridLocation(m_vGridLocationStart, m_vGridLocationEnd, JSONData.Get.Tuning_WB.CollisionDetection.PedestrianRadius);
				Person.SetGridLocation(m_vGridLocationCollisionModifiedEnd, false);
			}
			else
			{
				bComplete = true;
				fLeftOverTime = fDeltaTime;
			}
		}

		/*===============================================================
		FUNCTION: Calculates the destination the person is trying to
          run towards.
		=================================================================
		INPUT:
		OUTPUT: The location in the grid the person is trying to run toward.
		===============================================================*/
		private Vector2 CalculateDestination()
		{
			// If the person stands exactly on the flee point there is no direction to use, so +x
			// is taken instead.
			Vector2 vDiff = Person.GridLocation - m_vGridLocationToFleeFrom;
			float fCurrentDistance = vDiff.magnitude;

			if (fCurrentDistance > 0.0f)
				vDiff = vDiff / fCurrentDistance;
			else
				vDiff = new Vector2(1.0f, 0.0f);
			
			// Example: fleeing from (0,0) with the person at (3,4) and a distance of 10 gives
			// direction (0.6,0.8) and destination (6,8).
			return m_vGridLocationToFleeFrom + (vDiff * m_fFleeDistance);
		}

		/*===============================================================
		FUNCTION: Get the id of the action type.
		=================================================================
		INPUT:
		OUTPUT:	The id of the action type.
		===============================================================*/
		public override int GetActionTypeID()
		{
			return (int)PersonActionType.Flee;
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
			PersonAction_FleeData attributes = new PersonAction_FleeData();
			attributes.MergeFrom(pBytes);

			// The base data comes first, matching how WriteData nested it.
			base.ReadData(attributes.BaseData);

			m_vGridLocationToFleeFrom.ReadData(attributes.GridLocationToFleeFrom);
			m_vGridLocationToRunTowards.ReadData(attributes.GridLocationToRunTowards);
			m_vGridLocationStart.ReadData(attributes.GridLocationStart);
			m_vGridLocationEnd.ReadData(attributes.GridLocationEnd);
			m_vGridLocationCollisionModifiedEnd.ReadData(attributes.GridLocationCollisionModifiedEnd);
			m_fFleeDistance = attributes.FleeDistance;
		}
	}
}
