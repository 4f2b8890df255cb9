using System;
using System.Collections.Generic;
using UnityEngine;

namespace RALREVAN.TK2D
{
    /// <summary>
    /// Manages the doobers in flight.
    /// </summary>
    public class ResourceDooberManager : GameComponent
    {
        /// <summary>
        /// Data needed to create a doober.
        /// </summary>
        private struct DooberCreationData
        {
            /// <summary>
            /// Holds one entry for each resource code. ResourceContext stores the spec's
            /// DooberResourceCategory, and split mode matches against that category.
            /// </summary>
            public string ResourceCode;
            public string ResourceContext;
            public long DooberAmount;
            public int DooberPriority;

            public DooberCreationData(string strResourceCode, string strResourceContext, long iDooberAmount, int iDooberPriority)
            {
                ResourceCode = strResourceCode;
                ResourceContext = strResourceContext;
                DooberAmount = iDooberAmount;
                DooberPriority = iDooberPriority;
            }
        }

        /// <summary>
        /// Singleton.
        /// </summary>
        private static ResourceDooberManager s_instance;

        /// <summary>
        /// Our current doobers.
        /// </summary>
        private List<ResourceDoober> m_lst_pDoobers = new List<ResourceDoober>();

        public ResourceDooberManager()
        {
            s_instance = this;
        }

        /// <summary>
        /// Singleton instance.
        /// </summary>
        public static ResourceDooberManager Get
        {
            get { return s_instance; }
        }

        ~ResourceDooberManager()
        {
            if (ReferenceEquals(s_instance, this)) s_instance = null;
        }

        //*****************************************************************************
        /// <summary>
        /// Gets the total resources that are told to award themeselves on spawn.
        /// </summary>
        /// <returns>The total resources awarded on spawn.</returns>
        //*****************************************************************************
        public ResourceCollection GetTotalResourcesOfAllAwardOnSpawnDoobers()
        {
            ResourceCollection pTotalCollection = new ResourceCollection();
            foreach (ResourceDoober pDoober in m_lst_pDoobers)
            {
                // Counts only doobers that award on spawn. Those doobers have already added their
                // value to the player's resources, even though they are still on screen.
                if (pDoober.AwardResourcesOnSpawn() == true)
                {
                    pTotalCollection.AddResourceCount(pDoober.ResourceCode, pDoober.ResourceValue);
                }
            }

            return pTotalCollection;
        }

        /// <summary>
        /// Are there any doobers?
        /// </summary>
        public bool AreThereDoobers()
        {
            // This list holds every doober that is alive, in flight or waiting to be collected.
            return m_lst_pDoobers.Count != 0;
        }

        /// <summary>
        /// Checks if a reference to a doober actually refers to a living doober.
        /// </summary>
        /// <returns>Whether the doober is still alive.</returns>
        /// <param name="pDoober">Doober to check.</param>
        public bool IsDooberStillAlive(ResourceDoober pDoober)
        {
            return m_lst_pDoobers.Contains(pDoober);
        }

        //*****************************************************************************
        /// <summary>
        /// Creates a doober at a grid location.
        /// </summary>
        /// <param name="vGridLocation_Spawn">Grid location to spawn the doober</param>
        /// <param name="strResourceCode">Resource code</param>
        /// <param name="iResourceValue">Amount of resource represented by this doober</param>
        /// <param name="strDooberContext">Context for the delay override that the doober takes care of.</param>
        /// <param name="fEjectionDelayOverride">Override for the time a doober waits before ejecting.</param>
        /// <returns>The doober.</returns>
        //*****************************************************************************
        public ResourceDoober CreateResourceDooberAtGridLocation(Vector2 vGridLocation_Spawn, string strResourceCode, long iResourceValue, string strDooberContext, float fHeightOverride = float.MinValue, float fEjectAngleOverride = float.MinValue, float fEjectionDelayOverride = -1f, string strConfirmationContext = null)
        {
            // A zero amount creates no doober and returns null. Callers that batch doobers skip a
            // null result and do not advance the delay. Negative amounts still create a doober.
            if (iResourceValue == 0)
            {
                return null;
            }

            ResourceDoober pDoober = ResourceDooberFactory.Get.CreateResourceDooberAtGridLocation(vGridLocation_Spawn, strResourceCode, iResourceValue, strDooberContext, fHeightOverride, fEjectAngleOverride, fEjectionDelayOverride);
            // Adds the doober to the tracked list before any award or notification, so
            // IsDooberStillAlive is already true when listeners run.
            m_lst_pDoobers.Add(pDoober);

            // A doober that awards on spawn credits its value now, and collecting it later only
            // sends a change notification. A doober without this flag credits nothing here.
            if (pDoober.AwardResourcesOnSpawn() == true)
            {
                if (strConfirmationContext != null)
                {
                    ResourceCollection pCollection = new ResourceCollection(strResourceCode, iResourceValue);
                    // The transaction is applied at once and reversed if it cannot be confirmed
                    // under the given context.
                    ResourceManager.Get.ApplyTransaction_WithConfirmationContext(pCollection, strConfirmationContext, ResourceManager.ConfirmableTransactionType.ApplyTransactionImmediately_ReverseIfUnableToConfirm, true);
                }
                else
                {
                    ResourceManager.Get.AddResourceCount(strResourceCode, iResourceValue, true);
                }
            }

            EventHandler.Get.Notify_DooberCreated(pDoober);
            return pDoober;
        }

        //*****************************************************************************
        /// <summary>
        /// Creates a doober at a screen location.
        /// </summary>
        /// <returns>The resource doober.</returns>
        /// <param name="iResourceValue">Amount of resource represented by this doober</param>
        /// <param name="strResourceCode">Resource code</param>
        /// <param name="strDooberContext">Context for the delay override that the doober takes care of.</param>
        /// <param name="vScreenLocation_Spawn">Screen space position to spawn the doober at</param>
        /// <param name="fEjectionDelayOverride">Override for the time a doober waits before ejecting.</param>
        //*****************************************************************************
        public ResourceDoober CreateResourceDooberAtScreenLocation(Vector2 vScreenLocation_Spawn, string strResourceCode, long iResourceValue, string strDooberContext, float fEjectionDelayOverride = -1f, string strConfirmationContext = null)
        {
            // The same rules apply as in the grid version: a zero amount returns null, and an
            // award-on-spawn doober credits its value immediately.
            if (iResourceValue == 0)
            {
                return null;
            }

            ResourceDoober pDoober = ResourceDooberFactory.Get.CreateResourceDooberAtScreenLocation(vScreenLocation_Spawn, strResourceCode, iResourceValue, strDooberContext, fEjectionDelayOverride);
            m_lst_pDoobers.Add(pDoober);

            if (pDoober.AwardResourcesOnSpawn() == true)
            {
                if (strConfirmationContext != null)
                {
                    ResourceCollection pCollection = new ResourceCollection(strResourceCode, iResourceValue);
                    ResourceManager.Get.ApplyTransaction_WithConfirmationContext(pCollection, strConfirmationContext, ResourceManager.ConfirmableTransactionType.ApplyTransactionImmediately_ReverseIfUnableToConfirm, true);
                }
                else
                {
                    ResourceManager.Get.AddResourceCount(strResourceCode, iResourceValue, true);
                }
            }

            EventHandler.Get.Notify_DooberCreated(pDoober);
            return pDoober;
        }

        //*****************************************************************************
        /// <summary>
        /// Given a resource collection and a save location, create a bunch of doobers
        /// and spit them out into the world.
        /// </summary>
        /// <param name="vGridLocation">Grid location.</param>
        /// <param name="fGridHeight">Grid height.</param>
        /// <param name="pResourceCollection">Resource collection.</param>
        /// <param name="strDooberContext">Doober context.</param>
        //*****************************************************************************
        public List<ResourceDoober> CreateResourceDoobersAtGridLocation(Vector2 vGridLocation, float fGridHeight, ResourceCollection pResourceCollection, string strDooberContext)
        {
            //first, get a sortable list of all the doobers we want to create and
            //sort them by their resource code according to spec. Then force creation of them
            List<string> lst_Codes = new List<string>(pResourceCollection.GetResourceCodes());
            // Builds one creation entry per resource code in the collection, tagged with that
            // code's spec category and creation priority.
            List<DooberCreationData> lst_pCreationData = new List<DooberCreationData>(lst_Codes.Count);

            for (int i = 0; i < lst_Codes.Count; ++i)
            {
                string strResourceCode = lst_Codes[i];
                // Looks up the resource spec for this code. A code with no spec fails here, before
                // any doober is created.
                string strResourceCategory = ResourceSpecManager.Get.GetResourceSpec(strResourceCode).DooberResourceCategory;
                int iResourcePriority = ResourceSpecManager.Get.GetResourceSpec(strResourceCode).CreationPriority;
                DooberCreationData pDooberCreationData = new DooberCreationData(strResourceCode, strResourceCategory, pResourceCollection.GetResourceCount(strResourceCode), iResourcePriority);
                lst_pCreationData.Add(pDooberCreationData);
            }

            // Orders creation from lowest to highest CreationPriority, so lower values eject
            // first. List.Sort is not stable, so codes with equal priority can come out in any
            // order.
            lst_pCreationData.Sort((x, y) => x.DooberPriority.CompareTo(y.DooberPriority));

            //build the delay data from the data definitions and determine whether we want to split or group doobers
            DooberDelaySpec pDelaySpec = DooberBehaviorSpecManager.Get.GetDelayDataForContext(strDooberContext);

            // If the context lists any split categories, resources in those categories eject one
            // unit at a time. With no split categories, each resource ejects as one doober.
            if (pDelaySpec.SplitDelayCategories != null && pDelaySpec.SplitDelayCategories.Count > 0)
            {
                return CreateSplitDoobers_Grid(lst_pCreationData, strDooberContext, vGridLocation, pResourceCollection, fGridHeight);
            }
            else
            {
                return CreateGroupedDoobers_Grid(lst_pCreationData, strDooberContext, vGridLocation, pResourceCollection, fGridHeight);
            }
        }

        //*****************************************************************************
        /// <summary>
        /// Given a resource collection, create a bunch of doobers
        /// and spit them out into the world.
        /// </summary>
        /// <returns>The resource doobers at screen location.</returns>
        /// <param name="strDooberContext">String doober context.</param>
        /// <param name="vScreenLocation">Screen location.</param>
        /// <param name="pResourceCollection">Resource collection.</param>
        //*****************************************************************************
        public List<ResourceDoober> CreateResourceDoobersAtScreenLocation(Vector2 vScreenLocation, ResourceCollection pResourceCollection, string strDooberContext)
        {
            //first, get a sortable list of all the doobers we want to create and
            //sort them by their resource code according to spec. Then force creation of them
            List<string> lst_Codes = new List<string>(pResourceCollection.GetResourceCodes());
            List<DooberCreationData> lst_pCreationData = new List<DooberCreationData>(lst_Codes.Count);

            for (int i = 0; i < lst_Codes.Count; ++i)
            {
                string strResourceCode = lst_Codes[i];
                string strResourceCategory = ResourceSpecManager.Get.GetResourceSpec(strResourceCode).DooberResourceCategory;
                int iResourcePriority = ResourceSpecManager.Get.GetResourceSpec(strResourceCode).CreationPriority;
                DooberCreationData pDooberCreationData = new DooberCreationData(strResourceCode, strResourceCategory, pResourceCollection.GetResourceCount(strResourceCode), iResourcePriority);
                lst_pCreationData.Add(pDooberCreationData);
            }

            lst_pCreationData.Sort((x, y) => x.DooberPriority.CompareTo(y.DooberPriority));

            //build the delay data from the data definitions and determine whether we want to split or group doobers
            DooberDelaySpec pDelaySpec = DooberBehaviorSpecManager.Get.GetDelayDataForContext(strDooberContext);
            // This uses the same split-or-group rule as the grid variant.
            if (pDelaySpec.SplitDelayCategories != null && pDelaySpec.SplitDelayCategories.Count > 0)
            {
                return CreateSplitDoobers_Screen(lst_pCreationData, strDooberContext, vScreenLocation, pResourceCollection);
            }
            else
            {
                return CreateGroupedDoobers_Screen(lst_pCreationData, strDooberContext, vScreenLocation, pResourceCollection);
            }
        }

        //*****************************************************************************
        /// <summary>
        /// Destroys the given doober and remove it from our list.
        /// </summary>
        /// <param name="pDoober">Doober.</param>
        //*****************************************************************************
        public void DestroyDoober(ResourceDoober pDoober)
        {
            // Destroys the doober, then removes it from the list before notifying listeners. A
            // doober that is not in the list is still destroyed and still reported.
            pDoober.Destroy();
            m_lst_pDoobers.Remove(pDoober);

            EventHandler.Get.Notify_DooberDestroyed(pDoober);
        }

        //*****************************************************************************
        /// <summary>
        /// Kill all doobers.
        /// </summary>
        //*****************************************************************************
        public void DestroyAllDoobers()
        {
            // Sends no destroyed notification for these doobers, unlike DestroyDoober.
            foreach (ResourceDoober pDoober in m_lst_pDoobers)
            {
                pDoober.Destroy();
            }
            m_lst_pDoobers.Clear();
        }

        //*****************************************************************************
        /// <summary>
        /// Update.
        /// </summary>
        //*****************************************************************************
        public override void Update(float fDeltaTime)
        {
            // Collects in a second pass because CollectDoober removes doobers from the list, which
            // would shift the indices the first loop is still using.
            List<ResourceDoober> lst_pToCollect = new List<ResourceDoober>();
            // The count is cached, so a doober added during this loop is not updated until the
            // next frame.
            int iDooberCount = m_lst_pDoobers.Count;
            for (int i = 0; i < iDooberCount; ++i)
            {
                ResourceDoober pDoober = m_lst_pDoobers[i];
                bool bCollected;
                pDoober.Update(fDeltaTime, false, out bCollected);
                if (bCollected == true)
                {
                    lst_pToCollect.Add(pDoober);
                }
            }

            iDooberCount = lst_pToCollect.Count;
            for (int i = 0; i < iDooberCount; ++i)
            {
                CollectDoober(lst_pToCollect[i]);
            }
        }

        //*****************************************************************************
        /// <summary>
        /// Gets a list of resource doobers near the given screen position that are within the given
        /// radius (squared).
        /// </summary>
        /// <returns>The resource doobers near screen position.</returns>
        /// <param name="vScreenPosition">Screen position.</param>
        /// <param name="fRadiusSquared">Radius squared.</param>
        //*****************************************************************************
        public List<ResourceDoober> GetCollectibleResourceDoobersNearScreenPosition(Vector2 vScreenPosition, float fRadiusSquared)
        {
            List<ResourceDoober> pReturn = new List<ResourceDoober>();
            foreach (ResourceDoober pDoober in m_lst_pDoobers)
            {
                // The caller passes the radius already squared. For example, a 20-pixel radius is
                // passed as 400.
                if (pDoober.IsNearScreenPosition(vScreenPosition, fRadiusSquared) == true)
                {
                    pReturn.Add(pDoober);
                }
            }

            return pReturn;
        }

        //*****************************************************************************
        /// <summary>
        /// Collects the given doober.
        /// </summary>
        /// <param name="pDoober">Doober.</param>
        //*****************************************************************************
        public void CollectDoober(ResourceDoober pDoober)
        {
            // Destroys the doober first, then reads its flags afterward. This relies on
            // ResourceDoober keeping its code and award flag after Destroy.
            DestroyDoober(pDoober);

            //upon destruction (collection), anything awarded on spawn is mirrored here
            //this is the upside down version of the doober
            if (pDoober.AwardResourcesOnSpawn() == true)
            {
                // Resources awarded on spawn were credited without a visible change, so the change
                // event fires now on collection, when the player sees the reward arrive. Doobers
                // that did not award on spawn credit nothing here.
                EventHandler.Get.Notify_ResourcesChanged(pDoober.ResourceCode);
            }
        }

        //*****************************************************************************
        /// <summary>
        /// Creates each resource's doobers in the resource collection, grouped by the type
        /// and counts associated with each resource code's resource category (the actual context).
        /// </summary>
        /// <param name="lst_pCreationData"></param>
        //*****************************************************************************
        private List<ResourceDoober> CreateGroupedDoobers_Grid(List<DooberCreationData> lst_pCreationData, string strDooberContext, Vector2 vGridLocation, ResourceCollection pResourceCollection, float fGridHeight)
        {
            // Each created doober waits one DelayBetweenDoobers longer than the one before. For
            // example, with a first delay of 0.5 and a step of 0.2, three doobers wait 0.5, 0.7
            // and 0.9.
            DooberDelaySpec pDelaySpec = DooberBehaviorSpecManager.Get.GetDelayDataForContext(strDooberContext);
            float fCurrentDelayOverride = pDelaySpec.FirstDooberDelay;

            List<ResourceDoober> lst_pCreatedDoobers = new List<ResourceDoober>();
            for (int i = 0; i < lst_pCreationData.Count; ++i)
            {
                DooberCreationData pCreationData = lst_pCreationData[i];
                ResourceDoober pNewDoober = CreateResourceDooberAtGridLocation(vGridLocation, pCreationData.ResourceCode,
                                                                         pResourceCollection.GetResourceCount(pCreationData.ResourceCode), strDooberContext, fGridHeight, float.MinValue, fCurrentDelayOverride);
                // A null result means a zero amount. It creates nothing and leaves the next delay
                // unchanged, so no gap appears in the timing.
                if (pNewDoober != null)
                {
                    fCurrentDelayOverride += pDelaySpec.DelayBetweenDoobers;
                    lst_pCreatedDoobers.Add(pNewDoober);
                }
            }

            return lst_pCreatedDoobers;
        }

        //*****************************************************************************
        /// <summary>
        /// Creates each resource's doobers in the resource collection, grouped by the type
        /// and counts associated with each resource code's resource category (the actual context).
        /// The resource type list passed in overrides the groupings and causes us to create
        /// ONE doober per single resource from this starting point.
        /// </summary>
        /// <param name="lst_pCreationData"></param>
        //*****************************************************************************
        private List<ResourceDoober> CreateSplitDoobers_Grid(List<DooberCreationData> lst_pCreationData, string strDooberContext, Vector2 vGridLocation, ResourceCollection pResourceCollection, float fGridHeight)
        {
            //build node split delay by splitting off of up to a certain number of DooberCreationData's worth of data
            DooberDelaySpec pDelaySpec = DooberBehaviorSpecManager.Get.GetDelayDataForContext(strDooberContext);
            float fCurrentDelayOverride = pDelaySpec.FirstDooberDelay;

            List<ResourceDoober> lst_pCreatedDoobers = new List<ResourceDoober>();
            for (int i = 0; i < lst_pCreationData.Count; ++i)
            {
                DooberCreationData pCreationData = lst_pCreationData[i];

                long iResourceCount = pResourceCollection.GetResourceCount(pCreationData.ResourceCode);
                // For a resource in a split category, one doober is made per unit. For example, an
                // amount of 5 makes five doobers with value 1, each delayed one step more than the
                // last.
                if (pDelaySpec.SplitDelayCategories.Contains(pCreationData.ResourceContext) == true)
                {
                    // A huge count makes that many doobers in a single frame, and a negative count
                    // makes none.
                    for (int j = 0; j < iResourceCount; ++j)
                    {
                        ResourceDoober pNewDoober = CreateResourceDooberAtGridLocation(vGridLocation, pCreationData.ResourceCode, 1,
                                                                                       strDooberContext, fGridHeight, float.MinValue, fCurrentDelayOverride);
                        if (pNewDoober != null)
                        {
                            fCurrentDelayOverride += pDelaySpec.DelayBetweenDoobers;
                            lst_pCreatedDoobers.Add(pNewDoober);
                        }
                    }
                }
                else
                {
                    // A resource outside the split categories still takes one delay step in the
                    // shared sequence.
                    ResourceDoober pNewDoober = CreateResourceDooberAtGridLocation(vGridLocation, pCreationData.ResourceCode,
                                                                                   iResourceCount, strDooberContext, fGridHeight, float.MinValue, fCurrentDelayOverride);
                    if (pNewDoober != null)
                    {
                        fCurrentDelayOverride += pDelaySpec.DelayBetweenDoobers;
                        lst_pCreatedDoobers.Add(pNewDoober);
                    }
                }
            }

            return lst_pCreatedDoobers;
        }

        //*****************************************************************************
        /// <summary>
        /// Creates each resource's doobers in the resource collection, grouped by the type
        /// and counts associated with each resource code's resource category (the actual context).
        /// </summary>
        /// <param name="lst_pCreationData"></param>
        //*****************************************************************************
        private List<ResourceDoober> CreateGroupedDoobers_Screen(List<DooberCreationData> lst_pCreationData, string strDooberContext, Vector2 vScreenLocation, ResourceCollection pResourceCollection)
        {
            DooberDelaySpec pDelaySpec = DooberBehaviorSpecManager.Get.GetDelayDataForContext(strDooberContext);
            float fCurrentDelayOverride = pDelaySpec.FirstDooberDelay;

            List<ResourceDoober> lst_pCreatedDoobers = new List<ResourceDoober>();
            for (int i = 0; i < lst_pCreationData.Count; ++i)
            {
                DooberCreationData pCreationData = lst_pCreationData[i];
                // This follows the same delay stepping as the grid grouped version, with no height
                // override.
                ResourceDoober pNewDoober = CreateResourceDooberAtScreenLocation(vScreenLocation, pCreationData.ResourceCode,
                                                                   pResourceCollection.GetResourceCount(pCreationData.ResourceCode), strDooberContext, fCurrentDelayOverride);
                if (pNewDoober != null)
                {
                    fCurrentDelayOverride += pDelaySpec.DelayBetweenDoobers;
                    lst_pCreatedDoobers.Add(pNewDoober);
                }
            }

            return lst_pCreatedDoobers;
        }

        //*****************************************************************************
        /// <summary>
        /// Creates each resource's doobers in the resource collection, grouped by the type
        /// and counts associated with each resource code's resource category (the actual context).
        /// The resource type list passed in overrides the groupings and causes us to create
        /// ONE doober per single resource from this starting point.
        /// </summary>
        /// <param name="lst_pCreationData"></param>
        //*****************************************************************************
        private List<ResourceDoober> CreateSplitDoobers_Screen(List<DooberCreationData> lst_pCreationData, string strDooberContext, Vector2 vScreenLocation, ResourceCollection pResourceCollection)
        {
            DooberDelaySpec pDelaySpec = DooberBehaviorSpecManager.Get.GetDelayDataForContext(strDooberContext);
            float fCurrentDelayOverride = pDelaySpec.FirstDooberDelay;

            List<ResourceDoober> lst_pCreatedDoobers = new List<ResourceDoober>();
            for (int i = 0; i < lst_pCreationData.Count; ++i)
            {
                DooberCreationData pCreationData = lst_pCreationData[i];

                long iResourceCount = pResourceCollection.GetResourceCount(pCreationData.ResourceCode);
                // Split categories apply in the same way as the grid split version: one doober per
                // unit, each with a staggered delay.
                if (pDelaySpec.SplitDelayCategories.Contains(pCreationData.ResourceContext) == true)
                {
                    for (int j = 0; j < iResourceCount; ++j)
                    {
                        ResourceDoober pNewDoober = CreateResourceDooberAtScreenLocation(vScreenLocation, pCreationData.ResourceCode, 1,
                                                                           strDooberContext, fCurrentDelayOverride);
                        if (pNewDoober != null)
                        {
                            fCurrentDelayOverride += pDelaySpec.DelayBetweenDoobers;
                            lst_pCreatedDoobers.Add(pNewDoober);
                        }
                    }
                }
                else
                {
                    ResourceDoober pNewDoober = CreateResourceDooberAtScreenLocation(vScreenLocation, pCreationData.ResourceCode, iResourceCount, strDooberContext, fCurrentDelayOverride);
                    if (pNewDoober != null)
                    {
                        fCurrentDelayOverride += pDelaySpec.DelayBetweenDoobers;
                        lst_pCreatedDoobers.Add(pNewDoober);
                    }
                }
            }

            return lst_pCreatedDoobers;
        }
    }
}
