// Stand-in for the Unity engine: Advertisements, SceneManagement, and the EventSystems/TMPro namespaces
// (the game only names the last two in `using` directives).
using System;
using System.Collections.Generic;

namespace UnityEngine.Advertisements
{
    public static class Advertisement
    {
        public static bool debugMode { get; set; }

        public static bool IsReady() => true;

        public static void Show() => Console.Out.WriteLine("[Advertisement] An advertisement was shown.");
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        // The scene-root GameObjects, active or not, in the order they became roots.
        public GameObject[] GetRootGameObjects()
        {
            List<GameObject> list = new List<GameObject>();
            foreach (Transform t in Engine.Roots)
            {
                list.Add(t.gameObject);
            }
            return list.ToArray();
        }
    }

    public static class SceneManager
    {
        public static Scene GetActiveScene() => new Scene();
    }
}

namespace UnityEngine.EventSystems
{
    public class EventSystem : MonoBehaviour
    {
    }
}

namespace TMPro
{
    public class TextMeshProUGUI : UnityEngine.MonoBehaviour
    {
    }
}
