/*
 * Builds a set of AI states for one named group from JSON data, then hands out their actions one
 * at a time. The constructor draws one state per weighted slot of the group and keeps a draw only
 * if CheckState finds its location and animation nodes in the world. GetNextAction walks the
 * current state's action list. When that list runs out or the state's end time passes, it picks a
 * new state by each state's time-of-day weights and sets that state's end time. WriteData and the
 * ByteString constructor save and restore the state names, the current state and its end time, but
 * not the action index.
 */
using System.Collections.Generic;
using Google.Protobuf;

namespace RALREVAN.WB
{
    public class AIStateManager
    {
        /// <summary>
        /// Seconds in a day; State.UpdateEndTime adds it to handle condition windows that cross
        /// midnight.
        /// </summary>
        private const int sc_iNumRealSecondsInRealDay = 86400;
        /// <summary>
        /// States keyed by name; these keys are what WriteData saves and what ReadData rebuilds
        /// from the JSON states.
        /// </summary>
        private Dictionary<string, State> m_dct_strName_to_pStates;
        /// <summary>
        /// Null until the first GetNextAction or a restored save; GetCurrentAction returns null
        /// while it is.
        /// </summary>
        private State m_pCurrentState;

        public AIStateManager(string strGroupName)
        {
            m_dct_strName_to_pStates = new Dictionary<string, State>();
            Dictionary<string, Dictionary<string, int>[]> dctGroups = JSONData.Get.AIStates.Groups;
            Dictionary<string, JSON_AIStates.AIState_State> dctStates = JSONData.Get.AIStates.States;
            List<string> lstFinalStates = new List<string>();

            // Each entry of the group is one slot of weighted candidate names, and one name is
            // kept per slot. Names must differ across slots, because Dictionary.Add throws on a
            // repeated key.
            foreach (Dictionary<string, int> dctState in dctGroups[strGroupName])
            {
                HashSet<string> setTested = new HashSet<string>();
                // Draws until a name passes CheckState or every distinct name in the slot has
                // failed. Redrawing a name that already failed only reaches the else branch again,
                // so the count grows by distinct names only.
                while (true)
                {
                    string strName = Util.Math.GetRandomKeyForWeights(dctState);
                    JSON_AIStates.AIState_State pState = dctStates[strName];
                    if (!setTested.Contains(strName) && CheckState(pState))
                    {
                        m_dct_strName_to_pStates.Add(strName, new State(strName, dctStates[strName]));
                        break;
                    }
                    else
                    {
                        setTested.Add(strName);
                        // Every candidate failed, so a name is drawn again without checking and
                        // held back until all slots are done.
                        if (setTested.Count == dctState.Count)
                        {
                            strName = Util.Math.GetRandomKeyForWeights(dctState);
                            lstFinalStates.Add(strName);
                            break;
                        }
                    }
                }
            }

            // Fallback names join the dictionary after every name that passed, under the same rule
            // that a repeated name makes Add throw.
            foreach (string strName in lstFinalStates)
            {
                m_dct_strName_to_pStates.Add(strName, new State(strName, dctStates[strName]));
            }
        }

        public AIStateManager(ByteString pBytes)
        {
            ReadData(pBytes);
        }
        /// <summary>
        /// Saves only the state names and, when a state is active, its name and end time; ReadData
        /// rebuilds the position in the action list.
        /// </summary>
        public IMessage WriteData()
        {
            AIStateManagerData pData = new AIStateManagerData();
            foreach (KeyValuePair<string, State> pState in m_dct_strName_to_pStates)
            {
                pData.NameToStatesKeys.Add(pState.Key);
            }
            if (m_pCurrentState == null)
            {
                pData.HasCurrentState = false;
            }
            else
            {
                pData.HasCurrentState = true;
                pData.CurrentStateName = m_pCurrentState.Name;
                pData.CurrentStateEndTime = m_pCurrentState.EndTime;
            }
            return pData;
        }


        #region Action Management

        public Action GetCurrentAction()
        {
            if (m_pCurrentState == null)
            {
                return null;
            }
            return m_pCurrentState.GetCurrentAction();
        }

        /// <summary>
        /// Returns the current state's actions in order while its end time has not passed;
        /// otherwise it picks a new state. A state whose conditions all miss the time of day gets
        /// weight 0. The new state's first action skips the time check, since its end time was just
        /// set.
        /// </summary>
        public Action GetNextAction()
        {
            Action pAction = null;
            if (m_pCurrentState != null)
            {
                pAction = m_pCurrentState.GetNextAction(true);

            }
            if (pAction == null)
            {
                int iCurrentTime = (int)GameTimeManager.Get.GetGameTimeOfDay();

                List<float> lstWeights = new List<float>();
                List<State> lstStates = new List<State>();
                foreach (State pState in m_dct_strName_to_pStates.Values)
                {
                    lstWeights.Add(pState.GetWeightForTime(iCurrentTime));
                    lstStates.Add(pState);
                }

                // lstWeights and lstStates are filled in the same order, so the returned index
                // selects the matching state.
                int iIndex = RALREVAN.Util.Math.GetRandomIndexForWeights(lstWeights);
                m_pCurrentState = lstStates[iIndex];
                m_pCurrentState.UpdateEndTime(iCurrentTime);
                pAction = m_pCurrentState.GetNextAction(false);
            }

            return pAction;
        }


        #endregion
        #region Private Functions

        /// <summary>
        /// Looks each saved name up again in the JSON states, so a name no longer in the data
        /// throws KeyNotFoundException.
        /// </summary>
        protected void ReadData(ByteString pBytes)
        {
            Dictionary<string, JSON_AIStates.AIState_State> dctStates = JSONData.Get.AIStates.States;
            AIStateManagerData pData = new AIStateManagerData();
            pData.MergeFrom(pBytes);

            m_dct_strName_to_pStates = new Dictionary<string, State>(pData.NameToStatesKeys.Count);
            for (int i = 0; i < pData.NameToStatesKeys.Count; i++)
            {
                string strName = pData.NameToStatesKeys[i];
                m_dct_strName_to_pStates.Add(strName, new State(strName, dctStates[strName]));
            }
            if (pData.HasCurrentState)
            {
                m_pCurrentState = m_dct_strName_to_pStates[pData.CurrentStateName];
                m_pCurrentState.EndTime = pData.CurrentStateEndTime;
                // Advances the restored state past its first action, so GetCurrentAction returns
                // that action after a load.
                m_pCurrentState.GetNextAction(false);
            }
        }

        /// <summary>
        /// Any state without a Location passes. Otherwise an empty object list fails, the first
        /// world object with that ID is cast to BuildingObject (the cast throws for another type),
        /// and every action's node must have an animation point in that building.
        /// </summary>
        private bool CheckState(JSON_AIStates.AIState_State pState)
        {
            if (pState.Location != null)
            {
                List<WorldObject> lst_pBuildings = WorldObjectOrganizer.Get.GetWorldObjectsWithID(pState.Location);
                if (lst_pBuildings.Count == 0)
                {
                    return false;
                }
                BuildingObject pBuilding = (BuildingObject)lst_pBuildings[0];
                if (pBuilding == null)
                {
                    return false;
                }
                foreach (JSON_AIStates.AIGraph_Action pAction in pState.Actions)
                {
                    if (pBuilding.GetPointWithAnimation(pAction.Node) == null)
                    {
                        return false;
                    }
                }
            }
            return true;

        }

        #endregion
        #region Nested Classes

        /// <summary>
        /// Parsed from a state's LocationType text; State uses Specific when the text is absent.
        /// </summary>
        public enum LocationType
        {
            Specific,
            Home,
            Any,
        }

        /// <summary>
        /// Chooses how NotifyDestinationReached sets an action's end time: Remaining keeps the
        /// state's end, Partial caps its own duration at the state's end, and Full uses its own
        /// duration alone.
        /// </summary>
        public enum DurationType
        {
            Remaining,
            Partial,
            Full,
        }

        public class Action
        {
            private string m_strStateName;
            private LocationType m_eLocationType;
            private string m_strLocation;
            private DurationType m_eDurationType;
            private string m_strNode;
            private int m_iDuration;
            private long m_iEndTime;
            private int m_iEndBuffer;

            public Action(string strStateName, LocationType eLocationType, string strLocation, JSON_AIStates.AIGraph_Action pAction)
            {
                m_strStateName = strStateName;
                m_eLocationType = eLocationType;
                m_strLocation = strLocation;
                // Enum.Parse throws on text that names no DurationType. For Remaining the Duration
                // text is never read, so it may be absent.
                m_eDurationType = (DurationType)System.Enum.Parse(typeof(DurationType), pAction.Type);
                m_strNode = pAction.Node;
                if (m_eDurationType != DurationType.Remaining)
                {
                    m_iDuration = pAction.Duration.String.GetSecondsFromTimeText();
                }
                m_iEndBuffer = pAction.EndBuffer == null ? 0 : pAction.EndBuffer.GetSecondsFromTimeText();
            }

            public string StateName
            {
                get { return m_strStateName; }
            }
            public LocationType LocationType
            {
                get { return m_eLocationType; }
            }
            public int LocationInstanceID
            {
                get
                {
                    // Looks up the first world object with the location ID on every read; an empty
                    // list throws.
                    List<WorldObject> lst_pObjects = WorldObjectOrganizer.Get.GetWorldObjectsWithID(m_strLocation);
                    return lst_pObjects[0].UniqueInstanceID;
                }
            }
            public string Node
            {
                get { return m_strNode; }
            }
            public long EndTime
            {
                get { return m_iEndTime; }
            }

            public void UpdateEndTime(long iStateEndTime)
            {
                m_iEndTime = iStateEndTime;
            }

            /// <summary>
            /// Example with state end 1000, now 900 and duration 300: Remaining keeps 1000, Partial
            /// takes min(1200, 1000) = 1000, and Full sets 1200. In every case a value from
            /// GetRandomValueInRange(0, EndBuffer) is then added.
            /// </summary>
            public void NotifyDestinationReached()
            {
                long iCurrentTime = (long)GameTimeManager.Get.GetAbsoluteGameTime();
                switch (m_eDurationType)
                {
                    case DurationType.Remaining:
                        break;
                    case DurationType.Partial:
                        m_iEndTime = System.Math.Min(iCurrentTime + m_iDuration, m_iEndTime);
                        break;
                    case DurationType.Full:
                        m_iEndTime = iCurrentTime + m_iDuration;
                        break;
                }
                m_iEndTime += Util.Math.GetRandomValueInRange(0, m_iEndBuffer);
            }
        }

        /// <summary>
        /// Holds one state's conditions and ordered actions. m_iCurrentActionIndex is one past the
        /// last action handed out, so 0 means none has been handed out yet.
        /// </summary>
        private class State
        {
            private string m_strName;
            private LocationType m_eLocationType;
            private long m_iEndTime;

            private List<Condition> m_lst_pConditions;
            private List<Action> m_lst_pActions;
            private int m_iCurrentActionIndex;

            public State(string strName, JSON_AIStates.AIState_State pState)
            {
                m_strName = strName;
                // A missing LocationType defaults to Specific; every action receives this type and
                // the state's Location text.
                if (pState.LocationType != null)
                {
                    m_eLocationType = (LocationType)System.Enum.Parse(typeof(LocationType), pState.LocationType);
                }
                else
                {
                    m_eLocationType = LocationType.Specific;
                }
                m_lst_pConditions = new List<Condition>(pState.Conditions.Count);
                foreach (JSON_AIStates.AIGraph_Condition pCondition in pState.Conditions)
                {
                    m_lst_pConditions.Add(new Condition(pCondition));
                }
                m_lst_pActions = new List<Action>(pState.Actions.Count);
                foreach (JSON_AIStates.AIGraph_Action pAction in pState.Actions)
                {
                    m_lst_pActions.Add(new Action(m_strName, m_eLocationType, pState.Location, pAction));
                }
            }

            public string Name
            {
                get { return m_strName; }
            }
            public long EndTime
            {
                get { return m_iEndTime; }
                set { m_iEndTime = value; }
            }

            /// <summary>
            /// Returns the weight of the first condition whose window holds iTime, or 0 if none
            /// does. Both bounds are inclusive. A window with StartTime &gt; EndTime crosses
            /// midnight: with Start 79200 and End 21600, times 80000 and 3600 match but 50000 does
            /// not.
            /// </summary>
            public float GetWeightForTime(int iTime)
            {
                foreach (Condition pCondition in m_lst_pConditions)
                {
                    if ((pCondition.StartTime > pCondition.EndTime &&
                        (iTime >= pCondition.StartTime || iTime <= pCondition.EndTime)) ||
                        (iTime >= pCondition.StartTime && iTime <= pCondition.EndTime))
                    {
                        return pCondition.Weight;
                    }
                }
                return 0;
            }

            /// <summary>
            /// Sets the end time to now plus the seconds left in the matching window. Wrapped
            /// example with Start 79200 and End 21600: current 82800 gives 108000 - 82800 = 25200;
            /// current 3600 becomes 90000 and gives 18000. Here wrapped bounds are exclusive, the
            /// last matching window wins, and if none matches the end time is left unchanged.
            /// </summary>
            public void UpdateEndTime(int iCurrentTime)
            {
                long iAbsoluteTime = (long)GameTimeManager.Get.GetAbsoluteGameTime();
                foreach (Condition pCondition in m_lst_pConditions)
                {
                    if (pCondition.StartTime > pCondition.EndTime)
                    {
                        if (iCurrentTime > pCondition.StartTime || iCurrentTime < pCondition.EndTime)
                        {
                            int iEndTime = pCondition.EndTime + sc_iNumRealSecondsInRealDay;
                            if (iCurrentTime < pCondition.StartTime)
                            {
                                iCurrentTime += sc_iNumRealSecondsInRealDay;
                            }
                            m_iEndTime = iAbsoluteTime + (iEndTime - iCurrentTime);
                        }
                    }
                    else if (iCurrentTime >= pCondition.StartTime && iCurrentTime <= pCondition.EndTime)
                    {
                        m_iEndTime = iAbsoluteTime + (pCondition.EndTime - iCurrentTime);
                    }
                }
            }

            public Action GetCurrentAction()
            {
                if (m_iCurrentActionIndex == 0)
                {
                    return null;
                }
                return m_lst_pActions[m_iCurrentActionIndex - 1];
            }

            /// <summary>
            /// Returns null and rewinds to the first action when the list is used up or, if
            /// bCheckTime is set, when the state's end time has passed. Each action handed out is
            /// given the state's current end time.
            /// </summary>
            public Action GetNextAction(bool bCheckTime)
            {
                if (m_iCurrentActionIndex == m_lst_pActions.Count)
                {
                    m_iCurrentActionIndex = 0;
                    return null;
                }
                if (bCheckTime && (long)GameTimeManager.Get.GetAbsoluteGameTime() >= m_iEndTime)
                {
                    m_iCurrentActionIndex = 0;
                    return null;
                }
                Action pAction = m_lst_pActions[m_iCurrentActionIndex];
                ++m_iCurrentActionIndex;
                pAction.UpdateEndTime(m_iEndTime);
                return pAction;
            }
        }

        /// <summary>
        /// A time-of-day window and its weight, with both bounds converted by
        /// GetSecondsFromTimeText.
        /// </summary>
        private class Condition
        {
            public int StartTime;
            public int EndTime;
            public float Weight;

            public Condition(JSON_AIStates.AIGraph_Condition pCondition)
            {
                StartTime = pCondition.StartTime.GetSecondsFromTimeText();
                EndTime = pCondition.EndTime.GetSecondsFromTimeText();
                Weight = pCondition.Weight;
            }
        }
        #endregion
    }
}
