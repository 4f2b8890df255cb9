using RALREVAN;

namespace Dalvatia
{
	/// <summary>
	/// Holds the board game's data files: the board and its moves, the dice roll animations and the
	/// board game menus. Game's JSONData loads them after its own files.
	/// </summary>
	public sealed class JSONData : GameComponent
	{
		#region CONSTRUCTORS
		public JSONData() : base() { s_instance = this; }
		static JSONData() { }
		~JSONData() { if (ReferenceEquals(s_instance, this)) s_instance = null; }
		#endregion

		#region STATIC
		static JSONData s_instance;
		public static JSONData Get { get { return s_instance; } }
		#endregion

		#region FIELDS
		JSON_BoardGame m_BoardGame;
		public JSON_BoardGame BoardGame { get { return m_BoardGame; } }

		JSON_DiceRolls m_DiceRolls;
		public JSON_DiceRolls DiceRolls { get { return m_DiceRolls; } }

		JSON_Menus m_Menus;
		public JSON_Menus Menus { get { return m_Menus; } }
		#endregion

		#region MANIPULATORS
		public void LoadAllJSONs()
		{
			m_BoardGame = InputFileManager.Get.GetJSONData_Simple<JSON_BoardGame>("JSON/Dalvatia/BoardGame.txt");
			m_DiceRolls = InputFileManager.Get.GetJSONData_Simple<JSON_DiceRolls>("JSON/Dalvatia/DiceRolls.txt");
			m_Menus = InputFileManager.Get.GetJSONData<JSON_Menus>("JSON/Dalvatia/Menus.txt");
		}
		#endregion
	}
}
