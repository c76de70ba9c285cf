// Stand-in for the Unity engine (UnityEngine.SceneManagement): scenes are not written; loading one destroys what is
// not DontDestroyOnLoad and raises sceneLoaded, where the host builds the scene's root objects.
using System.Linq;
using UnityEngine.Events;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single }

    public partial struct Scene
    {
        public string name { get; internal set; }
    }

    public static partial class SceneManager
    {
        static Scene _active;

        public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;

        public static Scene GetActiveScene() => _active;

        public static void LoadScene(string sceneName)
        {
            foreach (var root in EngineLoop.roots.Where(r => !r.dontDestroyOnLoad).ToList()) EngineLoop.DestroyNow(root);
            _active = new Scene { name = sceneName };
            sceneLoaded?.Invoke(_active, LoadSceneMode.Single);
        }
    }
}
