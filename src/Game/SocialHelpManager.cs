/*
 * Extends the base social help manager with a Ships help context and game-specific analytics, and
 * publishes the latest instance through Get.
 */
using System;
using UnityEngine;
using RALREVAN;
using RALREVAN.WB;

namespace Game
{
    public class SocialHelpManager : RALREVAN.WB.SocialHelpManager
    {
    	//Statics
        private static SocialHelpManager s_instance = null;
    
    	//Constructor
        public SocialHelpManager()
        {
        	// Each new instance replaces the one Get returns.
        	s_instance = this;
		}
        
        
        //***********
        //Helper Functions
        //***********
		public override void RegisterAllSocialHelpSystems()
		{
			// Base systems are registered first, and ShipManager.Get is added after them.
			base.RegisterAllSocialHelpSystems();

			this.RegisterSocialHelpSystem(ShipManager.Get);
		}
		
		protected override string GetHelpContextStringFromID(int iHelpContextID)
		{
			// Only Ships is handled here and maps to its enum name "Ships"; any other ID falls
			// through to the base mapping.
			switch((HelpContextID)iHelpContextID)
			{
				case HelpContextID.Ships: return HelpContextID.Ships.ToString();
				default: break;
			}
			
			return base.GetHelpContextStringFromID(iHelpContextID);
		}
        
        
        //***********
        //Analytics
        //***********
		//Called when the given user helped the local player perform a task
		protected override void LogEvent_HelpCompleted(UserHelpType eType, string strCurrentWorldName)
		{
			// The world name is substituted into the label, so a world named Harbor gives
			// "World:Harbor".
			AnalyticDataManager.Get.AssignLastActionData("HelpCompleted", "World:<NAME>".Replace("<NAME>", strCurrentWorldName));
			
			AnalyticsManager.SocialHelpAction pParam = new AnalyticsManager.SocialHelpAction();
			// The contexts are read straight after AssignLastActionData sets them, so these steps
			// must stay in this order.
			pParam.PrimaryContext = AnalyticDataManager.Get.LastActionPrimaryContext;           
			pParam.SecondaryContext = AnalyticDataManager.Get.LastActionSecondaryContext;
			
			// Any help type other than Friend or Stranger leaves Relationship unassigned.
			switch(eType)
			{
				case UserHelpType.Friend:
				{
					pParam.Relationship = "Friend";
				}
				break;
				
				case UserHelpType.Stranger:
				{
					pParam.Relationship = "Stranger";
				}
				break;
			}

			AnalyticsManager.Get.LogEvent_SocialHelpAction(pParam);
		}
        
        
        //***********
        //Properties
        //***********
        public static SocialHelpManager Get
        {
            get
            {
                return s_instance;
            }
        }
        
        
        //***********
        //Destructor
        //***********
        ~SocialHelpManager()
        {
            // Clears Get only if it still returns this instance, so a newer manager stays in
            // place.
            if (ReferenceEquals(s_instance, this)) s_instance = null;
        }
    }
}
