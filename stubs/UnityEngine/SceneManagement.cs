// Stand-in for the Unity engine: scene loads run the builder the host registered for the scene's name.
using System;

namespace UnityEngine
{
    /// <summary>
    /// A scene load: progress stops at 0.9 while allowSceneActivation is false; the switch happens at
    /// the end of a frame.
    /// </summary>
    public class AsyncOperation : YieldInstruction
    {
        internal string SceneName;

        public bool allowSceneActivation { get; set; } = true;
        public float progress { get; internal set; }
        public bool isDone { get; internal set; }
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name { get; internal set; }
    }

    public static class SceneManager
    {
        public static Scene GetActiveScene()
        {
            return new Scene { name = Runtime.ActiveScene };
        }

        /// <summary>
        /// Done at once outside a frame, else at the end of the frame.
        /// </summary>
        public static void LoadScene(string inSceneName)
        {
            LoadSceneAsync(inSceneName);
            if (!Host.InFrame)
            {
                Runtime.FinishSceneLoads();
            }
        }

        public static AsyncOperation LoadSceneAsync(string inSceneName)
        {
            Console.WriteLine("[scene] loading " + inSceneName);
            AsyncOperation load = new AsyncOperation { SceneName = inSceneName };
            Runtime.SceneLoads.Add(load);
            return load;
        }
    }
}
