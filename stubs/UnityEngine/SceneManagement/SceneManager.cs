// Stand-in for Unity's UnityEngine.SceneManagement.SceneManager: scenes are builders that the host registers.
using System;
using System.Collections.Generic;

namespace UnityEngine.SceneManagement
{
    public struct Scene { public string name { get; internal set; } }

    public static class SceneManager
    {
        static readonly Dictionary<string, Action> builders = new Dictionary<string, Action>();
        static string active = "";

        public static void RegisterBuilder(string sceneName, Action builder) => builders[sceneName] = builder;
        public static Scene GetActiveScene() => new Scene { name = active };

        // Like Unity, a load asked for during a frame happens at the end of that frame.
        public static void LoadScene(string sceneName)
        {
            if (!builders.TryGetValue(sceneName, out var builder))
            {
                Debug.LogError("Scene '" + sceneName + "' couldn't be loaded because it has not been added to the build settings.");
                return;
            }
            Engine.atFrameEnd(() => { active = sceneName; Engine.loadScene(builder); });
        }

        internal static void reset() => active = "";
    }
}
