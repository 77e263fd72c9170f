// Stand-ins for UnityEngine.SceneManagement.Scene and SceneManager. Scenes are the host's table (EngineHost.RegisterScene);
// LoadScene replaces the loaded scene at the end of the frame.
namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        private readonly int handle;

        internal Scene(int handle)
        {
            this.handle = handle;
        }

        public string name
        {
            get
            {
                foreach (Engine.SceneEntry s in Engine.sceneTable)
                    if (s.buildIndex == handle) return s.name;
                return null;
            }
        }
    }

    public static class SceneManager
    {
        public static Scene GetActiveScene()
        {
            return new Scene(Engine.activeScene != null ? Engine.activeScene.buildIndex : 0);
        }

        /// <summary>Replaces the loaded scene with the named one at the end of this frame.</summary>
        public static void LoadScene(string sceneName)
        {
            if (Engine.FindScene(sceneName) == null)
            {
                Debug.LogError("Scene '" + sceneName + "' couldn't be loaded because it has not been added to the build settings.");
                return;
            }
            Engine.RequestScene(sceneName);
        }
    }
}
