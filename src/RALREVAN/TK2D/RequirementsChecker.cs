
/*
 * Makes any expression containing "IsSkipFlagSet" evaluate to the string form of the director
 * script runner's skip flag, and hands every other expression to the base evaluator; the
 * last-constructed checker is kept in a static for Get.
 */
namespace RALREVAN.TK2D
{
    public class RequirementsChecker : RALREVAN.RequirementsChecker
    {
        /// <summary>
        /// Singleton.
        /// </summary>
        private static RequirementsChecker s_instance;

        public RequirementsChecker()
        {
            s_instance = this;
        }

        /// <summary>
        /// Singleton instance.
        /// </summary>
        public static RequirementsChecker Get
        {
            get { return s_instance; }
        }

        /// <summary>
        /// Runs at garbage collection and clears Get only if no newer checker has replaced this
        /// one.
        /// </summary>
        ~RequirementsChecker()
        {
            if (ReferenceEquals(s_instance, this))
                s_instance = null;
        }

        //*****************************************************************************
        /// <summary>
        /// Evaluate the specified expression.
        /// </summary>
        /// <returns>The evaluate.</returns>
        /// <param name="strExpression">String expression.</param>
        //*****************************************************************************
        protected override string Evaluate(string strExpression)
        {
            // This is a substring test, so an expression like "!IsSkipFlagSet" also returns just
            // the flag, with the rest of its text ignored.
            if (strExpression.Contains("IsSkipFlagSet"))
            {
                return DirectorScriptRunner.Get.SkipFlag.ToString();
            }

            return base.Evaluate(strExpression);
        }
    }
}
