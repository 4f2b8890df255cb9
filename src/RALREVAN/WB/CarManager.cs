/*
 * Owns every live car. It spawns cars on random road points that pass road, connection and
 * clearance filters, up to a limit derived from road counts, updates each car every frame and
 * destroys them. A spawn with bSave raises a per-spec count. That count goes through restore codes
 * and is replayed by CreateInitialCars. Cars flagged static survive the start of a world edit; all
 * others are notified and destroyed. The static set stays a subset of the car list because the two
 * are always removed from together.
 */
using UnityEngine;
using System.Collections.Generic;
using RALREVAN.Util;

namespace RALREVAN.WB {
public class CarManager : GameComponent {
	#region Members
	private static CarManager s_instance;
	public static CarManager Get {
		get {
			return s_instance;
		}
	}

	/// <summary>
	/// All cars, static or not; CarCount and the spawn limits read this list.
	/// </summary>
	private List<Car> m_lst_pCars = new List<Car>();
	public int CarCount => m_lst_pCars.Count;
	public List<Car> AllCars => m_lst_pCars;

	private HashSet<Car> m_set_pStaticCars = new HashSet<Car>();

	/// <summary>
	/// Number of saved spawns per spec ID; it is only written by bSave spawns and by restore codes.
	/// </summary>
	private Dictionary<string, int> m_dct_strID_to_iNumSaved = new Dictionary<string, int>();

	private bool m_bShouldUpdate = true;
	public bool CarsAreUpdating {
		get {return m_bShouldUpdate;}
		set {m_bShouldUpdate = value;}
	}
	#endregion

	public CarManager() {
		s_instance = this;
	}

	~CarManager() {
		if (ReferenceEquals(s_instance, this)) s_instance = null;
	}

	#region Setup
	public virtual void CreateInitialCars() {
		foreach(var kvp in m_dct_strID_to_iNumSaved) {
			for(int i = 0; i < kvp.Value; i++) {
				// bSave stays false, so replaying saved cars does not raise their counts again.
				// The spawn limit and free road points still apply, so fewer cars than saved may
				// appear.
				SpawnCar(kvp.Key);
			}
		}
	}

	public void Shutdown() {
		DestroyAllCars();

		m_dct_strID_to_iNumSaved.Clear();
	}
	#endregion

	#region Restore Code
	public void WriteToRestoreCode(Google.Protobuf.IMessage pMessage, int iMode) {
		if(iMode == (int)RestoreCodeMode.Lean)
			return;

		CarManagerData pData = pMessage as CarManagerData;

		// Keys and values go into two parallel lists, paired by index.
		foreach(var kvp in m_dct_strID_to_iNumSaved) {
			pData.CarIDToNumSavedKeys.Add(kvp.Key);
			pData.CarIDToNumSavedValues.Add(kvp.Value);
		}
	}

	public void ReadFromRestoreCode(Google.Protobuf.IMessage pMessage, int iMode) {
		if(iMode == (int)RestoreCodeMode.Lean)
			return;
		
		CarManagerData pData = pMessage as CarManagerData;

		for(int i = 0; i < pData.CarIDToNumSavedKeys.Count; i++) {
			string strKey = pData.CarIDToNumSavedKeys[i];
			int iValue = pData.CarIDToNumSavedValues[i];
			// Dictionary.Add throws if the key is already present, for example when reading twice
			// without Shutdown.
			m_dct_strID_to_iNumSaved.Add(strKey, iValue);
		}
	}
	#endregion

	#region Spawning and Destroying
	public bool CanSpawnCar() {
		// This public check differs from the private CanSpawnCar overload used by SpawnCar.
		float fNumCarsFor1Road = JSONData.Get.Tuning_WB.Cars.RequiredRoadsPerCarSpawn;

		// Example: 10 roads with RequiredRoadsPerCarSpawn 2.5 give 4 desired cars, so 3 cars
		// returns true and 4 returns false.
		float fDesiredCars = WorldObjectOrganizer.Get.Roads.Count/fNumCarsFor1Road;
		if(this.CarCount < fDesiredCars) {
			return true;
		}

		return false;
	}

	public Car SpawnCar(string strSpecID = null, bool bSave = false, bool bIgnoreSpawnLimit = false, bool bForceSpawnOnRoad = false, bool bStartWanderAI = true) {
		CarSpec pCarSpec;
		// A null result means either the spawn limit refused the car or no road point passed the
		// filters.
		if(!InitialSetup(out pCarSpec, strSpecID, bSave, bIgnoreSpawnLimit)) {
			return null;
		}

		// The first filter picks roads and the second picks points on them. A point must have an
		// outgoing connection and must not be blocked by a nearby car on the same flow.
		RoadFlowManager.RoadPoint pStartPoint = RoadFlowManager.Get.GetRandomPoint(
			(RoadObject pRoadObject) => CanRoadSpawnCar(pRoadObject, bForceSpawnOnRoad),
			(RoadFlowManager.RoadPoint pRoadPoint) => {
				return (DoesRoadPointHaveConnections(pRoadPoint) && !AreCarsNearRoadPoint(pRoadPoint, pCarSpec));
			});

		if(pStartPoint != null) {
			return FinishSetup(pCarSpec, pStartPoint, bStartWanderAI);
		}

		return null;
	}

	public Car SpawnCar(Vector2 vSpawnGridLocation, string strSpecID = null, bool bSave = false, bool bIgnoreSpawnLimit = false, bool bForceSpawnOnRoad = false, bool bStartWanderAI = true) {
		CarSpec pCarSpec;
		if(!InitialSetup(out pCarSpec, strSpecID, bSave, bIgnoreSpawnLimit)) {
			return null;
		}

		List<RoadFlowManager.RoadPoint> lst_pStartPoints = RoadFlowManager.Get.GetPointsNearGridLocation(vSpawnGridLocation, 
			(RoadObject pRoadObject) => CanRoadSpawnCar(pRoadObject, bForceSpawnOnRoad),
			(RoadFlowManager.RoadPoint pRoadPoint) => {
				return (DoesRoadPointHaveConnections(pRoadPoint) && !AreCarsNearRoadPoint(pRoadPoint, pCarSpec));
			});

		if(lst_pStartPoints.Count > 0) {
			// Picks at random among the qualifying points near the location, not the nearest one.
			return FinishSetup(pCarSpec, lst_pStartPoints.GetRandomMember(), bStartWanderAI);
		}

		return null;
	}

	public Car SpawnCar(Vector2 vSpawnGridLocation, Direction_2D_Compass eFacingDirection, string strSpecID = null, bool bSave = false, bool bIgnoreSpawnLimit = false, bool bForceSpawnOnRoad = false, bool bStartWanderAI = true) {
		CarSpec pCarSpec;
		if(!InitialSetup(out pCarSpec, strSpecID, bSave, bIgnoreSpawnLimit)) {
			return null;
		}

		List<RoadFlowManager.RoadPoint> lst_pStartPoints = RoadFlowManager.Get.GetPointsNearGridLocation(vSpawnGridLocation, 
			(RoadObject pRoadObject) => CanRoadSpawnCar(pRoadObject, bForceSpawnOnRoad),
			(RoadFlowManager.RoadPoint pRoadPoint) => {
				// This overload also requires that the point's default driving direction match the
				// requested facing.
				return (DoesRoadPointHaveConnections(pRoadPoint) && DoesRoadPointHaveConnectionForDirection(pRoadPoint, eFacingDirection) && !AreCarsNearRoadPoint(pRoadPoint, pCarSpec));
			});
		
		if(lst_pStartPoints.Count > 0) {
			return FinishSetup(pCarSpec, lst_pStartPoints.GetRandomMember(), bStartWanderAI);
		}

		return null;
	}

	public void DestroyCar(Car pCar) {
		m_lst_pCars.Remove(pCar);
		// Removed from both collections before destruction so the static set never holds a
		// destroyed car.
		m_set_pStaticCars.Remove(pCar);

		RALREVANEngine.SafeDestroy(ref pCar);
	}

	public void DestroyRandomCar() {
		if (m_lst_pCars.Count > 0) {
			DestroyCar(m_lst_pCars[Math.GetRandomValueInRange(0, m_lst_pCars.Count - 1)]);
		}
	}

	public void DestroyAllCars() {
		RALREVANEngine.SafeDestroyAndClear(m_lst_pCars);
		m_set_pStaticCars.Clear();
	}
	#endregion

	#region Events
	public void Notify_WorldEditBegan() {
		// Loops over a copy so that changes to the car list during notification don't disturb the
		// loop.
		List<Car> lst_pCars = new List<Car>(m_lst_pCars);
		for (int i = 0; i < lst_pCars.Count; i++) {
			Car pCar = lst_pCars[i];

			if (!m_set_pStaticCars.Contains(pCar)) {
				pCar.Notify_WorldEditBegan();
			}
		}

		DestroyNonStaticCars();
	}
	#endregion

	#region Updating
	public override void Update(float fDeltaTime) {
		// The count is read once, so cars added during this loop first update on the next frame.
		for(int i = 0, iLen = m_lst_pCars.Count; i < iLen; i++) {
			m_lst_pCars[i].Update(fDeltaTime);
		}
	}
	#endregion

	public void FlagCarAsStatic(Car pCar) {
		m_set_pStaticCars.Add(pCar);
	}

	public HashSet<Car> GetSetOfCarsVisibleAtGridLocation(Vector2i vGridLocation) {
		HashSet<Car> set_pCars = new HashSet<Car>();

		foreach(Car pCar in m_lst_pCars) {
			// A car covers a square of CullingGridSize cells starting at its location. Example:
			// location (5,7) with size 2 covers x 5 to 6 and y 7 to 8.
			if (vGridLocation.x >= pCar.CurrentLocation.x && vGridLocation.x <= (pCar.CurrentLocation.x + pCar.Spec.CullingGridSize - 1)) {
				if (vGridLocation.y >= pCar.CurrentLocation.y && vGridLocation.y <= (pCar.CurrentLocation.y + pCar.Spec.CullingGridSize - 1)) {
					set_pCars.Add(pCar);
				}
			}
		}

		return set_pCars;
	}

	public void RegisterCar(Car pCar) {
		m_lst_pCars.Add(pCar);
	}

	public bool IsSafeToSpawnCar(RoadFlowManager.RoadPoint pRoadPoint, CarSpec pCarSpec) {
		return !AreCarsNearRoadPoint(pRoadPoint, pCarSpec);
	}
	
	public void ShouldUpdate(bool bShouldUpdate) {
		m_bShouldUpdate = bShouldUpdate;
	}

	public Car GetCarNearTouchedGridLocation(Vector2 vPreciseGridLocation) {
		Vector2 vScale = vPreciseGridLocation;

		Vector2 vGrowVector = JSONData.Get.Tuning_WB.Cars.GridTouchRadius.V2;
		// Example: a touch at (10,10) with radius (0.5,0.5) gives a rectangle from (9.5,9.5) of
		// size (1,1).
		Rect rectBounds = new Rect(vScale - vGrowVector, vGrowVector * 2f);

		for(int i = 0; i < m_lst_pCars.Count; i++) {
			Car pCar = m_lst_pCars[i];

			if(!pCar.Spec.Clickable) {
				continue;
			}

			Vector2 vCarLocation = m_lst_pCars[i].CurrentLocation;
			// Returns the first clickable car in list order inside the rectangle, not the nearest
			// one.
			if(rectBounds.Contains(vCarLocation)) {
				return pCar;
			}
		}

		return null;
	}

	public RoadFlowManager.RoadPoint GetClosestDestinationPoint(Vector2 vGridLocation) {
		// No road filter is passed, so points on any road qualify. The first point in the returned
		// list is used, or null when the list is empty.
		List<RoadFlowManager.RoadPoint> lst_pStartPoints = RoadFlowManager.Get.GetPointsNearGridLocation(vGridLocation, null, 
		(RoadFlowManager.RoadPoint pRoadPoint) => {
			return (DoesRoadPointHaveConnections(pRoadPoint));
		});

		if(lst_pStartPoints.Count > 0) {
			return lst_pStartPoints[0];
		}

		return null;
	}

	#region Spawning
	private bool InitialSetup(out CarSpec pCarSpec, string strSpecID, bool bSave, bool bIgnoreSpawnLimit) {
		pCarSpec = GetCarSpec(strSpecID);

		if(bSave) {
			// Saving happens before the limit check, so the count rises even when the spawn is
			// then refused.
			SaveCar(pCarSpec.UniqueCarID);
		}

		return CanSpawnCar(bIgnoreSpawnLimit);
	}

	private Car FinishSetup(CarSpec pCarSpec, RoadFlowManager.RoadPoint pStartPoint, bool bStartWanderAI) {
		Car pCar = CreateCar(pCarSpec);
			
		pCar.SetGridLocation(pStartPoint.vLocation);

		if(bStartWanderAI) {
			pCar.StartWanderAI(pStartPoint);
		}

		return pCar;
	}

	private bool CanSpawnCar(bool bIgnoreSpawnLimit = false) {
		if(bIgnoreSpawnLimit) {
			return true;
		}

		// Example: 12 spawn roads, 2 intersections and NumCarsPerRoad 0.45 give (int)4.5 = 4.
		// Spawning is allowed while fewer than 4 cars exist.
		int iMaxCars = (int) ((WorldObjectOrganizer.Get.Roads_CanSpawnCars.Count - IntersectionManager.Get.NumIntersections) * JSONData.Get.Tuning_WB.Roads.NumCarsPerRoad);
		return iMaxCars > this.AllCars.Count;
	}

	private Car CreateCar(CarSpec pSpec) {
		Car pCar = CarFactory.Get.CreateCar(pSpec);
		// The car joins the list before its location is set, so it counts toward limits from here
		// on.
		m_lst_pCars.Add(pCar);

		return pCar;
	}

	private CarSpec GetCarSpec(string strSpecID = null) {
		if (string.IsNullOrEmpty(strSpecID)) {
			// A null or empty ID picks a spec at random among all loaded specs.
			int iIndex = Math.GetRandomValueInRange(0, CarSpecManager.Get.GetNumCarSpecs() - 1);
			return CarSpecManager.Get.GetCarSpec(iIndex);
		} else {
			return CarSpecManager.Get.GetCarSpec(strSpecID);
		}
	}

	private void SaveCar(string strSpecID) {
		// Makes sure the key exists first, because ++ through the indexer throws on a missing key.
		m_dct_strID_to_iNumSaved.TryGetValueOrInsertAndReturnNew(strSpecID);
		m_dct_strID_to_iNumSaved[strSpecID]++;

		GameSaver.Get.RequestSave(SaveGameContexts_WB.Get.Cars);
	}
	#endregion

	#region Road Checks
	private bool CanRoadSpawnCar(RoadObject pRoadObject, bool bForceSpawnOnRoad) {
		// Intersection roads are always excluded; bForceSpawnOnRoad bypasses only the road's
		// CanSpawnVehicles tuning.
		return pRoadObject.TrafficPoints.Intersection == null && (bForceSpawnOnRoad || RoadDataManager.Get.GetRoadTuningData(pRoadObject.Spec.UniqueWorldObjectID_Prefix).CanSpawnVehicles);
	}

	private bool DoesRoadPointHaveConnections(RoadFlowManager.RoadPoint pRoadPoint) {
		return pRoadPoint.lst_pConnections.Count > 0;
	}

	private bool AreCarsNearRoadPoint(RoadFlowManager.RoadPoint pRoadPoint, CarSpec pCarSpecAttemptingToSpawn) {
		int iDepth = 3;

		HashSet<RoadFlowManager.RoadPoint> set_pRoadPoints = new HashSet<RoadFlowManager.RoadPoint>();
		set_pRoadPoints.Add(pRoadPoint);
		AddConnectedPoints(ref set_pRoadPoints, pRoadPoint, 0, iDepth);

		foreach(Car pCar in Get.AllCars) {
			float fDistanceToRoadPoint = Vector2.Distance(pCar.CurrentLocation, pRoadPoint.vLocation);
			// Example: car lengths 4 and 2 give a clearance of 2 + 1 = 3, so only cars closer than
			// 3 are considered.
			float fMinSpawnClearance = (pCar.Spec.Length * 0.5f) + (pCarSpecAttemptingToSpawn.Length * 0.5f);

			if(fDistanceToRoadPoint < fMinSpawnClearance) {
				//Make sure they're not travelling in a different direction, retrieve a road point any number of traffic points away in the past
				RoadFlowManager.RoadPointConnection pRecentPath = pCar.GetRecentPath(iDepth);
				// The car's path from iDepth points back is compared with the candidate's flow in
				// both directions. The candidate must reach that path's end, and the path's start
				// must reach the candidate, each within iDepth connections.
				RoadFlowManager.RoadPoint pStartPoint = pRecentPath.pStartPoint;
				RoadFlowManager.RoadPoint pEndPoint = pRecentPath.pEndPoint;

				//Check to see whether the car we're close to is coming from a similar path
				if(set_pRoadPoints.Contains(pEndPoint)) {
					//Make sure the road point the car left is also leading to the same destination
					HashSet<RoadFlowManager.RoadPoint> set_pRoadPointsFromStart = new HashSet<RoadFlowManager.RoadPoint>();
					set_pRoadPointsFromStart.Add(pStartPoint);
					AddConnectedPoints(ref set_pRoadPointsFromStart, pStartPoint, 0, iDepth);

					//This may be a performance concern, however this check is necessary to make the arteries of traffic flow look as natural as possible
					if (set_pRoadPointsFromStart.Contains(pRoadPoint)) {
						return true;
					}
				} else {
					//Not the same path
					continue;
				}
			}
		}

		// Nearby cars on unrelated flows, such as the opposite direction, don't block a spawn.
		return false;
	}
	#endregion

	private void DestroyNonStaticCars() {
		// Works on a copy because cars are removed from the list inside the loop.
		List<Car> lst_pCars = new List<Car>(m_lst_pCars);
		for (int i = 0; i < lst_pCars.Count; i++) {
			Car pCar = lst_pCars[i];

			if (!m_set_pStaticCars.Contains(pCar)) {
				m_lst_pCars.Remove(pCar);
				m_set_pStaticCars.Remove(pCar);
				RALREVANEngine.SafeDestroy(ref pCar);
			}
		}
	}

	/// <summary>
	/// Depth-limited walk with no visited check, so a point can be reached along several paths. The
	/// depth limit alone ends the recursion, and the work grows with branching raised to the depth.
	/// </summary>
	private void AddConnectedPoints(ref HashSet<RoadFlowManager.RoadPoint> set_pRoadPoints, RoadFlowManager.RoadPoint pRoadPoint, int iDepth, int iMaxDepth) {
		if (iDepth == iMaxDepth) {
			return;
		}

		foreach(RoadFlowManager.RoadPointConnection pConnection in pRoadPoint.lst_pConnections) {
			set_pRoadPoints.Add(pConnection.pEndPoint);

			AddConnectedPoints(ref set_pRoadPoints, pConnection.pEndPoint, iDepth + 1, iMaxDepth);
		}
	}

	private bool DoesRoadPointHaveConnectionForDirection(RoadFlowManager.RoadPoint pRoadPoint, Direction_2D_Compass eDirection) {
		SmallPointLocation ePointLocation = pRoadPoint.pTrafficData.GetSmallPointLocation(pRoadPoint);
		// The dictionary indexer throws if the point's location has no default direction.
		return RoadDataManager.Get.PointLocation_to_DefaultDirection[ePointLocation] == eDirection;
	}
}
}
