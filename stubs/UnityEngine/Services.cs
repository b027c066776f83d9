// Stand-in for Unity's engine (UnityEngine): saved preferences, application, scenes, log, audio,
// animation, renderers and UI components.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    /// <summary>Kept in the file the host names with UseFile, else in memory only.</summary>
    public static class PlayerPrefs
    {
        /// <summary>
        /// Imitates Unity services: preferences stored as text tagged i: or s: by type, application
        /// quit, audio heard, animator triggers bound by the host, renderers and UI fields.
        /// </summary>
        static readonly Dictionary<string, string> values = new Dictionary<string, string>();
        static string file;

        public static void UseFile(string path)
        {
            file = path;
            values.Clear();
            if (path != null && File.Exists(path))
                foreach (string line in File.ReadAllLines(path))
                {
                    string[] parts = line.Split('\t', 2);
                    values[parts[0]] = parts[1];
                }
        }

        public static int GetInt(string key, int defaultValue = 0) =>
            values.TryGetValue(key, out string v) && v.StartsWith("i:") ? int.Parse(v.Substring(2)) : defaultValue;

        public static string GetString(string key, string defaultValue = "") =>
            values.TryGetValue(key, out string v) && v.StartsWith("s:") ? v.Substring(2) : defaultValue;

        public static void SetInt(string key, int value) => Set(key, "i:" + value);
        public static void SetString(string key, string value) => Set(key, "s:" + value);

        static void Set(string key, string value)
        {
            values[key] = value;
            // Every set rewrites the whole file at once, unlike Unity, which writes to disk on
            // Save or on quit.
            if (file != null) File.WriteAllLines(file, values.Select(p => p.Key + "\t" + p.Value));
        }
    }

    public static class Application
    {
        public static event Action quitting;

        /// <summary>
        /// This only raises quitting and does not end the process, unlike Unity's built player,
        /// which closes.
        /// </summary>
        public static void Quit() => quitting?.Invoke();

        public static void LoadLevel(string name) => SceneManagement.SceneManager.LoadSceneAsync(name);
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
    }

    public class HideInInspector : Attribute { }

    public class Sprite : Object { }

    public class AudioClip : Object { }

    public class AudioSource : Behaviour
    {
        /// <summary>The clips heard since the host last cleared the list.</summary>
        public static readonly List<string> heard = new List<string>();

        public AudioClip clip;
        public bool loop;
        public bool mute;
        public bool isPlaying { get; private set; }

        public void PlayOneShot(AudioClip sound)
        {
            if (!mute && sound != null) heard.Add(sound.name);
        }

        public void Play() => isPlaying = true;
    }

    /// <summary>The host binds each trigger to what its clip would do.</summary>
    public class Animator : Behaviour
    {
        readonly Dictionary<string, Action> clips = new Dictionary<string, Action>();

        public void Bind(string trigger, Action clip) => clips[trigger] = clip;

        public void SetTrigger(string name)
        {
            if (clips.TryGetValue(name, out Action clip)) clip();
        }
    }

    public class Renderer : Component
    {
        public bool enabled { get; set; } = true;
        public string sortingLayerName = "Default";
        public int sortingOrder;
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite;
        public Color color = Color.white;
    }

    public class MeshRenderer : Renderer { }

    public class TextMesh : Component
    {
        public string text = "";
    }
}

namespace UnityEngine.UI
{
    public class Text : Behaviour
    {
        public string text = "";
    }

    public class Image : Behaviour
    {
        public Sprite sprite;
        public float fillAmount = 1;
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
        /// <summary>The scene is loaded at the end of the frame.</summary>
        public static void LoadSceneAsync(string sceneName) => Engine.RequestScene(sceneName);

        public static Scene GetActiveScene() => new Scene { name = Engine.sceneName };
    }
}
