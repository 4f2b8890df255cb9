namespace RALREVAN.WB
{
    using Google.Protobuf;
    using Google.Protobuf.WellKnownTypes;

    /// <summary>
    /// Progress of one achievement. A step is completed once its action has been tracked as often
    /// as the step requires; its reward is collected separately, one step at a time, and only the
    /// number of collected rewards is saved.
    /// </summary>
    public class Achievement
    {
        private AchievementSpec m_pSpec;
        private int m_iNumStepRewardsCollected;

        public Achievement(AchievementSpec pSpec)
        {
            m_pSpec = pSpec;
        }

        public AchievementSpec Spec { get { return m_pSpec; } }
        public int NumStepRewardsCollected { get { return m_iNumStepRewardsCollected; } }

        public ByteString WriteData(int iMode)
        {
            return new Int32Value { Value = m_iNumStepRewardsCollected }.ToByteString();
        }

        public void ReadData(int iMode, ByteString pData)
        {
            m_iNumStepRewardsCollected = Int32Value.Parser.ParseFrom(pData).Value;
        }

        public int GetNumStepsTotal()
        {
            return m_pSpec.NumSteps;
        }

        public int GetNumStepsCompleted()
        {
            long iCount = ActionTracker.Get.GetNumberOfTimesActionHasOccurred(m_pSpec.Action, true);
            int iNumSteps = 0;
            while (iNumSteps < m_pSpec.NumSteps && iCount >= m_pSpec.GetStepRequirement(iNumSteps))
                iNumSteps++;
            return iNumSteps;
        }

        public bool IsCollectible()
        {
            return GetNumStepsCompleted() > m_iNumStepRewardsCollected;
        }

        public bool HasBeenFullyCollected()
        {
            return m_iNumStepRewardsCollected >= m_pSpec.NumSteps;
        }

        /// <summary>
        /// The reward of the next step whose reward has not been collected.
        /// </summary>
        public ResourceCollection GetReward()
        {
            return m_pSpec.GetStepReward(GetCurrentStep());
        }

        public void Notify_CollectedStepReward()
        {
            if (IsCollectible())
            {
                m_iNumStepRewardsCollected++;
                GameSaver.Get.RequestSave(SaveGameContexts_WB.Get.Misc);
            }
        }

        public long GetCurrentNumberForCurrentStep()
        {
            return ActionTracker.Get.GetNumberOfTimesActionHasOccurred(m_pSpec.Action, true);
        }

        public long GetRequiredNumberForCurrentStep()
        {
            return m_pSpec.GetStepRequirement(GetCurrentStep());
        }

        public string GetLocalizedNameForCurrentStep()
        {
            return m_pSpec.NameKey.LocalizeKey().Replace("<NUM>", GetRequiredNumberForCurrentStep().ToString());
        }

        public string GetLocalizedDescriptionForCurrentStep()
        {
            return m_pSpec.DescriptionKey.LocalizeKey().Replace("<NUM>", GetRequiredNumberForCurrentStep().ToString());
        }

        /// <summary>
        /// The first step whose reward is still to collect; the last step once all are collected.
        /// </summary>
        private int GetCurrentStep()
        {
            return System.Math.Min(m_iNumStepRewardsCollected, m_pSpec.NumSteps - 1);
        }
    }
}
