/*
 * Moves a person in a straight line toward a destination at walk speed each tick. It tracks 0-to-1
 * progress against the distance measured at construction, and removes the person from the
 * intersection on arrival or on destroy.
 */
using System;
using Google.Protobuf;
using UnityEngine;
using RALREVAN.Util;

namespace RALREVAN.WB {
	public class PersonAction_CrossIntersection : PersonAction {
		private Vector2			m_vDestination;
		private Intersection	m_pIntersection;
		private float			m_fTotalDistance;
		private float			m_f0to1Progress;



		public PersonAction_CrossIntersection( Person pPerson, Vector2 vDestination, Intersection pIntersection ) : base( pPerson ) {
			m_vDestination		= vDestination;
			m_pIntersection		= pIntersection;

			Vector2 fromPos		= Person.GridLocation;
			m_fTotalDistance	= Vector2.Distance( fromPos, m_vDestination );
		}



		public PersonAction_CrossIntersection( Person pPerson, ByteString pBytes ) : base( pPerson, pBytes ) {
		}



		public float Progress {
			get { return m_f0to1Progress; }
		}



		public override IMessage WriteData() {
			return base.WriteData();
		}



		public override void Handle( float fDeltaTime, out bool bComplete, out float fLeftOverTime ) {
			bComplete		= false;
			fLeftOverTime	= 0;

			Vector2 dir		= m_vDestination - Person.GridLocation;
			float distance	= dir.magnitude;

			if ( distance > 0 ) {
				dir			/= distance;
				distance	-= Person.GetWalkSpeed() * fDeltaTime;

				UpdateProgress( distance );
            
				if ( distance <= 0 ) {
					m_pIntersection.RemovePerson( Person );

					bComplete		= true;
					// Overshoot is turned back into time. With speed 2, delta 0.5 and 0.6 left,
					// distance becomes -0.4 and 0.2 s is handed on.
					fLeftOverTime	= -(distance / Person.GetWalkSpeed());
					distance		= 0;
				}
				
				// The person is placed back from the destination by the remaining distance along
				// the unit direction. After arrival that distance is zero, so the person lands
				// exactly on the destination.
				Person.SetGridLocation( m_vDestination - (dir * distance ), false );
			}
			else {
				// Already at the destination, so the whole tick is returned as leftover time.
				m_pIntersection.RemovePerson( Person );

				bComplete		= true;
				fLeftOverTime	= fDeltaTime;
			}
		}



		public override void Destroy() {
			if ( m_pIntersection != null ) {
				m_pIntersection.RemovePerson( Person );
			}
		}



		public override int GetActionTypeID() {
			return (int)PersonActionType.CrossIntersection;
		}



		protected override void ReadData( ByteString pBytes ) {
			base.ReadData( pBytes );
		}



		private void UpdateProgress( float fDistance ) {
			m_f0to1Progress = RALREVAN.Util.Math.GetClampedValue_0To1( (m_fTotalDistance - fDistance) / m_fTotalDistance );
		}
		
	}
}
