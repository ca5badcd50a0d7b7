// Stand-in for the Unity engine, written for this project: the UI elements the scripts set and
// read, and scene loading. Nothing is drawn.
using UnityEngine;

namespace UnityEngine.UI
{
    public class Text : Behaviour
    {
        public string text = "";
        public Color color;
    }

    public class Image : Behaviour
    {
        public Color color;
    }

    public class Slider : Behaviour
    {
        public float value;
    }

    public class Button : Behaviour
    {
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name;
    }

    public static class SceneManager
    {
        // The scene is built at the end of the frame from Engine.scenes.
        public static void LoadScene(string sceneName) { Engine.nextScene = sceneName; }

        public static Scene GetActiveScene() { return new Scene { name = Engine.activeScene }; }
    }
}
