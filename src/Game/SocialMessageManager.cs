using RALREVAN.WB;

namespace Game
{
    /// <summary>
    /// Game layer of the social message system that shows unread mail on the home-world mailbox
    /// building.
    /// </summary>
    public class SocialMessageManager : RALREVAN.WB.SocialMessageManager
    {
    	//Statics
        private static SocialMessageManager s_instance = null;
    
    	//Constructor
        public SocialMessageManager() : base()
        {
        	s_instance = this;
		}
        
        
	    //***********************************
	    //Helper Functions
	    //***********************************
	    //Only valid to call this once we've restored all pending doobers
		public void FinishRestoreMailbox()
		{
			// As the transitions count them, only a message not yet read shows the unread state.
			if(this.Messages.Exists(pMessage => pMessage.HasBeenRead() == false))
			{
				this.HandleTransitionToAtLeastOneUnreadMessage();
			}
			else
			{
				this.HandleTransitionToNoUnreadMessages();
			}
		}
		
		
		//Called when we have at least one unread message in our mailbox
		protected override void HandleTransitionToAtLeastOneUnreadMessage()
	    {
			//Update the mailbox to have unread mail
			if(GameLogic.Get.IsInHomeWorld() == true)
			{
				// Nothing changes outside the home world or before the mailbox is restored, so
				// FinishRestoreMailbox must run again after restoring for the building to catch
				// up.
				BuildingObject pMailbox = WorldObjectOrganizer.Get.GetLandmarkBuilding("Mailbox");
				if(pMailbox != null && pMailbox.IsRestored() == true)
				{
					if(pMailbox.Level != 3)
					{
						// Level 3 is the unread look and level 2 the empty look; each handler only
						// switches when needed.
						pMailbox.SwitchToLevelInstantly(3, false, false);
					}
				    
				    // The bubble check keeps repeated calls from stacking bubbles or enabling the
				    // HUD event twice.
				    if(pMailbox.IsShowingBubbleOfType((int)RALREVAN.WB.BubbleType.UnreadMessages) == false)
				    {
						pMailbox.AddBubble(BubbleFactory.Get.CreateBubble_GenericBouncing((int)RALREVAN.WB.BubbleType.UnreadMessages, pMailbox, new BubbleView.del_Action(pMailbox.OnClick_UnreadMessages)), false);
						
						HUDEventManager.Get.EnableEvent((int)RALREVAN.WB.HUDEventManager.EventType.UnreadMail, pMailbox);
				    }
				}
			}
        }
        
        //Called when we have transitioned our unread message count to 0
       	protected override void HandleTransitionToNoUnreadMessages()
	    {
			//Update the mailbox to have no unread mail
			if(GameLogic.Get.IsInHomeWorld() == true)
			{
				BuildingObject pMailbox = WorldObjectOrganizer.Get.GetLandmarkBuilding("Mailbox");
				if(pMailbox != null && pMailbox.IsRestored() == true)
				{
					if(pMailbox.Level != 2)
					{
						pMailbox.SwitchToLevelInstantly(2, false, false);
					}	
					
					// The HUD event is only disabled together with the bubble, keeping the two in
					// step.
					if(pMailbox.IsShowingBubbleOfType((int)RALREVAN.WB.BubbleType.UnreadMessages) == true)
				    {
						pMailbox.DestroyFirstBubbleOfType((int)RALREVAN.WB.BubbleType.UnreadMessages);
						
						HUDEventManager.Get.DisableEvent((int)RALREVAN.WB.HUDEventManager.EventType.UnreadMail, pMailbox);
				    }
				}
			}		
        }
        
        
        //***********
        //Properties
        //***********
        public static SocialMessageManager Get
        {
            get
            {
                return s_instance;
            }
        }


        //***********
        //Destructor
        //***********
        ~SocialMessageManager()
        {
            if (ReferenceEquals(s_instance, this)) s_instance = null;
        }
    }
}
