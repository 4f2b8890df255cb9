/*
 * Builds the user-info menu for a visited homeworld in two stages: first from local upgrade and XP
 * counts, then from three server counts fetched one after another. Create clears any previous
 * state through Destroy and starts FetchData as a tracked coroutine. FetchData builds the menu at
 * once, then waits on the follower, recent-visitor and like requests in turn. Each request writes
 * into the shared m_pServerDataResults object, which is finally assigned to m_pCreateData. Destroy
 * stops every tracked coroutine, including these fetches, before tearing down the base menu.
 */
using System.Collections;

using Ralrevan.Gameserver.Worldbuilder.Proto;

using static RALREVAN.ServerCommunication;
using RALREVAN.TK2D;

namespace RALREVAN.WB
{
	/// <summary>
	/// A specialized menu that displays a specific user's information. This menu takes advantage of
	/// the ServerCommunication system to grab the information. Use this instance if you are accessing
	/// the menu from a user you are visting.
	/// </summary>
	public class Menu_UserInfo_Visitor : Menu_UserInfoBase
	{
		#region Vars
		/// <summary>
		/// Holds the most recently constructed menu; the finalizer clears it only while it still
		/// points at the dying object, so an older instance cannot unset a newer one.
		/// </summary>
		private static Menu_UserInfo_Visitor s_instance;
		private IEnumerator m_corFetchCreationData;
		/// <summary>
		/// Created once per instance and never reset, so a request that fails keeps whatever value
		/// an earlier fetch stored in that field.
		/// </summary>
		private CreateData m_pServerDataResults = new CreateData();
		#endregion

        #region Constructors
        public Menu_UserInfo_Visitor(): base()
        {
			s_instance = this;
        }
        #endregion

		#region Static Properties

		/// <summary>
		/// Gets the instance of this <see cref="Menu_UserInfo_Visitor"/> menu.
		/// </summary>
		/// <value>The instance of this <see cref="Menu_UserInfo_Visitor"/> menu.</value>
		public static Menu_UserInfo_Visitor Get
		{
			get { return s_instance; }
		}
		#endregion

        #region Destructors
        ~Menu_UserInfo_Visitor()
        {
            if (ReferenceEquals(s_instance, this)) s_instance = null;
        }
        #endregion

		#region Create
		public void Create()
		{
            Destroy();

            RALREVANEngine.Get.StartCoroutine(m_corFetchCreationData = TrackCoroutine(FetchData()));
		}

        private IEnumerator FetchData()
		{
			m_pServerDataResults.NumberOfHouseUpgrades = (int) BuildingUpgradeTracker.Get.NumberOfUpgrades;
			m_pServerDataResults.Experience = ResourceManager.Get.GetResourceCount("xp", false);
					
			// The menu is built before any server count arrives; followers, visits and likes are
			// written into the same object afterwards.
			Create("View Visitor", m_pServerDataResults, JSONData.Get.Menus_WB.View_UserInfo_ConfigData[UserInfoMenuType.Homeworld], Tabs.TownUnlockInfo);
							
			yield return TrackCoroutine(GetNumberOfFollowers());
						
			yield return TrackCoroutine(GetNumberofRecentVisitors());
			
			yield return TrackCoroutine(GetNumberOfLikes());
			
			m_pCreateData = m_pServerDataResults;
		}
		
		private IEnumerator GetNumberOfFollowers()
		{
			Response<GetNumFollowersResponseData> pNumFollowersResult = new Response<GetNumFollowersResponseData>();
			yield return ServerCommunication.Get.GetNumFollowers(null, pNumFollowersResult);
			// A non-success code passes the server message to HandleError and leaves
			// NumberOfFollowers untouched; the visit and like requests below follow the same
			// pattern.
			if(pNumFollowersResult.responseCode != (int)ServerCommunication.ResponseCode.success)
			{
				GameLogic.Get.HandleError(pNumFollowersResult.message);
			}
			else
			{
				m_pServerDataResults.NumberOfFollowers = (int) pNumFollowersResult.data.Num;
			}
			
		}
		
		private IEnumerator GetNumberofRecentVisitors()
		{
			Response<NumRecentVisitors> pNumRecentVisitorsResult = new Response<NumRecentVisitors>();
			
			// Passes the Homeworld tuning value MinTime_RecentVisitors_Seconds as the time
			// argument of the request.
			yield return ServerCommunication.Get.GetNumRecentVisitors(pNumRecentVisitorsResult, null, JSONData.Get.Tuning_WB.Menu_UserInfoData[UserInfoMenuType.Homeworld].MinTime_RecentVisitors_Seconds);
			if(pNumRecentVisitorsResult.responseCode != (int)ServerCommunication.ResponseCode.success)
			{
				GameLogic.Get.HandleError(pNumRecentVisitorsResult.message);
			}
			else
			{
				m_pServerDataResults.NumberOfVisits = (int) pNumRecentVisitorsResult.data.NumVisitors;
			}
		}
		
		private IEnumerator GetNumberOfLikes()
		{
			Response<GetNumLikesResponseData> pNumLikesResult = new Response<GetNumLikesResponseData>();
			yield return ServerCommunication.Get.GetNumLikes(pNumLikesResult, null);
			if(pNumLikesResult.responseCode != (int)ServerCommunication.ResponseCode.success)
			{
				GameLogic.Get.HandleError(pNumLikesResult.message);
			}
			else
			{
				m_pServerDataResults.NumberOfLikes = (int) pNumLikesResult.data.Num;
			}
		}
		#endregion
		
		/// <summary>
		/// Destroy this instance (do not call from outside).
		/// </summary>
		public override void Destroy()
		{	
			StopAllTrackedCoroutines();
			
            base.Destroy();

            RALREVANEngine.Get.SafeStopCoroutine(ref m_corFetchCreationData);
			
		}
	}
}
