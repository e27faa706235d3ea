// Stand-in for the Unity engine's (not Unity itself) services: time, screen, camera, input, 2D
// physics, sprites, particles, sound, prefs, resources and the application. Sound and URLs are
// printed lines; the host feeds input through Input.Press, Release and PressKey.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;

namespace UnityEngine
{
    public static class Time
    {
        internal static double exactTime;
        /// <summary>
        /// Fixed at one sixtieth of a second, matching the step Advance adds to the clock each
        /// frame; Unity's deltaTime is the measured length of the last frame.
        /// </summary>
        public static float deltaTime => 1f / 60;
        public static float time => (float)exactTime;
        public static int frameCount { get; private set; }
        /// <summary>
        /// Returns the simulated frame clock, so it stands still between Advance calls; Unity's
        /// realtimeSinceStartup is real time since start.
        /// </summary>
        public static float realtimeSinceStartup => time;

        internal static void Advance()
        {
            frameCount++;
            exactTime += 1.0 / 60;
        }
    }

    public static class Screen
    {
        public static int width { get; set; } = 480;
        public static int height { get; set; } = 800;
    }

    /// <summary>Orthographic only.</summary>
    public class Camera : Behaviour
    {
        public float orthographicSize = 5;

        public static Camera main
        {
            get
            {
                foreach (GameObject go in Engine.ActiveObjects())
                {
                    Camera c = go.GetComponent<Camera>();
                    if (c != null && c.enabled && go.tag == "MainCamera") return c;
                }
                return null;
            }
        }

        float HalfWidth => orthographicSize * Screen.width / Screen.height;

        public Vector3 ScreenToWorldPoint(Vector3 p)
        {
            Vector3 c = transform.position;
            return new Vector3(c.x + (p.x / Screen.width * 2 - 1) * HalfWidth, c.y + (p.y / Screen.height * 2 - 1) * orthographicSize, c.z + p.z);
        }

        public Vector3 WorldToScreenPoint(Vector3 p)
        {
            Vector3 c = transform.position;
            return new Vector3(((p.x - c.x) / HalfWidth + 1) / 2 * Screen.width, ((p.y - c.y) / orthographicSize + 1) / 2 * Screen.height, p.z - c.z);
        }
    }

    public enum KeyCode { None, Escape }

    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

    public struct Touch
    {
        public int fingerId;
        public Vector2 position;
        public TouchPhase phase;
    }

    /// <summary>One finger, which is also the mouse. The host sets it for the next frame.</summary>
    public static class Input
    {
        static readonly List<Touch> fingers = new List<Touch>();
        static bool mouseUp;
        static KeyCode keyDown;

        public static Vector3 mousePosition { get; private set; }
        public static int touchCount => fingers.Count;
        public static Touch[] touches => fingers.ToArray();
        public static Touch GetTouch(int index) => fingers[index];
        public static bool GetMouseButtonUp(int button) => button == 0 && mouseUp;
        public static bool GetKeyDown(KeyCode key) => key != KeyCode.None && key == keyDown;

        /// <summary>A finger touches down at the screen point and stays there until Release.</summary>
        public static void Press(Vector2 position)
        {
            fingers.Clear();
            fingers.Add(new Touch { position = position, phase = TouchPhase.Began });
            mousePosition = position;
        }

        public static void Release()
        {
            for (int i = 0; i < fingers.Count; i++)
            {
                fingers[i] = new Touch { position = fingers[i].position, phase = TouchPhase.Ended };
            }
            mouseUp = true;
        }

        public static void PressKey(KeyCode key) => keyDown = key;

        internal static void EndFrame()
        {
            keyDown = KeyCode.None;
            mouseUp = false;
            fingers.RemoveAll(t => t.phase == TouchPhase.Ended);
            for (int i = 0; i < fingers.Count; i++)
            {
                fingers[i] = new Touch { position = fingers[i].position, phase = TouchPhase.Stationary };
            }
        }
    }

    public struct Bounds
    {
        public Vector3 min, max;
    }

    public class Collider2D : Behaviour
    {
        /// <summary>The collider's box in world units.</summary>
        public virtual Bounds bounds => new Bounds();
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size = new Vector2(1, 1);
        public Vector2 offset;

        public override Bounds bounds
        {
            get
            {
                // Only scale and position are used, so rotation is ignored; Unity's bounds enclose
                // the rotated box.
                Vector3 s = transform.lossyScale;
                Vector3 c = transform.position + Vector3.Scale(s, offset);
                Vector3 half = new Vector3(Math.Abs(size.x * s.x) / 2, Math.Abs(size.y * s.y) / 2, 0);
                return new Bounds { min = c - half, max = c + half };
            }
        }
    }

    public struct RaycastHit2D
    {
        public Collider2D collider;
        public float distance;
    }

    public static class Physics2D
    {
        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance, int layerMask)
        {
            RaycastHit2D[] hits = RaycastAll(origin, direction, distance, layerMask);
            return hits.Length > 0 ? hits[0] : new RaycastHit2D();
        }

        /// <summary>
        /// Boxes on the masked layers that the ray meets within distance, nearest first and among
        /// equals the lowest z; a zero direction finds the boxes that hold the origin.
        /// </summary>
        public static RaycastHit2D[] RaycastAll(Vector2 origin, Vector2 direction, float distance, int layerMask)
        {
            List<(RaycastHit2D hit, float z)> found = new List<(RaycastHit2D, float)>();
            foreach (GameObject go in Engine.ActiveObjects())
            {
                Collider2D col = go.GetComponent<Collider2D>();
                if (col == null || !col.enabled || (layerMask & (1 << go.layer)) == 0) continue;
                Bounds b = col.bounds;
                float enter = 0, exit = distance;
                if (Slab(origin.x, direction.x, b.min.x, b.max.x, ref enter, ref exit) && Slab(origin.y, direction.y, b.min.y, b.max.y, ref enter, ref exit))
                {
                    found.Add((new RaycastHit2D { collider = col, distance = enter }, go.transform.position.z));
                }
            }
            found.Sort((p, q) => p.hit.distance != q.hit.distance ? p.hit.distance.CompareTo(q.hit.distance) : p.z.CompareTo(q.z));
            return found.ConvertAll(p => p.hit).ToArray();
        }

        static bool Slab(float o, float d, float min, float max, ref float enter, ref float exit)
        {
            if (d == 0) return o >= min && o <= max;
            float t1 = (min - o) / d, t2 = (max - o) / d;
            enter = Math.Max(enter, Math.Min(t1, t2));
            exit = Math.Min(exit, Math.Max(t1, t2));
            return enter <= exit;
        }
    }

    public class Sprite : Object { }

    public class SpriteRenderer : Behaviour
    {
        public Sprite sprite;
        public Color color = Color.white;
    }

    /// <summary>Alive for its duration after Play, and after it wakes in the scene.</summary>
    public class ParticleSystem : Component
    {
        public float duration = 0.5f;
        float aliveUntil;

        public void Play() => aliveUntil = Time.time + duration;
        /// <summary>
        /// Alive by the clock alone; Unity's IsAlive is true while the system still emits or has
        /// living particles.
        /// </summary>
        public bool IsAlive() => Time.time < aliveUntil;
        internal override void Wake() => Play();
    }

    public enum SystemLanguage { Belarusian, English, Russian, Ukrainian, Unknown }

    public static class Application
    {
        /// <summary>Raised by Quit; the host ends the program on it.</summary>
        public static event Action quitting;

        public static SystemLanguage systemLanguage
        {
            get
            {
                // Follows the current culture, which a test can switch, rather than the operating
                // system's language as in Unity; any language other than these four gives Unknown.
                switch (CultureInfo.CurrentCulture.TwoLetterISOLanguageName)
                {
                    case "be": return SystemLanguage.Belarusian;
                    case "en": return SystemLanguage.English;
                    case "ru": return SystemLanguage.Russian;
                    case "uk": return SystemLanguage.Ukrainian;
                    default: return SystemLanguage.Unknown;
                }
            }
        }

        public static void Quit() => quitting?.Invoke();
        public static void OpenURL(string url) => Console.WriteLine("open url: " + url);
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
    }

    /// <summary>Kept in a file (one "key TAB value" a line) so that saves outlive a restart.</summary>
    public static class PlayerPrefs
    {
        public static string path = Path.Combine(AppContext.BaseDirectory, "PlayerPrefs.txt");
        static Dictionary<string, string> values;
        static string loadedPath;

        static Dictionary<string, string> Values()
        {
            if (values != null && loadedPath == path) return values;
            values = new Dictionary<string, string>();
            loadedPath = path;
            if (File.Exists(path))
            {
                foreach (string line in File.ReadAllLines(path))
                {
                    string[] kv = line.Split('\t', 2);
                    if (kv.Length == 2) values[kv[0]] = kv[1];
                }
            }
            return values;
        }

        /// <summary>
        /// Ints and strings share one table, so GetInt parses whatever string is stored under the
        /// key and throws on one that is not a number; Unity keeps the types apart and returns the
        /// default.
        /// </summary>
        public static int GetInt(string key, int defaultValue) => Values().TryGetValue(key, out string v) ? int.Parse(v) : defaultValue;
        public static void SetInt(string key, int value) => SetString(key, value.ToString());
        public static string GetString(string key, string defaultValue) => Values().TryGetValue(key, out string v) ? v : defaultValue;

        public static void SetString(string key, string value)
        {
            Values()[key] = value;
            List<string> lines = new List<string>();
            foreach (KeyValuePair<string, string> kv in values) lines.Add(kv.Key + "\t" + kv.Value);
            // Every set rewrites the whole file at once, while Unity holds changes until
            // PlayerPrefs.Save or quitting.
            File.WriteAllLines(path, lines);
        }
    }

    public class TextAsset : Object
    {
        public string text;
    }

    public class AudioClip : Object { }

    /// <summary>Resources/NAME.txt loads as a TextAsset, Resources/NAME.wav as an AudioClip; else null.</summary>
    public static class Resources
    {
        public static Object Load(string path)
        {
            string file = Path.Combine(AppContext.BaseDirectory, "Resources", path);
            if (File.Exists(file + ".txt")) return new TextAsset { name = path, text = File.ReadAllText(file + ".txt") };
            if (File.Exists(file + ".wav")) return new AudioClip { name = path };
            return null;
        }
    }

    /// <summary>The loudspeaker's stand-in: prints the clip's name.</summary>
    public class AudioSource : Behaviour
    {
        public void PlayOneShot(AudioClip clip) => Console.WriteLine("sound: " + clip.name);
    }
}
