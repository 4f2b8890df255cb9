/*
 * Runs a set of states, each given by optional enter, update and exit callbacks and numbered from
 * 0 in the order AddState adds them. The current index starts at 0, so state 0 is the initial
 * state; Initialize runs its enter callback and Shutdown runs the current state's exit callback.
 * SetState runs exit, then enter, around the switch and restarts the time counter. Only the
 * current index and that time are saved and loaded through the JSON methods.
 */
using System;
using System.Collections.Generic;

namespace RALREVAN
{
	public class StateMachine : RALREVAN.Util.Serializable
	{
		// JSON
		// ----------------------------------------------------------------
		public void SerializeTo(RALREVAN.Util.JSON_Base jBaseValue)
		{
			JSONSpec jValue = (JSONSpec)jBaseValue;
			
			jValue.currentState = m_iCurrentState;
			jValue.timeInState = m_fTimeInState;
		}
		
		public void DeserializeFrom(RALREVAN.Util.JSON_Base jBaseValue)
		{
			JSONSpec jValue = (JSONSpec)jBaseValue;
			
			// Loading sets the index and the time directly, without calling any exit or enter
			// callback.
			m_iCurrentState = jValue.currentState;
			m_fTimeInState = jValue.timeInState;
		}
		
		public class JSONSpec : RALREVAN.Util.JSON_Base
		{
			public void Serialize(StateMachine stateMachine)
			{
				stateMachine.SerializeTo(this);
			}
			
			public void Deserialize(StateMachine stateMachine)
			{
				stateMachine.DeserializeFrom(this);
			}
			
			public float timeInState;
			public int currentState;
		}
		
		// Public
		// ----------------------------------------------------------------
		public void Initialize()
		{
			Enter();
		}
		
		public void Shutdown()
		{
			Exit();
		}
		
		public void AddState(fnPtr_void fnEnter, fnPtr_float fnUpdate, fnPtr_void fnExit, string strName)
		{
			fnPtr_void enter = fnEnter;
			fnPtr_float update = fnUpdate;
			fnPtr_void exit = fnExit;
			m_lst_fnPtr_Enter.Add(enter);
			m_lst_fnPtr_Update.Add(update);
			m_lst_fnPtr_Exit.Add(exit);

			m_lst_strStateNames.Add(strName);
		}

		public void Update(float fDeltaTime)
		{
			// Time advances even when the state has no update callback.
			m_fTimeInState += fDeltaTime;
			
			if (m_lst_fnPtr_Update[m_iCurrentState] != null)
				m_lst_fnPtr_Update[m_iCurrentState](fDeltaTime);
		}
		
		public int GetState()
		{
			return m_iCurrentState;
		}
		
		public void SetState(int iState)
		{
			// Setting the current state again does nothing: no callbacks run and the time is not
			// reset.
			if (m_iCurrentState == iState)
				return;

			// iState must be the index of an added state, because the old state's exit callback
			// runs before the new index is looked up.
			if (m_lst_fnPtr_Exit[m_iCurrentState] != null)
				m_lst_fnPtr_Exit[m_iCurrentState]();
			
			m_iCurrentState = iState;
			m_fTimeInState = 0;
			
			if (m_lst_fnPtr_Enter[m_iCurrentState] != null)
				m_lst_fnPtr_Enter[iState]();
		}
		
		public void ResetTimeInState()
		{
			m_fTimeInState = 0;
		}
		
		public float GetTimeInState()
		{
			return m_fTimeInState;
		}
		
		public void EnableDebugInfo()
		{
			m_bEnableDebugInfo = true;
		}
		
		public void DisableDebugInfo()
		{
			m_bEnableDebugInfo = false;
		}
		
		// Private
		// ----------------------------------------------------------------
		void Enter()
		{
			if (m_lst_fnPtr_Enter[m_iCurrentState] != null)
				m_lst_fnPtr_Enter[m_iCurrentState]();
		}
		
		void Exit()
		{
			if (m_lst_fnPtr_Exit[m_iCurrentState] != null)
				m_lst_fnPtr_Exit[m_iCurrentState]();
		}

		float m_fTimeInState;
		int m_iCurrentState;
		
		bool m_bEnableDebugInfo;
		
		public delegate void fnPtr_void();
		public delegate void fnPtr_float(float fDeltaTime);
	
		List<string> m_lst_strStateNames = new List<string>();

		List<fnPtr_void> m_lst_fnPtr_Enter = new List<fnPtr_void>();
		List<fnPtr_float> m_lst_fnPtr_Update = new List<fnPtr_float>();
		List<fnPtr_void> m_lst_fnPtr_Exit = new List<fnPtr_void>();

	};
}
