using UnityEngine;
using Google.Protobuf;

namespace RALREVAN.WB
{
  /// <summary>
  /// Walks the person along a circular arc of a fixed radius to a destination. The circle's center
  /// is the one nearer a control point.
  /// </summary>
  public class PersonAction_Walk_CircularCurve : PersonAction
  {
    private Vector2 m_vDestination;
    private Vector2 m_vInitialPosition;
    private bool m_bAlwaysFaceDestination;

    private float m_fTotalDistance;
    private float m_f0to1Progress;

    private Vector2 m_vGridLocation_CircleCenter;
    private float m_fRadius;
    private float m_fCurrentAngle;
    private float m_fDistanceTravelled;
    private bool m_bIsClockwise;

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
            fRadius - The radius of the circular path.
            vGridLocation_ControlPoint - The grid location used to pick
                the center of the circular path.
            bAlwaysFaceDestination - Whether the person keeps facing
                the destination while walking.
    OUTPUT: 
    ===============================================================*/
    public PersonAction_Walk_CircularCurve(Person pPerson, Vector2 vDestination, float fRadius, Vector2 vGridLocation_ControlPoint, bool bAlwaysFaceDestination)
        : base(pPerson)
    {
        m_vDestination = vDestination;
        m_bAlwaysFaceDestination = bAlwaysFaceDestination;

        // Set the initial position of the walking person
        m_vInitialPosition = this.Person.GridLocation;

        m_fRadius = fRadius;

        // The center, radius and angles are fixed here. Later frames only advance the angle.
        m_vGridLocation_CircleCenter = CalculateCenterForCirclePath(m_vInitialPosition, m_vDestination, m_fRadius, vGridLocation_ControlPoint);

        // Calculate the angles in radians from the vector to the circle center
        m_fCurrentAngle = Mathf.Atan2(m_vInitialPosition.y - m_vGridLocation_CircleCenter.y, m_vInitialPosition.x - m_vGridLocation_CircleCenter.x);
        // Both angles are in radians from Atan2, which lies between -π and π.
        float fAngle1 = Mathf.Atan2(m_vDestination.y - m_vGridLocation_CircleCenter.y, m_vDestination.x - m_vGridLocation_CircleCenter.x);

        // Take the signed angle difference along the shorter way around the circle
        float fAngleDelta = fAngle1 - m_fCurrentAngle;
        if (fAngleDelta > Mathf.PI)
        {
            fAngleDelta -= 2.0f * Mathf.PI;
        }
        else if (fAngleDelta < -Mathf.PI)
        {
            fAngleDelta += 2.0f * Mathf.PI;
        }

        // Set the direction the pedestrian will move in the circular path
        if (fAngleDelta < 0.0f)
        {
            m_bIsClockwise = true;
        }
        else
        {
            m_bIsClockwise = false;
        }

        float fAngle = Mathf.Abs(fAngleDelta);
        // Arc length is radius times angle. Example: a radius of 2 through π/2 gives about 3.14.
        m_fTotalDistance = m_fRadius * fAngle;
    }

    /*===============================================================
    CONSTRUCTOR.
    -----------------------------------------------------------------
    INPUT:	pPerson - The person that is using this action.
                    pBytes - The bytestring with the data for the this action.
    OUTPUT:
    ===============================================================*/
    public PersonAction_Walk_CircularCurve(Person pPerson, Google.Protobuf.ByteString pBytes)
        : base(pPerson, pBytes)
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
      PersonAction_WalkCircularCurveData result = new PersonAction_WalkCircularCurveData();

      result.BaseData = base.WriteData().ToByteString();

      //Write the new data.
      result.Destination = m_vDestination.WriteData();
      result.InitialPosition = m_vInitialPosition.WriteData();
      result.AlwaysFaceDestination = m_bAlwaysFaceDestination;
      result.TotalDistance = m_fTotalDistance;
      result.Progress = m_f0to1Progress;
      result.CircleCenter = m_vGridLocation_CircleCenter.WriteData();
      result.Radius = m_fRadius;
      result.CurrentAngle = m_fCurrentAngle;
      result.DistanceTraveled = m_fDistanceTravelled;
      result.IsClockwise = m_bIsClockwise;

      return result;
    }

		/*===============================================================
		FUNCTION: Moves the person along the circular path.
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

			float fDeltaDistance = Person.GetWalkSpeed() * fDeltaTime;

      // A step that would reach or pass the end of the arc is not moved. The action ends with the
      // whole delta as leftover, and the person stays at their last position on the arc.
      if (m_fTotalDistance - (m_fDistanceTravelled + fDeltaDistance) > 0.0f)
      {
          // Progress is advanced before moving, and the step distance is added to the distance
          // travelled.
          UpdateProgress(fDeltaDistance);

          if (m_fTotalDistance - m_fDistanceTravelled <= 0.0f)
          {
              bComplete = true;
              fLeftOverTime = -(fDeltaDistance / Person.GetWalkSpeed());
          }

          // Update the angle the person is at on the circular path
          float fDeltaRadianAngle = fDeltaDistance / m_fRadius;
          if (m_bIsClockwise)
          {
              m_fCurrentAngle -= fDeltaRadianAngle;
          }
          else
          {
              m_fCurrentAngle += fDeltaRadianAngle;
          }

          // The position is rebuilt from the angle each frame, so the person always stays on the
          // circle.
          Vector2 vGridLocation = CalculateGridLocationFromAngle(m_fCurrentAngle, m_fRadius, m_vGridLocation_CircleCenter);

          Person.SetGridLocation(vGridLocation, false);

          if (m_bAlwaysFaceDestination)
          {
              Vector2 vNormalizedFacingDirection = (m_vDestination - Person.GridLocation).normalized;
              Person.SetFacingDirection(vNormalizedFacingDirection);
          }
      }
      else
      {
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
			// Here the destination is used only for facing. The arc, center and total distance
			// stay as set at construction.
			m_vDestination = vDestination;
		}

      /*===============================================================
      FUNCTION: Calculates a grid location in a circle
      =================================================================
      INPUT:	fAngle - Angle of the circle
              fRadius - the size of the circle radius
              vGridLocation_CircleCenter - The circle center, which is another grid location
      OUTPUT:	Vector2 - A grid location relative to the circle radius from the center of the circle
      ===============================================================*/
      public static Vector2 CalculateGridLocationFromAngle(float fAngle, float fRadius, Vector2 vGridLocation_CircleCenter)
		{
			// Angle 0 points along +x from the center, and the angle is in radians.
			return new Vector2(Mathf.Cos(fAngle) * fRadius + vGridLocation_CircleCenter.x, Mathf.Sin(fAngle) * fRadius + vGridLocation_CircleCenter.y);
		}

      /*===============================================================
      FUNCTION: Calculates the center of the circular path the person will travel on so that it will 
      get from a starting grid location to a destination  grid location
      =================================================================
      INPUT:	vGridLocation_From - the starting grid location 
              vGridLocation_To - the destination grid location
              fRadius - radius of the circular path
              vGridLocation_ControlPoint - the grid location the chosen center should be closest to
      OUTPUT:	Vector2 - A grid location of the circle center of the circular path
      ===============================================================*/
      public static Vector2 CalculateCenterForCirclePath(Vector2 vGridLocation_From, Vector2 vGridLocation_To, float fRadius, Vector2 vGridLocation_ControlPoint)
		{
			// Calculate center of segment between the two starting path points
			Vector2 vGridLocation_MidpointBetween2Points = 0.5f * new Vector2(vGridLocation_From.x + vGridLocation_To.x, vGridLocation_From.y + vGridLocation_To.y);

			// Distance of tne midpoint to each of the two possible center points
			float fDistTempCircle = Mathf.Sqrt((fRadius * fRadius) / (((vGridLocation_To.x - vGridLocation_From.x) * (vGridLocation_To.x - vGridLocation_From.x)) +
      	((vGridLocation_To.y - vGridLocation_From.y) * (vGridLocation_To.y - vGridLocation_From.y))) - 0.25f);

			// Find the center locations of the circle
			// This terrible equation is used to transform the existing vector from being parallel to the original
			// to being perpendicular
			Vector2 vGridLocation_CircleCenter_Temp = new Vector2((vGridLocation_To.y - vGridLocation_From.y), (vGridLocation_From.x - vGridLocation_To.x));

			// The offset is sqrt(r²/d² − 1/4) times a perpendicular of chord length d. This puts
			// each center sqrt(r² − d²/4) from the midpoint. Example: from (0,0) to (2,0) with r
			// 2, the centers are (1,−1.732) and (1,1.732). The start and destination must differ,
			// and r must be at least half the chord, or Mathf.Sqrt yields NaN.
			Vector2 vGridLocation_CircleCenter_Option1 = vGridLocation_MidpointBetween2Points + (fDistTempCircle * vGridLocation_CircleCenter_Temp);
			Vector2 vGridLocation_CircleCenter_Option2 = vGridLocation_MidpointBetween2Points - (fDistTempCircle * vGridLocation_CircleCenter_Temp);

			// Compute the circle center that is closest to the control point
			if (Vector2.Distance(vGridLocation_ControlPoint, vGridLocation_CircleCenter_Option1) > Vector2.Distance(vGridLocation_ControlPoint, vGridLocation_CircleCenter_Option2))
			{
				return vGridLocation_CircleCenter_Option2;
			}
			else
			{
				return vGridLocation_CircleCenter_Option1;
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
			return (int)PersonActionType.Walk_CircularCurve;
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
			PersonAction_WalkCircularCurveData attributes = new PersonAction_WalkCircularCurveData();
			attributes.MergeFrom(pBytes);

			base.ReadData(attributes.BaseData);

			//Read the new data.
			m_vDestination.ReadData(attributes.Destination);
			m_vInitialPosition.ReadData(attributes.InitialPosition);
			m_bAlwaysFaceDestination = attributes.AlwaysFaceDestination;
			m_fTotalDistance = attributes.TotalDistance;
			m_f0to1Progress = attributes.Progress;
			m_vGridLocation_CircleCenter.ReadData(attributes.CircleCenter);
			m_fRadius = attributes.Radius;
			m_fCurrentAngle = attributes.CurrentAngle;
			m_fDistanceTravelled = attributes.DistanceTraveled;
			m_bIsClockwise = attributes.IsClockwise;
		}

    /*===============================================================
    FUNCTION: Update the progress on how far along the person action is.
    =================================================================
    INPUT: The distance travelled since the last update.
    OUTPUT :
    ===============================================================*/
    private void UpdateProgress(float fDeltaDistance)
    {
      // The distance travelled only grows. It is saved so progress and completion resume where
      // they left off.
      m_fDistanceTravelled += fDeltaDistance;
      // This equals travelled divided by total. Example: 1.5 of 3.0 gives 0.5, clamped to 0..1.
      m_f0to1Progress = RALREVAN.Util.Math.GetClampedValue_0To1(1.0f - ((m_fTotalDistance - m_fDistanceTravelled) / m_fTotalDistance));
    }
  }
}
