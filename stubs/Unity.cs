// A plain stand-in for the Unity engine, which can't be had here: only the members that src/ and
// play/ call, and a player loop (StandIn.Player) that runs scripts, pointer events, keys and time
// as Unity would. No renderer and no sound device: logs and sounds are printed.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.EventSystems;

namespace UnityEngine
{
    public class Object { public string name; }

    public class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        public bool activeSelf { get; private set; } = true;
        public Transform transform;

        public GameObject(string name)
        {
            this.name = name;
            transform = AddComponent<RectTransform>();
            StandIn.Player.Objects.Add(this);
        }

        public T AddComponent<T>() where T : Component, new()
        {
            var component = new T { gameObject = this };
            components.Add(component);
            return component;
        }

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();
        public void SetActive(bool value) => activeSelf = value;
        internal bool activeInHierarchy => activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public T GetComponent<T>() => gameObject.GetComponent<T>();
    }

    public class MonoBehaviour : Component
    {
        internal bool started;
        public void Invoke(string methodName, float time) => StandIn.Player.Later(this, methodName, time);
    }

    public class Transform : Component
    {
        internal readonly List<Transform> children = new List<Transform>();
        public Transform parent { get; private set; }
        public Vector3 localPosition;
        public Vector3 localScale = new Vector3(1, 1, 1);
        public int childCount => children.Count;

        public Vector3 position
        {
            // Only adds up parent positions, while Unity's position also applies each parent's
            // rotation and scale.
            get => parent == null ? localPosition : parent.position + localPosition;
            set => localPosition = parent == null ? value : value - parent.position;
        }

        public void SetParent(Transform p)
        {
            parent?.children.Remove(this);
            parent = p;
            p?.children.Add(this);
        }

        // The sibling order is the draw order: the last child is drawn on top.
        public void SetSiblingIndex(int index)
        {
            // On a root object parent is null and this throws, while Unity reorders root objects
            // in the scene.
            parent.children.Remove(this);
            parent.children.Insert(index, this);
        }
    }

    public class RectTransform : Transform
    {
        public Vector2 sizeDelta;
        /// <summary>
        /// Only width is set, straight from sizeDelta.x; in Unity rect also has height and position
        /// and depends on the anchors.
        /// </summary>
        public Rect rect => new Rect { width = sizeDelta.x };

        public Vector2 anchoredPosition
        {
            get => new Vector2(localPosition.x, localPosition.y);
            set => localPosition = new Vector3(value.x, value.y, localPosition.z);
        }
    }

    public struct Rect { public float width; }
    public class Camera : Component { }

    public class CanvasGroup : Component
    {
        public float alpha = 1;
        public bool interactable = true;
        public bool blocksRaycasts = true;
    }

    public class AudioClip : Object { }

    public class AudioSource : Component
    {
        public void PlayOneShot(AudioClip clip) => Console.WriteLine("sound: " + clip.name);
    }

    public struct Vector2
    {
        public float x, y;
        public Vector2(float x, float y) { this.x = x; this.y = y; }
        public static Vector2 zero => new Vector2(0, 0);
        public static Vector2 operator +(Vector2 a, Vector2 b) => new Vector2(a.x + b.x, a.y + b.y);
        public static Vector2 operator -(Vector2 a, Vector2 b) => new Vector2(a.x - b.x, a.y - b.y);
    }

    public struct Vector3
    {
        public float x, y, z;
        public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
        public static Vector3 operator *(Vector3 a, float k) => new Vector3(a.x * k, a.y * k, a.z * k);
    }

    public struct Color
    {
        public float r, g, b, a;
        public Color(float r, float g, float b, float a) { this.r = r; this.g = g; this.b = b; this.a = a; }
        public static Color white => new Color(1, 1, 1, 1);
    }

    public struct Color32
    {
        public byte r, g, b, a;
        public Color32(byte r, byte g, byte b, byte a) { this.r = r; this.g = g; this.b = b; this.a = a; }
        public static implicit operator Color(Color32 c) => new Color(c.r / 255f, c.g / 255f, c.b / 255f, c.a / 255f);
    }

    public static class Screen
    {
        /// <summary>
        /// Always 1920 by 1080, where Unity reports the real screen or window size.
        /// </summary>
        public static int width => 1920;
        public static int height => 1080;
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
    }

    public static class Application
    {
        public static void Quit() => StandIn.Player.Quit = true;
    }

    public static class Random
    {
        static readonly System.Random random = new System.Random();
        public static int Range(int min, int max) => random.Next(min, max);
    }

    public enum KeyCode { Escape, Home }

    public static class Input
    {
        public static bool GetKeyDown(KeyCode key) => StandIn.Player.Keys.Contains(key);
    }

    public static class RectTransformUtility
    {
        // The canvas is drawn over the screen, so a screen point is made relative to the rect's position.
        public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
        {
            // The camera is ignored and true is always returned, unlike Unity, which projects
            // through the camera for a camera canvas and can return false.
            localPoint = new Vector2(screenPoint.x - rect.position.x, screenPoint.y - rect.position.y);
            return true;
        }
    }
}

namespace UnityEngine.UI
{
    public class Image : Component { public Color color = Color.white; }
    public class Text : Component { public string text; }

    public class Button : Component, IPointerClickHandler
    {
        public ButtonClickedEvent onClick = new ButtonClickedEvent();
        /// <summary>
        /// Fires with no check of interactable or active state, unlike Unity's Button, which
        /// ignores clicks while not interactable.
        /// </summary>
        public void OnPointerClick(PointerEventData eventData) => onClick.listeners?.Invoke();
    }

    public class ButtonClickedEvent
    {
        internal Action listeners;
        public void AddListener(Action call) => listeners += call;
    }
}

namespace UnityEngine.EventSystems
{
    public class PointerEventData
    {
        public Vector2 position;
        public GameObject pointerDrag;
    }

    public interface IPointerClickHandler { void OnPointerClick(PointerEventData eventData); }
    public interface IPointerDownHandler { void OnPointerDown(PointerEventData eventData); }
    public interface IPointerUpHandler { void OnPointerUp(PointerEventData eventData); }
    public interface IDragHandler { void OnDrag(PointerEventData eventData); }
    public interface IEndDragHandler { void OnEndDrag(PointerEventData eventData); }
    public interface IDropHandler { void OnDrop(PointerEventData eventData); }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene { public string name; }

    public static class SceneManager
    {
        static string active;
        public static Scene GetActiveScene() => new Scene { name = active };
        public static Scene GetSceneByName(string name) => new Scene { name = name };

        public static void UnloadSceneAsync(Scene scene)
        {
            if (scene.name == active) StandIn.Player.Clear();
        }

        /// <summary>
        /// Clears the old scene and builds the new one during the call, while Unity finishes a
        /// LoadScene in the next frame.
        /// </summary>
        public static void LoadScene(string sceneName)
        {
            StandIn.Player.Clear();
            active = sceneName;
            StandIn.Player.Scenes[sceneName]();
        }
    }
}

namespace StandIn
{
    /// <summary>
    /// The host's loop: a frame lasts 1/50 s; Start runs at its beginning, then the clock moves on
    /// and due Invokes, Update and tweens run at the new time.
    /// </summary>
    public static class Player
    {
        public const int FramesPerSecond = 50;
        public static readonly Dictionary<string, Action> Scenes = new Dictionary<string, Action>();
        public static bool Quit;
        internal static readonly List<GameObject> Objects = new List<GameObject>();
        internal static readonly HashSet<KeyCode> Keys = new HashSet<KeyCode>();
        internal static int frame;
        static readonly List<(MonoBehaviour target, string method, int due)> invokes = new List<(MonoBehaviour, string, int)>();

        internal static void Later(MonoBehaviour target, string method, float seconds) =>
            invokes.Add((target, method, frame + (int)Math.Round(seconds * FramesPerSecond)));

        internal static void Clear()
        {
            Objects.Clear();
            invokes.Clear();
            DG.Tweening.ShortcutExtensions.running.Clear();
        }

        public static GameObject Find(string name) => Objects.FirstOrDefault(o => o.name == name);

        public static void Frame()
        {
            var live = Objects.Where(o => o.activeInHierarchy).SelectMany(o => o.components).OfType<MonoBehaviour>().ToList();
            foreach (var behaviour in live.Where(b => !b.started))
            {
                behaviour.started = true;
                Call(behaviour, "Start");
            }
            frame++;
            foreach (var due in invokes.Where(i => i.due <= frame).ToList())
            {
                invokes.Remove(due);
                Call(due.target, due.method);
            }
            foreach (var behaviour in live) Call(behaviour, "Update");
            DG.Tweening.ShortcutExtensions.Step();
            Keys.Clear();
        }

        static void Call(object target, string method) =>
            target.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.Invoke(target, null);

        public static void Press(KeyCode key) => Keys.Add(key);

        /// <summary>
        /// Only the object's own CanvasGroup counts and no overlap is tested, so a covered object
        /// still gets the event; in Unity a parent's CanvasGroup applies too and the topmost hit
        /// object receives it.
        /// </summary>
        static bool TakesPointer(GameObject o) => o.activeInHierarchy && o.GetComponent<CanvasGroup>()?.blocksRaycasts != false;

        static void Send<T>(GameObject o, Action<T> handle)
        {
            foreach (var handler in o.components.OfType<T>().ToList()) handle(handler);
        }

        static Vector2 ScreenPoint(GameObject o) => new Vector2(o.transform.position.x, o.transform.position.y);

        /// <summary>Down, up and click on the object; false where it takes no pointer events.</summary>
        public static bool Click(GameObject o)
        {
            if (!TakesPointer(o)) return false;
            var data = new PointerEventData { position = ScreenPoint(o) };
            Send<IPointerDownHandler>(o, h => h.OnPointerDown(data));
            Send<IPointerUpHandler>(o, h => h.OnPointerUp(data));
            Send<IPointerClickHandler>(o, h => h.OnPointerClick(data));
            return true;
        }

        /// <summary>Drags the object onto the target and lets go there; false where the object takes no pointer events.</summary>
        public static bool Drag(GameObject o, GameObject target)
        {
            if (!TakesPointer(o)) return false;
            var data = new PointerEventData { position = ScreenPoint(o), pointerDrag = o };
            Send<IPointerDownHandler>(o, h => h.OnPointerDown(data));
            data.position = ScreenPoint(target);
            Send<IDragHandler>(o, h => h.OnDrag(data));
            if (TakesPointer(target)) Send<IDropHandler>(target, h => h.OnDrop(data));
            Send<IEndDragHandler>(o, h => h.OnEndDrag(data));
            Send<IPointerUpHandler>(o, h => h.OnPointerUp(data));
            return true;
        }

        /// <summary>The objects drawn, in draw order: active, and not hidden by a CanvasGroup's alpha.</summary>
        public static IEnumerable<GameObject> Visible() => Objects.Where(o => o.transform.parent == null).SelectMany(Drawn);

        static IEnumerable<GameObject> Drawn(GameObject o) =>
            !o.activeSelf || o.GetComponent<CanvasGroup>()?.alpha <= 0 ? Enumerable.Empty<GameObject>()
            : o.transform.children.SelectMany(c => Drawn(c.gameObject)).Prepend(o);
    }
}
