/*
 * Wraps one building's upgrade order for the simulation. It caches the building's upgrade cost at
 * construction and a progress value that SimulationManager computes for that cost. Instances sort
 * by that progress, highest first.
 */
using UnityEngine;
using System;
using Game;
using RALREVAN;
using RALREVAN.WB;
using UnityEngine.UI;

namespace Game {
public class SimulationHouseOrderData : System.IComparable< SimulationHouseOrderData > {
	//
	//	Member Variables
	//

	//	Construction 
	private BuildingObject				m_pBuildingObject;
	private ResourceCollection			m_pUpgradeCost;

	/// <summary>
	/// Stays -1 until SetPriority is called.
	/// </summary>
	private int							m_iPriority = -1;
	private float						m_fInitialProgressThroughOrder = -1f;



	//
	//	Interface
	//

	public SimulationHouseOrderData( BuildingObject pBuildingObject ) {
		m_pBuildingObject = pBuildingObject;
		m_pUpgradeCost = m_pBuildingObject.GetResourceRequirementForUpgrade();

		UpdateProgressThroughOrder();
	}

	//	Required to do an argument sort of these guys
	public int							CompareTo( SimulationHouseOrderData pOther ) {
		if( ProgressThroughOrder > pOther.ProgressThroughOrder ) {
			return -1;
		}
		else
		if( ProgressThroughOrder < pOther.ProgressThroughOrder ) {
			return 1;
		}
		return 0;
	}

	public void							SetPriority( int iPriority ) {
		m_iPriority = iPriority;
	}

	public void							UpdateProgressThroughOrder() {
		// Progress is refreshed only here, so it keeps its previous value until this is called
		// again.
		m_fInitialProgressThroughOrder = SimulationManager.Get.GetProgressThroughOrder( m_pUpgradeCost );
	}





	//
	//	Accessors
	//

	public BuildingObject				Building						{ get { return m_pBuildingObject; } }
	public ResourceCollection			UpgradeCost						{ get { return m_pUpgradeCost; } }
	public int							Priority						{ get { return m_iPriority; } }
	public float						ProgressThroughOrder			{ get { return m_fInitialProgressThroughOrder; } }

};

}
