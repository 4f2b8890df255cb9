using Google.Protobuf;

namespace RALREVAN
{
    public abstract class SaveGameContexts : GameComponent
    {
		// Private Static Variables

		private static SaveGameContexts s_instance;

		// Public Properties

        // Any time you change the save format you must increment SaveUpgradeVersion.
        abstract public int SaveUpgradeVersion { get; }
        
        // Core Contexts. Value used to reference this core context.
        // Must be one of the first GameSaver.k_iNumberOfSaveContexts, or SaveGame.ProtoBufData.Contexts won't map properly.
        
        abstract public int Resources { get; }
        /// <summary>
        /// Each value names a save slot passed to GameSaver.RequestSave.
        /// </summary>
        abstract public int Time { get; }
        abstract public int AnalyticData { get; }
        abstract public int Transactions { get; }
        abstract public int TrackedActions { get; }

		// Constructors

        public SaveGameContexts()
		{
			s_instance = this;
		}

		// Static Constructors

        static SaveGameContexts()
		{

		}

		// GameComponent Implementation

		public static SaveGameContexts Get
		{
			get { return s_instance; }
		}

        ~SaveGameContexts()
		{
			if (ReferenceEquals(s_instance, this)) s_instance = null;
		}
    }
}
