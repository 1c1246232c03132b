// Stand-ins for Unity's UI text, scene loading and Blur image effect: plain, they draw nothing.
namespace UnityEngine.UI
{
    public class Text : Behaviour
    {
        public string text = "";
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        // At the next frame every object not kept by DontDestroyOnLoad goes and the host builds the scene.
        public static void LoadSceneAsync(string sceneName) => Engine.load = sceneName;
    }
}

namespace UnityStandardAssets.ImageEffects
{
    public class Blur : UnityEngine.Behaviour
    {
        public int iterations = 3;
    }
}
