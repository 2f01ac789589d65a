// Stand-in for part of the Unity engine: Animator, audio, Renderer, Material, Sprite and Gizmos. They
// draw and play nothing; they keep what they were told, where the example and tests can read it.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Animator : Behaviour
    {
        public readonly List<string> triggersSet = new List<string>();
        public readonly Dictionary<string, bool> bools = new Dictionary<string, bool>();

        public void SetTrigger(string name) { triggersSet.Add(name); }

        public void SetBool(string name, bool value) { bools[name] = value; }
    }

    public class AudioClip : Object { }

    public class AudioSource : Behaviour
    {
        public static readonly List<AudioClip> playedAtPoint = new List<AudioClip>();
        public readonly List<AudioClip> played = new List<AudioClip>();
        public AudioClip clip;

        public void Play() { played.Add(clip); }

        public static void PlayClipAtPoint(AudioClip clip, Vector3 position) { playedAtPoint.Add(clip); }
    }

    public class Material : Object
    {
        public Vector2 mainTextureOffset;
    }

    public class Renderer : Component
    {
        public Material material = new Material();
    }

    public class Sprite : Object { }

    public static class Gizmos
    {
        public static readonly List<(Vector3 center, Vector3 size)> cubes = new List<(Vector3 center, Vector3 size)>();

        public static void DrawCube(Vector3 center, Vector3 size) { cubes.Add((center, size)); }
    }
}
