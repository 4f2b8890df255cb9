/*
 * Immutable pair of a failure code and a readable reason, passed to social-service callbacks in
 * place of a result.
 */
using RALREVAN.Util;

namespace RALREVAN.Social
{
    /// <summary>
    /// Represents an API returned error.
    /// </summary>
    public class SocialServiceError
    {
        private SocialRequestFailureCode m_eCode;
        private string m_strReason;

        public SocialServiceError(SocialRequestFailureCode eCode, string strReason)
        {
            m_eCode = eCode;
            m_strReason = strReason;
        }

        public SocialRequestFailureCode Code
        {
            get { return m_eCode; }
        }

        public string Reason
        {
            get { return m_strReason; }
        }

        public override string ToString()
        {
            // For example, a failed friends load prints "Error SocialServiceError : Friends
            // request failed...".
            return string.Format("Error {0} : {1}", m_eCode.ToString(), m_strReason);
        }
    }
}
