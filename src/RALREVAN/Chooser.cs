using System;
using System.Collections.Generic;
using System.Linq;
using RALREVAN.Util;

namespace RALREVAN
{
	/// <summary>
	/// Draws random choices group by group, limiting how often each value may repeat across the
	/// whole run.
	/// </summary>
	public class Chooser
    {
        #region JSON_Config
        public class JSON_Config : JSON_Base
        {
            #region Properties
			/// <summary>
			/// For the cases where this ChoiceProcessor is supposed to be doing weighted randomness, we may repeat words, but
			/// we want to guarantee that we aren't going to have repeated instances of the same number after X dupes, where
			/// X is tunable per-value.  For example, dragonglass is not going to be spammed as much as dragonglass dragonglass
			/// dragonglass dragonglass.  If X wants to be 4, in the external text we will include 
			/// "MaxTotalCounts" : {"Dragonglass" : 4}.
			/// </summary>
			public int MaxTotalCountsPerChoice;
			/// <summary>
			/// When set, only the values listed here are limited, and any value not listed has no
			/// limit.
			/// </summary>
			public Dictionary<string, int> MaxTotalCounts;

            public JSON_ChoiceGroup[] ChoiceGroups;
            public class JSON_ChoiceGroup
            {
                #region Properties
				/// <summary>
				/// For the case where we need to know how many random names we need to want for each line.  For example, 2-3 verbs,
				/// aside from the name that goes in front of them, which would be a single element.  So in cases where the final result
				/// needs to match the number of % characters in the name formatting string we send in, we want to use one of these
				/// lines.  The header should specify whether or not the data after it is a list of weighted name combinations, or if
				/// it's just random choices with even weighting.
				/// 
				/// If no membership is present, we revert to a weight of 1 per value.  I.E. {"4":1} will yield 4 random names per line.
				/// If this is null, we ignore it.
				/// </summary>
				public int[] NumChoicesInGroup_Unweighted;
				/// <summary>
				/// Keys are count strings that are parsed with int.Parse, so a key that is not a
				/// number throws.
				/// </summary>
				public Dictionary<string, int> NumChoicesInGroup_Weighted;

				/// <summary>
				/// Used only when Choices_Weighted is null.
				/// </summary>
				public string[] Choices_Unweighted;
                public Dictionary<string, int> Choices_Weighted;
                #endregion //Properties
            }//JSON_ChoiceGroup
            #endregion //Properties
        }//JSON_Config
        #endregion //JSON_Config

        #region Properties
        private JSON_Config m_jConfig;

		//These markers basically work together in a trickle-down fashion.  The first marker will go until it runs out, and then move onto
		//the next one.  this is the tracker for the index of the ChoiceGroup we are working with, same for each group the NumNamesRemaining
		//value is set to how many names we need to pull from this index, and the reason we need to set this is in the case where we
		//have weighted random selections for this number as well, which we will in the case of last/dragonglass/dragonglassdragonglass
		//for scales/wings respectively.
		private int m_iChoiceGroupIndex;
		private int m_iNumChoicesRemainingAtCurrentGroupIndex;
        /// <summary>
        /// Counts how many times each value was returned since the last Reset, across all groups.
        /// </summary>
        private Dictionary<string, int> m_dct_strChoice_to_iCount = new Dictionary<string, int>();
        #endregion //Properties

        #region Interface
        public Chooser(JSON_Config jConfig)
		{
			m_jConfig = jConfig;

			// Sets up the first group, so a draw can be made right after construction.
			Reset();
		}//Chooser

		/// <summary>
		/// Resets the steppers that have been set here already, among other things.
		/// </summary>
		public void Reset()
		{
			m_dct_strChoice_to_iCount.Clear();
            m_iChoiceGroupIndex = 0;

			DetermineNumChoicesInCurrentGroup();
		}//Reset

		/// <summary>
		/// Get Next Name
		/// </summary>
		/// <returns></returns>
		public string GetNextChoice()
        {
			//Cache the current choice group
			JSON_Config.JSON_ChoiceGroup pChoicesGroup = m_jConfig.ChoiceGroups[m_iChoiceGroupIndex];

			//get a new string by iterating over it until we get one tha fits the parameterss, then we return it.
			string strNewChoice;
			// Draws again until a value is under its limit. If every possible value has reached
			// its limit, the first draw is taken as it is.
			bool bAnyUnderLimit = HasChoiceUnderLimit(pChoicesGroup);
			while( true )
			{
				//Break it down by choice group
				if( pChoicesGroup.Choices_Weighted != null )
				{
					//randomly pick a value from the ChoicesGroup list
					strNewChoice = RALREVAN.Util.Math.GetRandomKeyForWeights(pChoicesGroup.Choices_Weighted);
				}//if this has weighted randomness built in
				else
				{
					//randomly pick a value from the ChoicesGroup list
					strNewChoice = pChoicesGroup.Choices_Unweighted.GetRandomMember<string>();
				}//if there is only unweighted randomness

				if( !bAnyUnderLimit )
				{
					break;
				}//if no value in this group can stay under its limit

                //In the case where we have set value limits and we are specifying which values we are keeping track of, we need to fulfill that here,
                //and the case where if we are only limiting max counts per chocie, we will check that here.  Otherwise, we are not adding a vaue, and
                //we are good to go.
                if( m_jConfig.MaxTotalCounts !=  null )
                {
                    int iMaxUses;
                    if( m_jConfig.MaxTotalCounts.TryGetValue(strNewChoice, out iMaxUses) )
                    {
                        if( m_dct_strChoice_to_iCount.TryGetValueOrReturnDefault(strNewChoice) < iMaxUses )
                        {
                            break;
                        }//if we haven't used this too many times yet
                    }//if we are tracking this value
                    else
                    {
                        break;
                    }//if we didn't find the specific constraint
                }//if we are only tracking specific values
                else if( m_jConfig.MaxTotalCountsPerChoice > 0 )
                {
                    if( m_dct_strChoice_to_iCount.TryGetValueOrReturnDefault(strNewChoice) < m_jConfig.MaxTotalCountsPerChoice )
                    {
                        break;
                    }//if we havent' used this too many times yet
                }//if we are only using the max time aspect here
                else
                {
                    break;
                }//if there are no uses constraints on this, go ahead and break
            }//while true

			//Decrement the value here, and change the choice Group if we are at zero remaining chocies
			m_iNumChoicesRemainingAtCurrentGroupIndex -= 1;
			// A count of -1 (no groups left) never reaches zero here, so the index only moves on
			// while groups remain.
			if( m_iNumChoicesRemainingAtCurrentGroupIndex == 0 )
			{
				//We move onto the next ChoiceGroup
				m_iChoiceGroupIndex += 1;

				//Determine how many choices we should pick from this group
				DetermineNumChoicesInCurrentGroup();
			}//if we are out of choices for this particular group but not for the new name

			//Increment the usage count for the string.
			m_dct_strChoice_to_iCount[strNewChoice] = m_dct_strChoice_to_iCount.TryGetValueOrReturnDefault(strNewChoice) + 1;
			
			return strNewChoice;
		}//GetNextChoice

        /// <summary>
        /// Turns false once DetermineNumChoicesInCurrentGroup runs past the last group and sets the
        /// count to -1.
        /// </summary>
        public bool HasChoicesRemaining()
        {
			return m_iNumChoicesRemainingAtCurrentGroupIndex > 0;
        }//HasChoicesRemaining
		#endregion //Interface

		#region Internal
		/// <summary>
		/// True when at least one value that the group can draw is still under its limit.
		/// </summary>
		private bool HasChoiceUnderLimit(JSON_Config.JSON_ChoiceGroup pChoicesGroup)
		{
			IEnumerable<string> candidates = pChoicesGroup.Choices_Weighted != null
				? pChoicesGroup.Choices_Weighted.Where(kvp => kvp.Value > 0).Select(kvp => kvp.Key)
				: (IEnumerable<string>)pChoicesGroup.Choices_Unweighted;
			foreach( string strCandidate in candidates )
			{
				int iCount = m_dct_strChoice_to_iCount.TryGetValueOrReturnDefault(strCandidate);
				if( m_jConfig.MaxTotalCounts != null )
				{
					int iMaxUses;
					if( !m_jConfig.MaxTotalCounts.TryGetValue(strCandidate, out iMaxUses) || iCount < iMaxUses )
					{
						return true;
					}
				}
				else if( m_jConfig.MaxTotalCountsPerChoice > 0 )
				{
					if( iCount < m_jConfig.MaxTotalCountsPerChoice )
					{
						return true;
					}
				}
				else
				{
					return true;
				}
			}
			return false;
		}//HasChoiceUnderLimit

		/// <summary>
		/// Changes the values given our new marker index, which may or may not endure a ChoiceGroup change in its own right.
		/// </summary>
		private void DetermineNumChoicesInCurrentGroup()
		{
			//Iterate until we find a group that has a number of things to process here.
			while( true )
			{
				//We have expectations as to what this data is going to have in it already, but just in case...
				if( m_iChoiceGroupIndex >= m_jConfig.ChoiceGroups.Length )
				{
					// -1 marks that all groups are used up.
					m_iNumChoicesRemainingAtCurrentGroupIndex = -1;

					//done.
					break;
				}//if we don't have any more values
				else
				{
					//Cache the current choice group
					JSON_Config.JSON_ChoiceGroup pChoicesGroup = m_jConfig.ChoiceGroups[m_iChoiceGroupIndex];

					//Determine how many choices we want to take from the pool in this particular group
					if( pChoicesGroup.NumChoicesInGroup_Unweighted != null )
					{
						m_iNumChoicesRemainingAtCurrentGroupIndex = RALREVAN.Util.Math.GetRandomValueInRange(pChoicesGroup.NumChoicesInGroup_Unweighted[0],
							 pChoicesGroup.NumChoicesInGroup_Unweighted[1]);
					}//if we are setting these in a range
					else if( pChoicesGroup.NumChoicesInGroup_Weighted != null )
					{
						//Get the weighted message, and it will have a string as its key, so convert it to an int.
						string strWeightedMessage = RALREVAN.Util.Math.GetRandomKeyForWeights(pChoicesGroup.NumChoicesInGroup_Weighted);
						m_iNumChoicesRemainingAtCurrentGroupIndex = int.Parse(strWeightedMessage);
					}//if we are using discrete weights, which is common in the case we are pulling from before
					else
					{
						// A group with no count settings yields exactly one choice.
						m_iNumChoicesRemainingAtCurrentGroupIndex = 1;
					}//if we did not specify this

					//If we actually got a real value, we are done, otherwise, we move onto the next one.
					if( m_iNumChoicesRemainingAtCurrentGroupIndex == 0 )
					{
						//We move onto the next ChoiceGroup
						m_iChoiceGroupIndex += 1;
					}//if this isn't a real value and we are out of bounds
					else
					{
						//done.
						break;
					}//if this is a real value
				}//if we are not out of bounds on this array
			}//while we dont' definitively know yet.
		}//DetermineNumChoicesInCurrentGroup
		#endregion //Internal
    }//Chooser
}//RALREVAN
