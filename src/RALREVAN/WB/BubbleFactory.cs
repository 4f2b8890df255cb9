/*
 * Declares the factory that builds each kind of bubble info shown over buildings and people, and
 * leaves every construction step to a concrete subclass. The constructor registers the newest
 * instance as the static Get. The finalizer clears that reference only if it still points at the
 * object being collected.
 */
using RALREVAN;
using RALREVAN.TK2D;
using UnityEngine;

namespace RALREVAN.WB
{
    //WARNING: despite being an abstract class, there should be no asset references so that it can be a resource in the pkv project.
    public abstract class BubbleFactory : GameComponent
    {
        private static BubbleFactory s_instance = null;

        public static BubbleFactory Get { get { return s_instance; } }

        public BubbleFactory() { s_instance = this; }

        ~BubbleFactory() { if (ReferenceEquals(s_instance, this)) s_instance = null;}

        public abstract BubbleInfo CreateBubble_ProductionGood(BuildingObject pBuildingObject, ResourceCollection pReward, int iLocationIndex);
        public abstract BubbleInfo CreateBubble_PeriodicResourceGeneration(BuildingObject pBuildingObject, string strResourceCode);
        public abstract BubbleInfo CreateBubble_BuildingUpgrade(BuildingObject pBuildingObject, bool bShowingResources);
        public abstract BubbleInfo CreateBubble_InteractiveDecorationRequest(Person pPerson, string strDecal);
        public abstract BubbleInfo CreateBubble_InteractiveDecorationReward(Person pPerson, string strAsset);
        public abstract BubbleInfo CreateBubble_HelpFlag(BuildingObject pBuildingObject);
        public abstract BubbleInfo CreateBubble_HelpReceived(BuildingObject pBuildingObject, BubbleType eBubbleType);
        /// <summary>
        /// Unlike the other creators, the generic bouncing bubble takes its type as an int plus a
        /// click callback supplied by the caller.
        /// </summary>
        public abstract BubbleInfo CreateBubble_GenericBouncing(int iBubbleType, BuildingObject pBuildingObject, BubbleView.del_Action onClick);
    }
}
