/*
 * Decides whether a requirement string holds by splitting it at the first comparison operator it
 * finds. Each side is turned into a value string, and the two values are compared. Evaluate
 * replaces a side that names a known game query with that query's result, using the text between
 * the parentheses as its argument; any other text passes through as a literal.
 */
using System;

using RALREVAN.Social;
using RALREVAN.Util;

namespace RALREVAN
{
    public class RequirementsChecker : GameComponent
    {
        // Private Static Variables

        private static RequirementsChecker s_instance = null;
        private static string[] s_operators = { ">=", ">", "<=", "<", "==", "!=" };

        // GameComponent Implementation

        public static RequirementsChecker Get
        {
            get { return s_instance; }
        }

        public RequirementsChecker()
        {
            s_instance = this;
        }
        
        ~RequirementsChecker()
        {
            // Clears the shared instance only when it still refers to this object, so a newer
            // RequirementsChecker that has registered itself is left in place.
            if (s_instance == this)
                s_instance = null;
        }

        // Public Methods

        public bool IsRequirementMet(string strRequirement)
        {
            // An absent requirement counts as met.
            if (string.IsNullOrEmpty(strRequirement))
                return true;

            // Two-character operators are tried before their one-character prefixes, so
            // "ResourceCount(gold) >= 10" splits on ">=" instead of leaving "= 10" to the right of
            // ">". The first operator in this list that appears anywhere in the string is the one
            // used.
            foreach (string strOperator in s_operators)
            {
                int iOperatorIndex = strRequirement.IndexOf(strOperator);
                if (iOperatorIndex >= 0)
                {
                    string strEvaluatedLeftSide = Evaluate(strRequirement.Substring(0, iOperatorIndex).Trim());
                    string strEvaluatedRightSide = Evaluate(strRequirement.Substring(iOperatorIndex + strOperator.Length, strRequirement.Length - (iOperatorIndex + strOperator.Length)).Trim());

                    switch (strOperator)
                    {
                        case ">=":
                            {
                                // The ordering operators need both evaluated sides to parse as
                                // long. With 12 gold, "ResourceCount(gold) >= 10" compares 12 >=
                                // 10 and returns true; a non-numeric side makes long.Parse throw.
                                return (long.Parse(strEvaluatedLeftSide) >= long.Parse(strEvaluatedRightSide));
                            }
                        case ">":
                            {
                                return (long.Parse(strEvaluatedLeftSide) > long.Parse(strEvaluatedRightSide));
                            }
                        case "<=":
                            {
                                return (long.Parse(strEvaluatedLeftSide) <= long.Parse(strEvaluatedRightSide));
                            }
                        case "<":
                            {
                                return (long.Parse(strEvaluatedLeftSide) < long.Parse(strEvaluatedRightSide));
                            }
                        case "==":
                            {
                                // Equality ignores case, so a bool result, which ToString renders
                                // as "True", matches a written "true".
                                return strEvaluatedLeftSide.ToLower() == strEvaluatedRightSide.ToLower();
                            }
                        case "!=":
                            {
                                return strEvaluatedLeftSide.ToLower() != strEvaluatedRightSide.ToLower();
                            }
                    }

                    return false;
                }
            }

            // A string with none of the operators is treated as not met.
            return false;
        }

        // Protected Methods

        protected virtual string Evaluate(string strExpression)
        {
            // The branches match by substring in this order, so the first known name found
            // anywhere in the expression wins.
            string strInnerExpression = Text.GetTextBetweenCharacters(strExpression, '(', ')');
            if (strExpression.Contains("ActionOccurrences"))
            {
                long lActionOccurrences = ActionTracker.Get.GetNumberOfTimesActionHasOccurred(strInnerExpression, true);
                return lActionOccurrences.ToString();
            }
            else if (strExpression.Contains("ResourceCount"))
            {
                return ResourceManager.Get.GetResourceCount(strInnerExpression).ToString();
            }
            else if (strExpression.Contains("HasResourceBeenSeen"))
            {
                bool bSeen = ResourceManager.Get.HasResourceBeenSeen(strInnerExpression);
                return bSeen.ToString();
            }
            else if (strExpression.Contains("IsLoggedIntoFacebook"))
            {
                return SocialServiceManager.Get.IsServiceLoggedIn(SocialServiceType.Facebook).ToString();
            }

            // Unrecognised text, such as a plain number, is returned unchanged and compared as a
            // literal; because Evaluate is virtual, a subclass can add more query names.
            return strExpression;
        }
    }
}
