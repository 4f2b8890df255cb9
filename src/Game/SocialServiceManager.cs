/*
 * Reports social account log-ins and log-outs to analytics and publishes the latest instance
 * through Get.
 */
using System;
using RALREVAN;
using RALREVAN.TK2D;
using RALREVAN.WB;

namespace Game
{
    public class SocialServiceManager : RALREVAN.SocialServiceManager
    {
    	//Statics
        private static SocialServiceManager s_instance = null;
    
    	//Constructor
        public SocialServiceManager() : base()
        {
        	s_instance = this;
		}
        
        
        //*******************************************
        //Analytics
        //*******************************************
		protected override void LogEvent_SocialAccountChange(RALREVAN.Social.SocialServiceType eService, bool bLoggedIn)
		{
			// The same service key feeds both the last-action label and the event's ServiceType.
			string strServiceKey = RALREVAN.SocialServiceManager.GetSocialServiceAnalyticsKey(eService);
			
			// For a key X the label becomes "Social:X".
			AnalyticDataManager.Get.AssignLastActionData("SocialAccountChanged", "Social:<NAME>".Replace("<NAME>", strServiceKey));

			AnalyticsManager.Social_AccountChange pAnalyticsParam = new AnalyticsManager.Social_AccountChange();
			pAnalyticsParam.ServiceType = RALREVAN.SocialServiceManager.GetSocialServiceAnalyticsKey(eService);
			
			// bLoggedIn picks the action string sent with the event.
			if(bLoggedIn == true)
			{
				pAnalyticsParam.ActionPerformed = "LoggedIn";
			}
			else
			{
				pAnalyticsParam.ActionPerformed = "LoggedOut";
			}
			
			AnalyticsManager.Get.LogEvent_SocialAccountChange(pAnalyticsParam);
		}
        
        
	    //***********************************
	    //Properties
	    //***********************************
        public static SocialServiceManager Get
        {
            get
            {
                return s_instance;
            }
        }


	    //***********************************
	    //Destructor
	    //***********************************
        ~SocialServiceManager()
        {
            // Clears Get only when it still refers to this instance, so a newer manager is left in
            // place.
            if (ReferenceEquals(s_instance, this)) s_instance = null;
        }
    }
}
