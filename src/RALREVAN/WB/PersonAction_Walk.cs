using UnityEngine;
using Google.Protobuf;

namespace RALREVAN.WB
{
	/// <summary>
	/// Walks the person in a straight line to a destination at their walk speed, optionally facing
	/// it the whole way.
	/// </summary>
	public class PersonAction_Walk : PersonAction
	{
		private Vector2				m_vDestination;
		private bool				m_bAlwaysFaceDestination;

		private float				m_fTotalDistance;
		private float				m_f0to1Progress;

		public float Progress
		{
			get
			{
				return m_f0to1Progress;
			}
		}

        /*===============================================================
        CONSTRUCTOR.
        -----------------------------------------------------------------
        INPUT:	pPerson	- The person that is using this action.
                vDestination - The grid location the person should walk to.
                bAlwaysFaceDestination - Whether the person keeps facing
                    the destination while walking.
        OUTPUT: 
        ===============================================================*/
        public PersonAction_Walk(Person pPerson, Vector2 vDestination, bool bAlwaysFaceDestination = false) : base(pPerson)
		{
			m_vDestination = vDestination;
			m_bAlwaysFaceDestination = bAlwaysFaceDestination;

			Vector2 vCurrentPosition = this.Person.GridLocation;

			// The total is measured from the position at construction and is used only for
			// Progress. UpdateDestination does not change it.
			m_fTotalDistance = Vector2.Distance(vCurrentPosition, m_vDestination);
		}

		/*===============================================================
		CONSTRUCTOR.
		-----------------------------------------------------------------
		INPUT:	pPerson - The person that is using this action.
				pBytes - The bytestring with the data for the this action.
		OUTPUT:
		===============================================================*/
		public PersonAction_Walk(Person pPerson, Google.Protobuf.ByteString pBytes) : base(pPerson, pBytes)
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
			PersonAction_WalkData result = new PersonAction_WalkData();

			result.BaseData = base.WriteData().ToByteString();
			result.Destination = m_vDestination.WriteData();
			result.AlwaysFaceDestination = m_bAlwaysFaceDestination;
			result.TotalDistance = m_fTotalDistance;
			result.Progress = m_f0to1Progress;

			return result;
		}

		/*===============================================================
		FUNCTION: Moves the person towards the destination.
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

			// Distance is measured from the current position each frame, so UpdateDestination and
			// outside moves are picked up.
			Vector2 vDiff = m_vDestination - Person.GridLocation;
			float fCurrentDistance = vDiff.magnitude;

			if (fCurrentDistance > 0.0f)
			{
				vDiff = vDiff / fCurrentDistance;
				fCurrentDistance -= Person.GetWalkSpeed() * fDeltaTime;
  
        // Progress uses the distance left after this step. Example: a total of 10 with 4 left
        // gives 0.6.
        UpdateProgress(fCurrentDistance);

				if (fCurrentDistance <= 0.0f)
				{
					bComplete = true;
					// Example: at speed 2 with -0.4 left, 0.2 s is returned as leftover.
					fLeftOverTime = -(fCurrentDistance / Person.GetWalkSpeed());
					fCurrentDistance = 0.0f;
				}

				// The person is placed fCurrentDistance short of the destination along the
				// direction of travel. On completion they land exactly on it.
				Person.SetGridLocation(m_vDestination - (vDiff * fCurrentDistance), false);

				if (m_bAlwaysFaceDestination)
				{
					// Facing is taken after the move. On arrival the difference is zero and
					// Unity's normalized returns a zero vector.
					Vector2 vNormalizedFacingDirection = (m_vDestination - Person.GridLocation).normalized;
					Person.SetFacingDirection(vNormalizedFacingDirection);
				}
			}
			else
			{
				// Already at the destination, so the whole delta is handed back.
				bComplete = true;
				fLeftOverTime = fDeltaTime;
			}
		}

		/*===============================================================
		FUNCTION: Updates the destination the person is walking to.
		=================================================================
		INPUT:	vDestination - The updated destination the person should 
					walk to.
		OUTPUT:
		===============================================================*/
		public void UpdateDestination(Vector2 vDestination)
		{
			// Only the target changes. The total distance keeps its original value, so Progress
			// stays measured against the old start.
			m_vDestination = vDestination;
		}

		/*===============================================================
		FUNCTION: Get the id of the action type.
		=================================================================
		INPUT:
		OUTPUT:	The id of the action type.
		===============================================================*/
		public override int GetActionTypeID()
		{
			return (int)PersonActionType.Walk;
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
			PersonAction_WalkData attributes = new PersonAction_WalkData();
			attributes.MergeFrom(pBytes);

			base.ReadData(attributes.BaseData);

			m_vDestination.ReadData(attributes.Destination);
			m_bAlwaysFaceDestination = attributes.AlwaysFaceDestination;
			m_fTotalDistance = attributes.TotalDistance;
			m_f0to1Progress = attributes.Progress;
		}
    
    /*===============================================================
    FUNCTION: Update the progress on how far along the person action is.
    =================================================================
    INPUT: The remaining distance left to travel.
    OUTPUT :
    ===============================================================*/
    private void UpdateProgress(float fDistance)
    {
      // The result is clamped to 0..1, so overshoot in the final frame reads as 1.
      m_f0to1Progress = RALREVAN.Util.Math.GetClampedValue_0To1((m_fTotalDistance - fDistance) / m_fTotalDistance);
    }
	}
}
