/*
 * Builds and holds the API host string by inserting a branch value into the configured ApiHost
 * format template. ApiHost stays null until one of the Initialize overloads runs.
 */
namespace RALREVAN
{
    public class URLManager : GameComponent
    {
        private static URLManager s_instance;

        private string m_strHost;

        public URLManager()
        {
            s_instance = this;
        }

        public static URLManager Get
        {
            get
            {
                return s_instance;
            }
        }

        public string ApiHost
        {
            get
            {
                return m_strHost;
            }
        }

        ~URLManager()
        {
            if (ReferenceEquals(s_instance, this)) s_instance = null;
        }

        public void Initialize(string strBranch)
        {
            m_strHost = string.Format(JSONData.Get.Tuning_Base.ServerURLs.ApiHost, strBranch);
        }

        public void Initialize(string strBranch, string strInstance, string strFormat)
        {
            // strFormat first combines branch and instance, so "{0}-{1}" with "dev" and "2"
            // inserts "dev-2" into the host template.
            m_strHost = string.Format(JSONData.Get.Tuning_Base.ServerURLs.ApiHost, string.Format(strFormat, strBranch, strInstance));
        }
    }
}
