// Stand-in for UnityEngine.SceneManagement (Unity engine, absent here): no scene files; loading a scene destroys the objects not kept and raises sceneLoaded.
using UnityEngine.Events;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode
    {
        Single = 0,
        Additive = 1
    }

    public struct Scene
    {
        public string name { get; internal set; }
    }

    public static class SceneManager
    {
        private const string StartScene = "Main";
        private static string s_Active = StartScene;

        public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;

        public static Scene GetActiveScene()
        {
            return new Scene { name = s_Active };
        }

        public static void LoadScene(string sceneName)
        {
            LoadScene(sceneName, LoadSceneMode.Single);
        }

        /// <summary>
        /// Any scene name is accepted and the load finishes before this returns. Unity needs the
        /// scene in the build and completes the load on the next frame.
        /// </summary>
        public static void LoadScene(string sceneName, LoadSceneMode mode)
        {
            if (mode == LoadSceneMode.Single)
            {
                foreach (GameObject go in PlayerLoop.RootObjects())
                {
                    if (!go.m_DontDestroyOnLoad)
                    {
                        Object.Destroy(go);
                    }
                }
                s_Active = sceneName;
            }
            sceneLoaded?.Invoke(new Scene { name = sceneName }, mode);
        }

        internal static void Reset()
        {
            s_Active = StartScene;
        }
    }
}
