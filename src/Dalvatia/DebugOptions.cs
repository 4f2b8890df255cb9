using RALREVAN;

// Namespaces
namespace Dalvatia
{
	/// <summary>
	/// Monopoly debug options.
	/// </summary>
	public class DebugOptions : BaseBehaviour
	{
		/// <summary>
		/// Singleton Functions
		/// </summary>
		private static DebugOptions s_instance;

		public static DebugOptions Get
		{
			get { return s_instance; }
		}

		static DebugOptions() { }

		// Public Variables
		public bool LogDiceRolls = false;
		public bool QuickBoardMovement = false;
		public bool QuickDice = false;
		public bool ShowAllBoardTiles = false;
		public bool SuppressRollPrompt = false;
		public bool SuppressPassingGoRewards = false;

		// Mono Functions
		protected void Awake()
		{
			// Whichever instance runs Awake last becomes the shared instance.
			s_instance = this;
		}

		protected void OnDestroy()
		{
			s_instance = null;
		}
	}
}
