/*
 * Rolls for bonus resources when a building's periodic resources are collected or a help task
 * completes. On success it spawns the matching bonus ResourceCollection from EconomyManager as
 * doobers through ResourceDooberManager. The building path takes its chance from the building
 * spec, and the help paths look it up per help context ID in SocialHelpManager. The three help
 * overloads differ only in where the doobers appear: at a world object, at a screen point, or at a
 * grid point with a height. Only the building path reports what it granted.
 */
using System;

using UnityEngine;

using RALREVAN.Util;

namespace RALREVAN.WB
{
    public class RandomResourceSpawnManager : GameComponent
    {
        private static RandomResourceSpawnManager s_instance;

        public RandomResourceSpawnManager()
            : base()
        {
            s_instance = this;
        }
        ~RandomResourceSpawnManager()
        {
            if (ReferenceEquals(s_instance, this)) s_instance = null;
        }
        public static RandomResourceSpawnManager Get
        {
            get
            {
                return s_instance;
            }
        }

        /// <summary>
        /// Returns the bonus ResourceCollection that was collected, if any.
        /// </summary>
        public virtual ResourceCollection Notify_PeriodicResourcesCollected(BuildingObject pBuildingObject)
        {
            // The chance comes from the building's own spec, so each building spec sets its own
            // bonus odds.
            bool bGiveBonusResources = RALREVAN.Util.Math.Chance(pBuildingObject.Spec.BonusResourceChance);
            if (bGiveBonusResources)
            {
                ResourceCollection pResourceCollection = RALREVAN.EconomyManager.Get.GetResourceCollection("BonusItem_CollectedPeriodicResources");
                // A missing collection gives the same null result as a failed roll, so callers
                // cannot tell the two apart.
                if (pResourceCollection != null)
                {
                    ResourceDooberManager.Get.CreateResourceDoobersAtWorldObject(pBuildingObject, pResourceCollection, "PeriodicBuildingResourceCollection_Bonus");

                    return pResourceCollection;
                }
            }

            return null;
        }

        public virtual void Notify_HelpTaskCompleted(int iHelpContextID, WorldObject pWorldObject)
        {
            float fChance = SocialHelpManager.Get.GetBonusResourceChanceForHelpContext(iHelpContextID);
            bool bGiveBonusResources = RALREVAN.Util.Math.Chance(fChance);
            if (bGiveBonusResources)
            {
                // All three help overloads use the same "BonusItem_CompletedHelpTask" collection,
                // which differs from the one used by the building path.
                ResourceCollection pResourceCollection = RALREVAN.EconomyManager.Get.GetResourceCollection("BonusItem_CompletedHelpTask");
                if (pResourceCollection != null)
                {
                    ResourceDooberManager.Get.CreateResourceDoobersAtWorldObject(pWorldObject, pResourceCollection, "HelpTaskReward_Bonus");
                }
            }
        }

        /// <summary>
        /// Screen-space variant: the doobers appear at vScreenLocation instead of at a world
        /// object.
        /// </summary>
        public virtual void Notify_HelpTaskCompleted(int iHelpContextID, Vector2 vScreenLocation)
        {
            float fChance = SocialHelpManager.Get.GetBonusResourceChanceForHelpContext(iHelpContextID);
            bool bGiveBonusResources = RALREVAN.Util.Math.Chance(fChance);
            if (bGiveBonusResources)
            {
                ResourceCollection pResourceCollection = RALREVAN.EconomyManager.Get.GetResourceCollection("BonusItem_CompletedHelpTask");
                if (pResourceCollection != null)
                {
                    ResourceDooberManager.Get.CreateResourceDoobersAtScreenLocation(vScreenLocation, pResourceCollection, "HelpTaskReward_Bonus");
                }
            }
        }

        /// <summary>
        /// Grid variant: the doobers appear at vGridLocation, and fGridHeight is passed through to
        /// the doober manager.
        /// </summary>
        public virtual void Notify_HelpTaskCompleted(int iHelpContextID, Vector2 vGridLocation, float fGridHeight)
        {
            float fChance = SocialHelpManager.Get.GetBonusResourceChanceForHelpContext(iHelpContextID);
            bool bGiveBonusResources = RALREVAN.Util.Math.Chance(fChance);
            if (bGiveBonusResources)
            {
                ResourceCollection pResourceCollection = RALREVAN.EconomyManager.Get.GetResourceCollection("BonusItem_CompletedHelpTask");
                if (pResourceCollection != null)
                {
                    ResourceDooberManager.Get.CreateResourceDoobersAtGridLocation(vGridLocation, fGridHeight, pResourceCollection, "HelpTaskReward_Bonus");
                }
            }
        }
    }
}
