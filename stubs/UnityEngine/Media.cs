// Unity engine stand-in (the engine is not available here): camera, screen, input, time, sound, GUI,
// particles, animation and assets, with the members the game calls. What Unity would show, play or
// log is kept where the host can read it: GUI.boxes, AudioSource.played, Debug.Log to standard error.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        public float fieldOfView = 60;

        /// <summary>The first live camera of the scene.</summary>
        public static Camera main => Host.Live().Select(g => g.GetComponent<Camera>()).FirstOrDefault(c => c);
        public static Camera mainCamera => main;

        public float pixelWidth => Screen.width;
        public float pixelHeight => Screen.height;

        /// <summary>x and y in pixels from the bottom left, z the depth along the camera's forward.</summary>
        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            var local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            float focal = pixelHeight / 2 / (float)Math.Tan(fieldOfView / 2 * Mathf.Deg2Rad);
            return new Vector3(pixelWidth / 2 + focal * local.x / local.z, pixelHeight / 2 + focal * local.y / local.z, local.z);
        }
    }

    public static class Screen
    {
        public static int width = 800, height = 600;
        public static bool showCursor = true;
    }

    public static class Time
    {
        public const float deltaTime = 0.02f;
        public static int frameCount { get; internal set; }
        public static float time => (float)(frameCount * (double)deltaTime);
    }

    /// <summary>Buttons and axes by their input names, set by the host.</summary>
    public static class Input
    {
        internal static readonly Dictionary<string, float> axes = new Dictionary<string, float>();
        // A held button and the frame it went down.
        internal static readonly Dictionary<string, int> held = new Dictionary<string, int>();

        public static float GetAxis(string axisName) => axes.TryGetValue(axisName, out var value) ? value : 0;
        public static bool GetButton(string buttonName) => held.ContainsKey(buttonName);
        public static bool GetButtonDown(string buttonName) => held.TryGetValue(buttonName, out var frame) && frame == Time.frameCount;
    }

    public static class Debug
    {
        public static void Log(object message) => Console.Error.WriteLine(message);
        public static void DrawLine(Vector3 start, Vector3 end) { }
    }

    public static class Gizmos
    {
        public static Color color;
        public static void DrawLine(Vector3 from, Vector3 to) { }
    }

    public static class Application
    {
        public static string loadedLevelName { get; internal set; }

        /// <summary>At the end of the frame the scene is cleared and the host builds the level.</summary>
        public static void LoadLevel(string name) => Host.pendingLevel = name;

        public static void Quit() => Host.quitRequested = true;
    }

    public class Renderer : Component
    {
        public bool enabled = true;
        public Material material = new Material();

        internal override Component Clone()
        {
            var copy = (Renderer)base.Clone();
            copy.material = new Material(material);
            return copy;
        }
    }

    public class Material : Object
    {
        readonly Dictionary<string, Color> colors = new Dictionary<string, Color> { ["_Color"] = Color.white };

        public Material() { }
        public Material(Material source) { colors = new Dictionary<string, Color>(source.colors); }

        public Color color
        {
            get => GetColor("_Color");
            set => SetColor("_Color", value);
        }

        public Color GetColor(string propertyName) => colors.TryGetValue(propertyName, out var c) ? c : default;
        public void SetColor(string propertyName, Color c) => colors[propertyName] = c;
    }

    /// <summary>A clip is a blank placeholder with a name.</summary>
    public class AudioClip : Object { }

    public class AudioSource : Behaviour
    {
        /// <summary>Every sound played, in order: what the speakers would give.</summary>
        public static readonly List<(AudioSource source, AudioClip clip, float volume)> played = new List<(AudioSource, AudioClip, float)>();

        public void PlayOneShot(AudioClip clip, float volumeScale = 1) => played.Add((this, clip, volumeScale));
    }

    public class TextAsset : Object
    {
        public TextAsset(string text) { this.text = text; }
        public string text { get; }
    }

    public class Texture2D : Object
    {
        readonly int width;
        readonly Color[] pixels;

        public Texture2D(int width, int height)
        {
            this.width = width;
            pixels = new Color[width * height];
        }

        public Color GetPixel(int x, int y) => pixels[y * width + x];
        public void SetPixel(int x, int y, Color color) => pixels[y * width + x] = color;
    }

    public class GUITexture : Behaviour
    {
        public Color color = new Color(0.5f, 0.5f, 0.5f, 0.5f);
        public Texture2D texture;
    }

    public class GUIStyleState { public Color textColor; }
    public class GUIStyle { public GUIStyleState normal = new GUIStyleState(); }
    public class GUISkin : Object { public GUIStyle box = new GUIStyle(); }

    public static class GUI
    {
        public static GUISkin skin;
        public static Color color = Color.white;

        /// <summary>The boxes drawn by this frame's OnGUI: the text and its colour as shown.</summary>
        public static readonly List<(string text, Color color)> boxes = new List<(string, Color)>();

        public static void Box(Rect position, string text)
        {
            var textColor = skin ? skin.box.normal.textColor : Color.black;
            textColor.a *= color.a;
            boxes.Add((text, textColor));
        }
    }

    public enum EventType { KeyDown, Repaint }
    public enum KeyCode { None = 0, Space = 32 }

    /// <summary>The GUI event being handled; the host only repaints.</summary>
    public class Event
    {
        public static Event current = new Event { type = EventType.Repaint };
        public EventType type;
        public KeyCode keyCode;
    }

    /// <summary>While playing it holds a few live particles; it plays from the start.</summary>
    public class ParticleSystem : Component
    {
        public struct Particle { public Color color; }

        Particle[] live = Emit();

        static Particle[] Emit() => Enumerable.Repeat(new Particle { color = Color.white }, 10).ToArray();

        public void Play() { if (live.Length == 0) live = Emit(); }
        public void Stop() => live = new Particle[0];

        public int GetParticles(Particle[] particles)
        {
            int count = Math.Min(particles.Length, live.Length);
            Array.Copy(live, particles, count);
            return count;
        }

        public void SetParticles(Particle[] particles, int size) => live = particles.Take(size).ToArray();
    }

    /// <summary>A blank placeholder clip with a length.</summary>
    public class AnimationClip : Object
    {
        public float length;
    }

    public class AnimationState
    {
        public string name { get; internal set; }
        public float length { get; internal set; }
        public float speed = 1;
    }

    public class Animation : Behaviour
    {
        readonly Dictionary<string, AnimationState> states = new Dictionary<string, AnimationState>();
        string playing;

        public AnimationState this[string name] => states.TryGetValue(name, out var state) ? state : null;

        public void AddClip(AnimationClip clip, string newName) =>
            states[newName] = new AnimationState { name = newName, length = clip.length };

        public void CrossFade(string animation, float fadeLength = 0.3f) => playing = animation;

        public bool IsPlaying(string name) => playing == name;
    }
}
