// Stand-in for Unity's engine (UnityEngine): input injected by the host, screen, camera and 2D
// ray casts against box colliders.
using System;

namespace UnityEngine
{
    /// <summary>
    /// Imitates Unity input, screen, camera and 2D ray casts: the host sets one finger with Finger
    /// or one key with Press, and EndFrame clears the per-frame flags.
    /// </summary>
    public enum KeyCode { Escape }

    public enum TouchPhase { Began, Moved, Stationary, Ended }

    public struct Touch
    {
        public Vector2 position;
        public TouchPhase phase;
    }

    /// <summary>
    /// One finger, which is also the mouse (button 0), as on a phone. The host puts it down, moves
    /// it or lifts it, or presses a key, for the next frame.
    /// </summary>
    public static class Input
    {
        static bool held, pressed, released, moved;
        static Vector3 point;
        static KeyCode? key;

        public static Vector3 mousePosition => point;
        public static bool GetMouseButton(int button) => button == 0 && held;
        public static bool GetMouseButtonDown(int button) => button == 0 && pressed;
        public static bool GetMouseButtonUp(int button) => button == 0 && released;
        public static bool GetKeyDown(KeyCode code) => key == code;
        public static int touchCount => held || released ? 1 : 0;

        public static Touch[] touches => touchCount == 0 ? new Touch[0] : new[]
        {
            new Touch { position = point, phase = pressed ? TouchPhase.Began : released ? TouchPhase.Ended : moved ? TouchPhase.Moved : TouchPhase.Stationary }
        };

        public static void Finger(TouchPhase phase, Vector2 screenPoint)
        {
            point = screenPoint;
            pressed = phase == TouchPhase.Began;
            released = phase == TouchPhase.Ended;
            moved = phase == TouchPhase.Moved;
            held = !released;
        }

        public static void Press(KeyCode code) => key = code;

        internal static void EndFrame()
        {
            pressed = released = moved = false;
            key = null;
        }
    }

    public static class Screen
    {
        public static int width { get; private set; } = 1080;
        public static int height { get; private set; } = 1920;

        public static void SetResolution(int width, int height, bool fullscreen)
        {
            Screen.width = width;
            Screen.height = height;
        }
    }

    public class Camera : Behaviour
    {
        public float orthographicSize = 5;

        /// <summary>
        /// Unlike Unity, which gives the first enabled camera tagged MainCamera, this stub gives
        /// the first camera on an active object, with no tag or enabled check.
        /// </summary>
        public static Camera main
        {
            get
            {
                Camera[] cameras = FindObjectsOfType<Camera>();
                return cameras.Length > 0 ? cameras[0] : null;
            }
        }

        float UnitsPerPixel => 2 * orthographicSize / Screen.height;

        public Vector3 ScreenToWorldPoint(Vector3 p) => new Vector3(
            transform.position.x + (p.x - Screen.width / 2f) * UnitsPerPixel,
            transform.position.y + (p.y - Screen.height / 2f) * UnitsPerPixel, p.z);

        public Vector3 WorldToScreenPoint(Vector3 p) => new Vector3(
            (p.x - transform.position.x) / UnitsPerPixel + Screen.width / 2f,
            (p.y - transform.position.y) / UnitsPerPixel + Screen.height / 2f, p.z);
    }

    public struct LayerMask
    {
        public int value;

        public static implicit operator int(LayerMask mask) => mask.value;
        public static implicit operator LayerMask(int value) => new LayerMask { value = value };
    }

    public class Collider2D : Behaviour { }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size = Vector2.one;
        public Vector2 offset;

        internal bool Contains(Vector2 p)
        {
            Vector3 scale = transform.lossyScale;
            Vector3 centre = transform.position + Vector3.Scale(offset, scale);
            return Math.Abs(p.x - centre.x) <= size.x * Math.Abs(scale.x) / 2 && Math.Abs(p.y - centre.y) <= size.y * Math.Abs(scale.y) / 2;
        }
    }

    public struct RaycastHit2D
    {
        public Collider2D collider;

        public static implicit operator bool(RaycastHit2D hit) => hit.collider != null;
    }

    public static class Physics2D
    {
        /// <summary>With no direction, the first enabled box on an active object, on a layer in the mask, that holds the point.</summary>
        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance, int layerMask)
        {
            // Direction and distance are ignored, unlike Unity, which casts along the ray; only a
            // box that holds the origin point is hit.
            foreach (BoxCollider2D box in Object.FindObjectsOfType<BoxCollider2D>())
            {
                if (box.enabled && (layerMask & (1 << box.gameObject.layer)) != 0 && box.Contains(origin))
                    return new RaycastHit2D { collider = box };
            }
            return default;
        }
    }
}
