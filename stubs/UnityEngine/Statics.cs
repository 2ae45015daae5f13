// Stand-in for the game engine, not the engine itself: time, input, screen, randomness, logging,
// quitting, object search and scene loading, with only the members that the scripts and the host call.
using System;
using System.Linq;

namespace UnityEngine {
    public static class Time {
        /// <summary>Seconds since the start; in FixedUpdate, the fixed step's time.</summary>
        public static float time { get; internal set; }
        public static float deltaTime { get; internal set; }
    }

    public static class Input {
        /// <summary>Pixels from the bottom left; the host sets it.</summary>
        public static Vector3 mousePosition { get; set; }
    }

    public static class Screen {
        public static int width => 1920;
        public static int height => 1080;
    }

    public static class Random {
        static readonly System.Random generator = new System.Random();
        public static float value => (float)generator.NextDouble();
    }

    public static class Debug {
        public static void Log(object message) => Console.WriteLine(message);
    }

    public static class Application {
        /// <summary>Raised by Quit; the host stops.</summary>
        public static event Action quitting;
        public static void Quit() => quitting?.Invoke();
    }

    public static class Resources {
        /// <summary>Inactive objects too, destroyed ones not.</summary>
        public static T[] FindObjectsOfTypeAll<T>() where T : Object => Engine.Find<T>(false).ToArray();
    }
}

namespace UnityEngine.SceneManagement {
    public struct Scene {
        internal Scene(int buildIndex) {
            this.buildIndex = buildIndex;
        }

        public int buildIndex { get; }
        public string name => Engine.scenes[buildIndex].name;
        public static bool operator ==(Scene a, Scene b) => a.buildIndex == b.buildIndex;
        public static bool operator !=(Scene a, Scene b) => !(a == b);
        public override bool Equals(object other) => other is Scene s && this == s;
        public override int GetHashCode() => buildIndex;
    }

    /// <summary>Scenes load one at a time: the loaded one is the active one.</summary>
    public static class SceneManager {
        public static int sceneCount => 1;
        public static Scene GetSceneAt(int index) => GetActiveScene();
        public static Scene GetActiveScene() => new Scene(Engine.activeScene);
        public static void LoadScene(int sceneBuildIndex) => Engine.LoadScene(sceneBuildIndex);
        public static void LoadScene(string sceneName) => Engine.LoadScene(Engine.scenes.FindIndex(s => s.name == sceneName));
    }
}
