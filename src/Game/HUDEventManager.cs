/*
 * Adds one game-specific HUD event type, numbered after 0–2, and keeps the newest constructed
 * instance in a static reference. The overrides give that type its name and priority, and skip the
 * base post-view action for it.
 */
using System.Collections;
using UnityEngine;

namespace Game
{
    public class HUDEventManager : RALREVAN.WB2D.HUDEventManager
    {
        public enum EventType
        {
            /// <summary>
            /// Starts at 3 so the game type never collides with 0–2, which the priority switch
            /// handles separately.
            /// </summary>
            FIRST = 3,
            RailroadTrainCollectible = FIRST,
            
            COUNT,
            LAST = RailroadTrainCollectible
        }

        private static HUDEventManager s_instance;
        public HUDEventManager()
        {
            s_instance = this;
        }
        
        public static HUDEventManager Get
        {
            get
            {
                return s_instance;
            }
        }

        ~HUDEventManager()
        {
            // Clears the reference only if no newer instance has replaced it.
            if (object.ReferenceEquals(s_instance, this))
                s_instance = null;
        }

        protected override string GetEventTypeString (int iEventType)
        {
            // Currently only 3 falls in this range.
            if ( ((int)EventType.FIRST <= iEventType) && (iEventType <= (int)EventType.LAST) )
                return nameof(EventType.RailroadTrainCollectible) ;
            
            return base.GetEventTypeString(iEventType) ;
        }

        protected override int GetPriorityFromEventType(int iEventType)
        {
            switch (iEventType)
            {
            case 0: return 0 ;
            case 1: return 1 ;
            // Ranks between events 1 and 2: 3 maps to 2, while 2 maps to 3.
            case (int)EventType.RailroadTrainCollectible: return 2 ;
            case 2: return 3 ;
            default: return 0 ;
            }
        }

        protected override IEnumerator HandleActionAfterMovingViewToBuilding(RALREVAN.WB.BuildingObject pBuilding, int iEventType)
        {
            switch ((EventType)iEventType)
            {
            case EventType.RailroadTrainCollectible:
            break;
            
            default:
                // Runs the base action through TrackCoroutine on the engine's coroutine host and
                // waits for it to finish.
                yield return RALREVAN.RALREVANEngine.Get.StartCoroutine(TrackCoroutine(base.HandleActionAfterMovingViewToBuilding(pBuilding, iEventType), "")) ;
                break;
            }
        }
    }
}
