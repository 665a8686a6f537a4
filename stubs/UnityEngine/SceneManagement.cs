// Stands in for UnityEngine.SceneManagement: a scene load clears the scene and runs the builder the driver registered.
namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        public static void LoadScene(string sceneName) => Driver.pendingScene = sceneName;
    }
}
