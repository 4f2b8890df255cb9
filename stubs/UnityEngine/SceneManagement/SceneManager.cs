// Stand-in for the Unity engine: UnityEngine.SceneManagement (scenes are built by the host, see HostLoop.LoadScene).
namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode
    {
        Single = 0,
        Additive = 1
    }

    public struct Scene
    {
        private int m_iHandle;

        internal Scene(int iHandle)
        {
            m_iHandle = iHandle;
        }

        public int handle
        {
            get { return m_iHandle; }
        }

        public override bool Equals(object other)
        {
            return other is Scene && ((Scene)other).m_iHandle == m_iHandle;
        }

        public override int GetHashCode()
        {
            return m_iHandle;
        }
    }

    public static class SceneManager
    {
        public static Scene GetActiveScene()
        {
            return new Scene(HostLoop.ActiveSceneHandle);
        }

        /// <summary>A loaded scene by name or path; an invalid scene when none is loaded.</summary>
        public static Scene GetSceneByName(string name)
        {
            return new Scene(HostLoop.FindScene(name));
        }

        /// <summary>The load happens at the start of the next frame, with the host's SceneBuilder.</summary>
        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode = LoadSceneMode.Single)
        {
            return HostLoop.QueueSceneLoad(sceneName, mode == LoadSceneMode.Additive);
        }

        /// <summary>Moves the root objects of the source scene into the destination; the source is unloaded.</summary>
        public static void MergeScenes(Scene sourceScene, Scene destinationScene)
        {
            HostLoop.MergeScenes(sourceScene.handle, destinationScene.handle);
        }
    }
}
