/*
 * Stores nine on/off switches, all false at start, named for kinds of simulation work or
 * presentation to skip, such as resource updates, resident creation, floating text, doobers and
 * construction help tasks. Other code reads each switch through its public Should query. Only this
 * class and its subclasses can change a switch, through a protected Start/Stop pair that sets the
 * field to true or false. The class never acts on the switches itself and does not save them; it
 * only keeps the answers that callers check.
 */
namespace RALREVAN.WB
{
    // ================================================================================================
    public class SimulationManager : GameComponent
    {
        /// <summary>
        /// Holds the most recently constructed instance; Get returns it, or null before the first
        /// construction.
        /// </summary>
        static private SimulationManager s_instance = null;
        static public SimulationManager Get { get { return s_instance; } }

        public SimulationManager() { s_instance = this; }
        /// <summary>
        /// Clears the shared reference only if it still refers to this object, so a replaced
        /// instance that is being finalized leaves the newer one reachable.
        /// </summary>
        ~SimulationManager() { if (ReferenceEquals(s_instance, this)) s_instance = null; }
        
        // Module Data
        private bool m_bIgnoreResourceUpdates = false;
        /// <summary>
        /// Each flag below starts false, so by default nothing is skipped or suppressed until a
        /// subclass calls the matching Start method.
        /// </summary>
        private bool m_bSuppressBuildingVisualUpdates = false;
        private bool m_bIgnoreResidentCreation = false;
        private bool m_bIgnoreProductionPresentation = false;
        private bool m_bIgnoreResourceOrderPresentation = false;
        private bool m_bIgnoreStorageFullFloatingText = false;
        private bool m_bIgnoreBuildingPhaseChange = false;
        private bool m_bSuppressDoobers = false; // Lots of things appear to take a shit on the CPU. The main thief is Doobers, but Resident behavior constructs and task related stuff here too.
        private bool m_bSuppressConstructionHelpTasks = false; // Thought worth it's own given its high frequency and the amount of garbage it creates.

        #region Public Interface

        // ========================================================================================
        public bool ShouldIgnoreResourceUpdates()
        {
            // Each query is a bare field read with no side effect, so callers can check it as
            // often as they like.
            return m_bIgnoreResourceUpdates;
        }

        // --------------------------------------------------
        public bool ShouldSuppressBuildingVisualUpdates()
        {
            return m_bSuppressBuildingVisualUpdates;
        }

        // --------------------------------------------------
        public bool ShouldIgnoreResidentCreation()
        {
            // Reports only the flag; any skipping that goes with it is done by the code that asks.
            return m_bIgnoreResidentCreation;
        }

        // --------------------------------------------------
        public bool ShouldIgnoreProductionPresentation()
        {
            return m_bIgnoreProductionPresentation;
        }

        // --------------------------------------------------
        public bool ShouldIgnoreResourceOrderPresentation()
        {
            return m_bIgnoreResourceOrderPresentation;
        }

        // --------------------------------------------------
        public bool ShouldIgnoreStorageFullFloatingText()
        {
            return m_bIgnoreStorageFullFloatingText;
        }

        // --------------------------------------------------
        public bool ShouldIgnoreBuildingPhaseChange()
        {
            return m_bIgnoreBuildingPhaseChange;
        }

        // --------------------------------------------------
        public bool ShouldSuppressDoobers()
        {
            return m_bSuppressDoobers;
        }

        // --------------------------------------------------
        public bool ShouldSuppressConstructionHelpTasks()
        {
            return m_bSuppressConstructionHelpTasks;
        }

        // --------------------------------------------------
        // Scene Loading
        // --------------------------------------------------
        protected void StartIgnoringResourceUpdates()
        {
            // Switches are plain bools, not counters: two Start calls followed by one Stop leave
            // the flag false, so overlapping users of one switch must agree on who stops it.
            m_bIgnoreResourceUpdates = true;
        }

        // --------------------------------------------------
        protected void StopIgnoringResourceUpdates()
        {
            // Stop does not check that a Start came first; calling it on a false flag leaves it
            // false.
            m_bIgnoreResourceUpdates = false;
        }

        // --------------------------------------------------
        protected void StartSuppressingBuildingVisualUpdates()
        {
            // Protected like every setter here, so only this class or a subclass can flip a
            // switch; outside code can only read it.
            m_bSuppressBuildingVisualUpdates = true;
        }

        // --------------------------------------------------
        protected void StopSuppressingBuildingVisualUpdates()
        {
            m_bSuppressBuildingVisualUpdates = false;
        }

        // --------------------------------------------------
        protected void StartIgnoringResidentCreation()
        {
            // Setting a flag has no immediate effect here; it changes only what the matching
            // Should query returns from then on.
            m_bIgnoreResidentCreation = true;
        }

        // --------------------------------------------------
        protected void StopIgnoringResidentCreation()
        {
            m_bIgnoreResidentCreation = false;
        }

        // --------------------------------------------------
        protected void StartIgnoringProductionPresentation()
        {
            m_bIgnoreProductionPresentation = true;
        }

        // --------------------------------------------------
        protected void StopIgnoringProductionPresentation()
        {
            m_bIgnoreProductionPresentation = false;
        }

        // --------------------------------------------------
        protected void StartIgnoringResourceOrderPresentation()
        {
            m_bIgnoreResourceOrderPresentation = true;
        }

        // --------------------------------------------------
        protected void StopIgnoringResourceOrderPresentation()
        {
            m_bIgnoreResourceOrderPresentation = false;
        }

        // --------------------------------------------------
        protected void StartIgnoringStorageFullFloatingText()
        {
            m_bIgnoreStorageFullFloatingText = true;
        }

        // --------------------------------------------------
        protected void StopIgnoringStorageFullFloatingText()
        {
            m_bIgnoreStorageFullFloatingText = false;
        }

        // --------------------------------------------------
        protected void StartIgnoringBuildingPhaseChange()
        {
            m_bIgnoreBuildingPhaseChange = true;
        }

        // --------------------------------------------------
        protected void StopIgnoringBuildingPhaseChange()
        {
            m_bIgnoreBuildingPhaseChange = false;
        }

        // --------------------------------------------------
        protected void StartSuppressingDoobers()
        {
            // Nothing in this class resets the flags on its own, so a switch that is left on stays
            // on until its Stop method is called.
            m_bSuppressDoobers = true;
        }

        // --------------------------------------------------
        protected void StopSuppressingDoobers()
        {
            m_bSuppressDoobers = false;
        }

        // --------------------------------------------------
        protected void StartSuppressingConstructionHelpTasks()
        {
            m_bSuppressConstructionHelpTasks = true;
        }

        // --------------------------------------------------
        protected void StopSuppressingConstructionHelpTasks()
        {
            // Clearing this flag only changes what ShouldSuppressConstructionHelpTasks reports;
            // nothing here replays work that callers skipped while it was set.
            m_bSuppressConstructionHelpTasks = false;
        }

        #endregion // Public Interface
    }
}
