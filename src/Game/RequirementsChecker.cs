/*
 * Adds game-specific conditions to the library requirements checker. Evaluate checks the
 * expression for a fixed set of condition names by substring. On a match it returns the game state
 * as bool text, "True" or "False", and it passes every other expression to the base
 * implementation. Only CanAcquireLock reads parameters: it takes the first comma-separated value
 * between the parentheses as a lock context.
 */
using RALREVAN;
using RALREVAN.WB2D;
using Util = RALREVAN.Util;

namespace Game
{
	public class RequirementsChecker : RALREVAN.WB2D.RequirementsChecker
	{
		//------------------------------------------------------------------------------------------------------------
		#region Member Data

		private static RequirementsChecker s_instance;

		#endregion

		//------------------------------------------------------------------------------------------------------------
		#region De/Constructors

		public RequirementsChecker() : base()
		{
			s_instance = this;
		}

		///--------------------------------------------------------------------------------------------
		~RequirementsChecker()
		{
			if (ReferenceEquals(s_instance, this)) s_instance = null;
		}

		///--------------------------------------------------------------------------------------------
		public static RequirementsChecker Get { get { return s_instance; } }

		#endregion
		
		//------------------------------------------------------------------------------------------------------------
		#region Methods

		protected override string Evaluate(string strExpression)
		{
			//Strip out and parameters from the expression
			string strParameters = Util.Text.GetTextBetweenCharacters(strExpression, '(', ')');

			// The tests run in this order and the first hit wins, so a new name that contains an
			// earlier name would be shadowed by it.
			if (strExpression.Contains("IsInDiceRoll"))
				return BoardGamePresentation.Get.IsShowing.ToString();
			else if (strExpression.Contains("HasHouseNeedingOrderHelp"))
				return DirectorScriptRunner.Get.HasHouseNeedingOrderHelp().ToString();
			else if (strExpression.Contains("HasHouseNeedingOrderTrash"))
				return DirectorScriptRunner.Get.HasHouseNeedingOrderTrash().ToString();
			else if (strExpression.Contains("HasSelectedClearable"))
				return (TutorialManager.Get.GetSelectedClearable() != null).ToString();
			else if (strExpression.Contains("CanAcquireLock"))
			{
				// If the parameters are "Tutorial,2", the lock context is "Tutorial".
				string strLockContext = GetLockContextFromParameters(strParameters);
				return DirectorScriptRunner.Get.CanAcquireLock(strLockContext).ToString();
			}
			else if (strExpression.Contains("IsCFPShowingOrWaitingToShow"))
				return CumulativeFreeParkingManager.Get.IsShowingOrWaitingToShow().ToString();
			else if (strExpression.Contains("IsInWorldEditor"))
				return Menu_WorldEditor.Get.Showing.ToString();
			else if (strExpression.Contains("IsLeavingWorldEditor"))
				return (Menu_WorldEditor.Get.Showing && (Menu_WorldEditor.Get.IsClosing || Menu_WorldEditor.Get.PreparingToClose)).ToString();
		
				return base.Evaluate(strExpression);
		}

		private string GetLockContextFromParameters(string strParameters)
		{
			string[] strList = strParameters.Split(",".ToCharArray());
			// Without a comma, the whole parameter text is used.
			return strList[0];
		}
		#endregion

	} //class RequirementsChecker
} //namespace Game
