/*
 * Keeps one current tint colour for a shared set of objects and changes it as mode notifications
 * arrive. Selection, deselection and finishing a placement or hold-over set it back to white.
 * Placement that is allowed, or a unique object held over, starts a pulse between white and the
 * cycle colour. Placement that is not allowed shows a steady cannot-place colour. A unique world
 * object starts a second pulse toward the unique-available colour, and only
 * Notify_UniqueWorldObjectEnded stops it. Both pulses share one cycle time and period; Update
 * advances that time each frame, and the caller reads CurrentColor.
 */
using UnityEngine;

namespace RALREVAN.WB
{
	/// <summary>
	/// Works with a ColorTinter to take context into account when tinting a common set of objects.
	/// </summary>
	public class ContextualTinter
	{
		// Construction
		public ContextualTinter(Color cycleColor, Color uniqueAvailableColor, Color cannotPlaceColor, float fCyclePeriod)
		{
			m_cycleColor = cycleColor;
			m_uniqueAvailableColor = uniqueAvailableColor;
			m_cannotPlaceColor = cannotPlaceColor;
			m_fColorCyclePeriod = fCyclePeriod;
		}
		
		// Accessors
		public Color CurrentColor
		{
			get { return m_currentColor; }
		}
		
		// Notifications of mode changes
		public void Notify_Selected()
		{
			m_currentColor = Color.white;
			m_bCycleEnabled = false;
		}
		
		public void Notify_Deselected()
		{
			m_currentColor = Color.white;
			m_bCycleEnabled = false;
		}
		
		public void Notify_BeingPlaced( bool bCanPlace )
		{
			if(bCanPlace)
			{
				// The phase restarts only when the pulse was off, so repeated calls during a drag
				// do not snap it back to white. Update(0f) then applies the colour at once without
				// advancing time.
				if(!m_bCycleEnabled)
					m_fColorCycleTime = 0f;
				m_bCycleEnabled = true;
				
				Update( 0f );
			}
			else
			{
				m_currentColor = m_cannotPlaceColor;
				m_bCycleEnabled = false;
			}
		}
		
		public void Notify_DoneBeingPlaced()
		{
			m_currentColor = Color.white;
			m_bCycleEnabled = false;
		}
		
		public void Notify_UniqueWorldObjectBegan()
		{
			// The cycle time is shared with the placement pulse, so this reset also restarts that
			// pulse's phase if it is running.
			if(!m_bCycleWhitener_Enabled)
				m_fColorCycleTime = 0f;
			m_bCycleWhitener_Enabled = true;
			
			Update( 0f );
		}
		
		public void Notify_UniqueObjectHeldOver()
		{
			if(!m_bCycleEnabled)
				m_fColorCycleTime = 0f;
			m_bCycleEnabled = true;
			
			Update( 0f );
		}
		
		public void Notify_UniqueObjectHeldOver_Finished()
		{
			m_currentColor = Color.white;
			m_bCycleEnabled = false;
		}
		
		public void Notify_UniqueWorldObjectEnded()
		{
			m_currentColor = Color.white;
			m_bCycleWhitener_Enabled = false;
		}
		
		// Frame update
		public bool Update( float fDeltaTime )
		{
			// The placement pulse takes precedence, so while it runs the unique-available pulse is
			// not shown and is not advanced.
			if(m_bCycleEnabled)
			{
				m_fColorCycleTime += fDeltaTime;
				// The weight goes from 0 to 1 and back over one period P. At t=0 the weight is
				// 0.5-0.5·cos0 = 0, giving white. At t=P/2 it is 0.5+0.5 = 1, giving the full
				// cycle colour. At t=P it is 0 again.
				m_currentColor = Color.Lerp( Color.white, m_cycleColor, 0.5f + 0.5f * (-Mathf.Cos( m_fColorCycleTime * Mathf.PI*2f / m_fColorCyclePeriod )) );
			}
			else if(m_bCycleWhitener_Enabled)
			{
				m_fColorCycleTime += fDeltaTime;
				m_currentColor = Color.Lerp( Color.white, m_uniqueAvailableColor, 0.5f + 0.5f * (-Mathf.Cos( m_fColorCycleTime * Mathf.PI*2f / m_fColorCyclePeriod )) );
			}
			
			// A true result means the colour is still changing and Update should keep being
			// called. A steady colour or white returns false.
			return m_bCycleEnabled || m_bCycleWhitener_Enabled;
		}
		
		
		// Private fields
		private bool m_bCycleEnabled;
		private float m_fColorCycleTime;
		private Color m_cycleColor;
		private Color m_uniqueAvailableColor;
		private Color m_cannotPlaceColor;
		private float m_fColorCyclePeriod;
		private Color m_currentColor = Color.white;
		private bool m_bCycleWhitener_Enabled;
	}
}
