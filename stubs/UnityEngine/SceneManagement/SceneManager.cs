// Stand-in for UnityEngine.SceneManagement.SceneManager (Unity engine): loads are recorded by EngineLoop like Application.LoadLevel.
namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        public static void LoadScene(string sceneName) { Application.LoadLevel(sceneName); }
    }
}
