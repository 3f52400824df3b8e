// Stands in for UnityEngine.SceneManagement: scene loads run the setup the host registered for that name.
namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single, Additive }

    public struct Scene
    {
        readonly string sceneName;
        internal Scene(string name) { sceneName = name; }
        public string name => sceneName;
        public bool isLoaded => sceneName != null;
        public int buildIndex => -1;
        public bool IsValid() => sceneName != null;
        public override string ToString() => sceneName;
    }

    public static class SceneManager
    {
        public static void LoadScene(string sceneName) => Request(sceneName, null);
        /// <summary>
        /// The mode is ignored, so an Additive load also replaces the open scene, unlike Unity,
        /// which keeps it loaded alongside.
        /// </summary>
        public static void LoadScene(string sceneName, LoadSceneMode mode) => Request(sceneName, null);
        public static AsyncOperation LoadSceneAsync(string sceneName)
        {
            var op = new AsyncOperation();
            Request(sceneName, op);
            return op;
        }
        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode) => LoadSceneAsync(sceneName);
        public static Scene GetActiveScene() => new Scene(World.sceneName);

        static void Request(string name, AsyncOperation op)
        {
            World.pendingScene = name;
            if (op != null) World.pendingOps.Add(op);
        }
    }
}
