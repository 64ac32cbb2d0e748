// Stand-in for the game engine's scene management (not the real engine library). Scenes are
// built by code the host registers with SceneManager.RegisterScene.
using System;

namespace UnityEngine.SceneManagement
{
    /// <summary>A loaded scene; only its name is kept.</summary>
    public struct Scene
    {
        readonly string m_Name;

        internal Scene(string name)
        {
            m_Name = name;
        }

        public string name
        {
            get { return m_Name ?? string.Empty; }
        }
    }

    public static class SceneManager
    {
        /// <summary>
        /// Loads the scene at the end of the current frame: every root object not kept with
        /// DontDestroyOnLoad is destroyed, then the builder registered for the name runs.
        /// </summary>
        public static void LoadScene(string sceneName)
        {
            EngineRuntime.RequestSceneLoad(sceneName);
        }

        public static Scene GetActiveScene()
        {
            return new Scene(EngineRuntime.s_ActiveScene);
        }

        /// <summary>Host: the code that builds the named scene's objects when it loads.</summary>
        public static void RegisterScene(string name, Action build)
        {
            EngineRuntime.RegisterScene(name, build);
        }
    }
}
