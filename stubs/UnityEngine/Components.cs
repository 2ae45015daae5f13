// Stand-in for the game engine, not the engine itself: art, sound and physics components, plain
// holders with only the members that the scripts and the host call. Nothing is drawn; a played sound
// is printed.
using System;

namespace UnityEngine {
    public class Mesh : Object { }

    public class AudioClip : Object { }

    public class MeshFilter : Component {
        public Mesh mesh;
    }

    public class TextMesh : Component {
        public string text;
    }

    public class TrailRenderer : Component {
        public void Clear() { }
    }

    public class Rigidbody : Component {
        public void MovePosition(Vector3 position) => transform.position = position;
    }

    public class AudioSource : Behaviour {
        public AudioClip clip;
        public void Play() => Console.WriteLine($"[sound] {clip?.name}");
    }

    public class Animator : Behaviour {
        /// <summary>The animator controller is an engine asset: the host plays its part from the triggers.</summary>
        public Action<string> onTrigger;
        public void SetTrigger(string name) => onTrigger?.Invoke(name);
    }
}
