/*
 * Tracks when a building last gave up its generated resources and decides when it may do so again,
 * using the times and ratings of a BuildingResourceGenerationSpec. A flag chooses between the
 * spec's initial generation time and its regular one, and SetGenerationTime copies the chosen
 * value into m_iCurrentSpecTime, which the collectibility checks read. Reward amounts are
 * delegated to BuildingProgressionManager with level, sublevel ratio and elapsed time. State
 * round-trips through BuildingResourceGeneratorData except in Lean mode.
 */
namespace RALREVAN.WB
{
    public class BuildingResourceGenerator
    {
        private BuildingResourceGenerationSpec m_pSpec;

        private int m_iLevel;
        private int m_iMoment_LastResourceCollection;

        private bool m_bUsingCreationGenerationTime;
        /// <summary>
        /// Cached copy of the active generation time; it must be refreshed through
        /// SetGenerationTime whenever m_bUsingCreationGenerationTime changes.
        /// </summary>
        private int m_iCurrentSpecTime;

        public BuildingResourceGenerator(BuildingResourceGenerationSpec pSpec, int iLevel)
        {
            m_pSpec = pSpec;

            m_iLevel = iLevel;
            // A new generator starts its clock now with the regular time, since the creation flag
            // is false by default.
            m_iMoment_LastResourceCollection = TimeManager.Get.GetFutureMomentFromNow(0);
            m_iCurrentSpecTime = m_pSpec.ResourceGenerationTime;
        }

        public BuildingResourceGenerator(BuildingResourceGenerationSpec pSpec, int iMode, BuildingResourceGeneratorData pData)
        {
            m_pSpec = pSpec;

            // In Lean mode nothing is restored: level, moment and current time stay 0 and pData is
            // never read, so it may be null here.
            if (iMode == (int)RestoreCodeMode.Lean)
            {
                return;
            }

            m_iMoment_LastResourceCollection = pData.MomentLastResourceCollection;
            m_iLevel = pData.Level;
            m_bUsingCreationGenerationTime = pData.UsingCreationGenerationTime;
            SetGenerationTime();
        }

        public BuildingResourceGeneratorData WriteData(int iMode)
        {
            if (iMode == (int)RestoreCodeMode.Lean)
            {
                // Mirrors the restore constructor, which ignores the data in Lean mode.
                return null;
            }

            BuildingResourceGeneratorData pData = new BuildingResourceGeneratorData();
            pData.MomentLastResourceCollection = m_iMoment_LastResourceCollection;
            pData.Level = m_iLevel;
            pData.UsingCreationGenerationTime = m_bUsingCreationGenerationTime;
            return pData;
        }

        public void Reset(bool bConstructedResourceTime)
        {
            // The flag is set before SetGenerationTime because that method reads it to pick the
            // time.
            m_bUsingCreationGenerationTime = bConstructedResourceTime;
            SetGenerationTime();

            //resources are not collectible at this point, hence the setting of the moment of collection to now (collectible threshold is applied)
            m_iMoment_LastResourceCollection = TimeManager.Get.GetFutureMomentFromNow(0);
        }

        public void SetLevel(int iLevel)
        {
            m_iLevel = iLevel;
        }

        public bool AreResourcesCollectible()
        {
            // Example: a 3600 second time with a 0.5 threshold becomes collectible after 1800
            // seconds have passed.
            return TimeManager.Get.GetTimeSinceMoment(m_iMoment_LastResourceCollection, false) >= m_iCurrentSpecTime * BuildingProgressionManager.Get.GetResourceCollectibleThreshold();
        }

        public ResourceCollection GetResourceCollectionTransaction(float fSublevelRatio)
        {
            int iTimeForRewards = 0;
            if (m_bUsingCreationGenerationTime)
            {
                // With the creation flag set, rewards cover one full regular generation period
                // however much time has passed, not the initial time.
                iTimeForRewards = m_pSpec.ResourceGenerationTime;
            }
            else
            {
                iTimeForRewards = TimeManager.Get.GetTimeSinceMoment(m_iMoment_LastResourceCollection, false);
            }
            return BuildingProgressionManager.Get.GetResourceGeneration(
                m_pSpec.ResourceGenerationRatings, m_iLevel, fSublevelRatio, m_pSpec.ResourceGenerationTime, iTimeForRewards);
        }
        public ResourceCollection GetMaxResourcesGenerated(float fSublevelRatio)
        {
            //time since moment can't be greater than the full time => resource generation calls get max rewards
            return BuildingProgressionManager.Get.GetResourceGeneration(
                m_pSpec.ResourceGenerationRatings, m_iLevel, fSublevelRatio, m_pSpec.ResourceGenerationTime, m_pSpec.ResourceGenerationTime);
        }

        public int GetTimeUntilCollectible()
        {
            // Goes negative once the threshold is passed, for example 1800 - 2000 = -200; the cast
            // truncates toward zero.
            return (int)(m_iCurrentSpecTime * BuildingProgressionManager.Get.GetResourceCollectibleThreshold() - 
                TimeManager.Get.GetTimeSinceMoment(m_iMoment_LastResourceCollection, false));
        }

        public int GetTotalCollectibleTime()
        {
            return (int)(m_iCurrentSpecTime * BuildingProgressionManager.Get.GetResourceCollectibleThreshold());
        }

        private void SetGenerationTime()
        {
            if (m_bUsingCreationGenerationTime)
            {
                m_iCurrentSpecTime = m_pSpec.InitialResourceGenerationTime;
            }
            else
            {
                m_iCurrentSpecTime = m_pSpec.ResourceGenerationTime;
            }
        }
    }
}
