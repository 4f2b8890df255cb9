// Stand-in for the Unity engine: Social, the device's social platform. There is none here: nobody signs in, requests fail.
using System;
using UnityEngine.SocialPlatforms;

namespace UnityEngine
{
    public static class Social
    {
        private sealed class LocalUser : ILocalUser
        {
            public string userName { get { return string.Empty; } }
            public string id { get { return string.Empty; } }
            public Texture2D image { get { return null; } }
            public bool authenticated { get { return false; } }
            public IUserProfile[] friends { get { return new IUserProfile[0]; } }

            /// <summary>
            /// The callback runs at once with false and authenticated stays false; Unity's own
            /// local platform, used in the editor, instead signs in a placeholder user and reports
            /// success.
            /// </summary>
            public void Authenticate(Action<bool> callback)
            {
                Debug.Log("Social: sign-in requested; no social platform, not signed in");
                callback(false);
            }

            public void LoadFriends(Action<bool> callback)
            {
                Debug.Log("Social: friends requested; not signed in");
                callback(false);
            }
        }

        private static readonly LocalUser s_pLocalUser = new LocalUser();

        public static ILocalUser localUser { get { return s_pLocalUser; } }

        public static void LoadUsers(string[] userIDs, Action<IUserProfile[]> callback)
        {
            Debug.Log("Social: profiles of " + string.Join(", ", userIDs) + " requested; no social platform");
            callback(new IUserProfile[0]);
        }

        public static void ReportProgress(string achievementID, double progress, Action<bool> callback)
        {
            Debug.Log("Social: achievement " + achievementID + " progress " + progress + " not reported, no social platform");
            callback(false);
        }

        public static void ShowAchievementsUI()
        {
            Debug.Log("Social: achievements view requested; no social platform");
        }
    }
}
