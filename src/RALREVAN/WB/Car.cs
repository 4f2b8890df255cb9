/*
 * Represents one driving car: its position, facing, speed, braking and turn state, a view created
 * at construction, and an AI that does the driving. Nothing drives until StartWanderAI or
 * StartOwnerDestinationAI sets the AI. Update, the path queries, the Notify_ calls and
 * Stop/StartActions all forward to that AI, so one of those two calls must come first. Position
 * changes go through SetGridLocation, which also moves the looping driving sound onto the car's
 * current grid cell. Destroy releases the sound, the intersections holding the car, the AI and the
 * view.
 */
using UnityEngine;
using System.Collections.Generic;

namespace RALREVAN.WB
{
	public class Car : IDestroyable
	{
		/// <summary>
		/// The values are -1, 0 and 1 for left, none and right, and Turning is true for either
		/// turn.
		/// </summary>
		public enum eTurningState
		{
			LeftTurn = -1,
			NoTurn = 0,
			RightTurn = 1,
		}

		protected CarAI		m_pAI;
		private CarView m_pView;
		private bool m_bShowing = true;
		
		private CarSpec				m_pSpec;
		private float				m_fCurrentSpeed;
		private Vector2				m_vCurrentLocation;
		private Vector2				m_vDirection;

		private int m_iCullingGridSize;
		private bool m_bBraking;
		private eTurningState m_eTurningState;
		private bool m_bPlayingDrivingAudio;
		private List<Intersection> m_lst_pIntersections = new List<Intersection>();

		public Car(	CarSpec pSpec)
		{
			m_pSpec = pSpec;
			// Speed starts at the spec's drive speed; the owner-destination AI sets it to 0 while
			// waiting or starting up.
			m_fCurrentSpeed = m_pSpec.DriveSpeed;
			m_iCullingGridSize = m_pSpec.CullingGridSize;

			m_pView = CarFactory.Get.CreateCarView(this);
		}

		#region Getters

		public CarSpec Spec
		{
			get { return m_pSpec; }
		}

		public float CurrentSpeed
		{
			get { return m_fCurrentSpeed; }
			set { m_fCurrentSpeed = value; }
		}

		public Vector2 CurrentLocation
		{
			get { return m_vCurrentLocation; }
		}

		public Vector2i CurrentLocationInt
		{
			get { return m_vCurrentLocation.ToV2I(); }
		}

		public Vector2 Direction
		{
			get { return m_vDirection; }
		}

		public List<Intersection> Intersections
		{
			get { return m_lst_pIntersections; }
		}

		public CarView View
		{
			get { return m_pView; }
		}

		public bool IsShowing
		{
			get { return m_bShowing; }
		}

		public int CullingGridSize
		{
			get { return m_iCullingGridSize; }
		}

		public bool Braking
		{
			get { return m_bBraking; }
			set { m_bBraking = value; }
		}

		public bool Turning
		{
			get { return (m_eTurningState != eTurningState.NoTurn); }
		}

		public eTurningState TurningState
		{
			get { return m_eTurningState; }
			set { m_eTurningState = value; }
		}

		public bool PlayingDrivingAudio
		{
			get { return m_bPlayingDrivingAudio; }
		}

		public RoadFlowManager.RoadPointConnection CurrentPathConnection
		{
			get { return m_pAI.CurrentConnection; }
		}

		#endregion

		public CarObstacle[] UpcomingObstacles()
		{
			CarAction pCarAction = m_pAI.GetCurrentAction();
			if (pCarAction != null)
			{
				return pCarAction.UpcomingObstacles;
			}

			return new CarObstacle[]{};
		}

		public void StartWanderAI( RoadFlowManager.RoadPoint pStartPoint )
		{
			m_pAI = new CarAI_Wander(this, pStartPoint);
		}

		public void StartOwnerDestinationAI( RoadFlowManager.RoadPoint pStartPoint, PersonAI_HasCar pOwner, RoadFlowManager.RoadPoint pDestination)
		{
			m_pAI = new CarAI_OwnerDestination(this, pOwner, pStartPoint, pDestination);

		}

		public void SetGridLocation(Vector2 vGridLocation)
		{
			if (vGridLocation != m_vCurrentLocation)
			{
				// The old cell is read before the position changes, because the sound must be
				// removed from the cell it was playing on.
				Vector2i vOldLocationInt = CurrentLocationInt;
				m_vCurrentLocation = vGridLocation;
				if (m_bPlayingDrivingAudio)
				{
					AudioManager.Get.RemoveGridLocationFromWorldAudio( AudioClipContexts.Get.CarDriving_Proximity, vOldLocationInt, false );
					AudioManager.Get.PlayLoopedWorldAudio( AudioClipContexts.Get.CarDriving_Proximity, "Car_Proximity", CurrentLocationInt );
				}
			}
			// The view is updated on every call, even when the position is unchanged.
			m_pView.SetGridLocation( vGridLocation );
		}
		
		public void SetFacingDirection(Vector2 vDirection)
		{
			if (m_vDirection != vDirection)
			{
				m_vDirection = vDirection;
				m_pView.SetFacingDirection( vDirection);
			}
		}
		
		public void Update(float fDeltaTime)
		{
			// Frames longer than 1/20 s are capped. For example, a 0.2 s frame advances the AI by
			// only 0.05 s, so the car falls behind rather than jumping ahead.
			fDeltaTime = Mathf.Min(fDeltaTime, 1f / 20f);

			m_pAI.Update(fDeltaTime);
		}

		/// <summary>
		/// Calls to this method are omitted unless the MTLDEBUG symbol is defined where they are
		/// made.
		/// </summary>
		[System.Diagnostics.Conditional("MTLDEBUG")]
		public void SetDebugAIPath(List<Vector2> lst_vDestinations)
		{
			PathfinderDebugManager.Get.SetCarPaths(this, lst_vDestinations);
		}

		public void Destroy()
		{
			TurnOffDrivingAudio();
			// Each intersection the car is registered with is told to drop it before the AI and
			// the view are destroyed.
			foreach(Intersection pIntersection in m_lst_pIntersections)
			{
				pIntersection.RemoveCar(this);
			}
			RALREVANEngine.SafeDestroy(ref m_pAI);
			RALREVANEngine.SafeDestroy(ref m_pView);
		}

		public SmallPointLocation UnstuckAndGetNewEnd(RoadFlowManager.RoadPoint pStartPoint, RoadFlowManager.RoadPoint pOriginalEndPoint)
		{
			return m_pAI.UnstuckAndGetNewEnd(pStartPoint, pOriginalEndPoint);
		}

		public void StopActions()
		{
			m_pAI.StopActions();
		}

		public void StartActions()
		{
			m_pAI.StartActions();
		}

		public void Hide()
		{
			// The flag changes at once even when there is no view, and the hide runs as a
			// coroutine tracked by CarManager.
			m_bShowing = false;
			if(m_pView != null)
			{
				RALREVANEngine.Get.StartCoroutine(CarManager.Get.TrackCoroutine( m_pView.Hide() ) );
			}
		}

		public void Show()
		{
			m_bShowing = true;
			if(m_pView != null)
			{
				RALREVANEngine.Get.StartCoroutine(CarManager.Get.TrackCoroutine( m_pView.Show() ) );
			}
		}

		public RoadFlowManager.RoadPointConnection GetRecentPath(int nDepth)
		{
			return m_pAI.GetRecentPath(nDepth);
		}

		public void Notify_WorldObjectRemoved( WorldObject pObject )
		{
			m_pAI.Notify_WorldObjectRemoved(pObject);
		}

		public void Notify_WorldObjectChangedState( WorldObject pObject )
		{
			m_pAI.Notify_WorldObjectChangedState(pObject);
		}

		public void Notify_WorldEditBegan()
		{
			m_pAI.Notify_WorldEditBegan();
		}

		public void Notify_PersonEntered()
		{
			m_pAI.Notify_PersonEntered();
		}

		public virtual void OnClick() {}

		public virtual void OnDown() {}

		public void TurnOnDrivingAudio()
		{
			// The flag keeps the looped sound from being started twice for the same car.
			if (!m_bPlayingDrivingAudio)
			{
				m_bPlayingDrivingAudio = true;
				AudioManager.Get.PlayLoopedWorldAudio( AudioClipContexts.Get.CarDriving_Proximity, "Car_Proximity", CurrentLocationInt );
			}
		}

		public void TurnOffDrivingAudio()
		{
			if (m_bPlayingDrivingAudio)
			{
				m_bPlayingDrivingAudio = false;
				AudioManager.Get.RemoveGridLocationFromWorldAudio( AudioClipContexts.Get.CarDriving_Proximity, CurrentLocationInt, true );

			}
		}
	}
}
