// Stand-in for the Unity engine: the built-in components, 2D physics, sound and UI.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        public float orthographicSize = 5f;

        /// <summary>The active camera tagged "MainCamera".</summary>
        public static Camera main =>
            Engine.objects.FirstOrDefault(g => g.tag == "MainCamera" && g.activeInHierarchy)?.GetComponent<Camera>();

        /// <summary>Screen pixels through the orthographic size, around the camera's position.</summary>
        public Vector3 ScreenToWorldPoint(Vector3 p)
        {
            // Unlike Unity, this ignores the camera's rotation; as in Unity, orthographicSize is
            // half the view height in world units.
            float unit = orthographicSize * 2f / Screen.height;
            Vector3 c = transform.position;
            return new Vector3(c.x + (p.x - Screen.width / 2f) * unit, c.y + (p.y - Screen.height / 2f) * unit, c.z + p.z);
        }
    }

    public struct RaycastHit2D
    {
        public Collider2D collider;
    }

    public static class Physics2D
    {
        /// <summary>With a zero direction: the active collider, on a layer in the mask, that holds the point.</summary>
        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance, int layerMask) =>
            new RaycastHit2D { collider = At(origin, layerMask) };

        /// <summary>
        /// This is only a point test: Raycast passes its origin here and ignores direction and
        /// distance, whereas Unity casts along the direction up to the distance. The first matching
        /// collider in object order is returned, not the nearest.
        /// </summary>
        internal static Collider2D At(Vector2 p, int layerMask) =>
            Engine.objects.Where(g => g.activeInHierarchy && (layerMask & 1 << g.layer) != 0)
                .SelectMany(g => g.components.OfType<Collider2D>()).FirstOrDefault(c => c.enabled && c.Contains(p));
    }

    public abstract class Collider2D : Behaviour
    {
        public Vector2 offset;
        internal abstract bool Contains(Vector2 world);
        protected Vector2 Local(Vector2 world)
        {
            Vector3 l = transform.InverseTransformPoint(world);
            return new Vector2(l.x - offset.x, l.y - offset.y);
        }
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size = new Vector2(1, 1);
        internal override bool Contains(Vector2 world)
        {
            Vector2 l = Local(world);
            return Math.Abs(l.x) <= size.x / 2 && Math.Abs(l.y) <= size.y / 2;
        }
    }

    public class CircleCollider2D : Collider2D
    {
        public float radius = 0.5f;
        internal override bool Contains(Vector2 world)
        {
            Vector2 l = Local(world);
            return l.x * l.x + l.y * l.y <= radius * radius;
        }
    }

    public class Texture2D : Object
    {
        public int width, height;
        public Texture2D(int width, int height) { this.width = width; this.height = height; }
    }

    public class Sprite : Object
    {
        public Texture2D texture;
        /// <summary>
        /// Unlike Unity, rect and pivot are ignored, and the sprite takes the texture's name.
        /// </summary>
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) => new Sprite { texture = texture, name = texture.name };
    }

    public class SpriteRenderer : Behaviour
    {
        public Sprite sprite;
        public Color color = Color.white;
    }

    public class ParticleSystem : Behaviour
    {
        public Color startColor = Color.white;
        public float startLifetime = 1f;
        public bool isPlaying { get; private set; }
        public void Play() => isPlaying = true;
    }

    public class CanvasGroup : Behaviour
    {
        public float alpha = 1f;
    }

    /// <summary>
    /// Triggers play at its next update; a clip given an event (AddEvent) calls that method on its
    /// object when the clip ends, as an animation event does.
    /// </summary>
    public class Animator : Behaviour
    {
        readonly List<string> triggers = new List<string>();
        readonly Dictionary<string, (float length, string method)> events = new Dictionary<string, (float, string)>();
        string eventMethod;
        float eventLeft;

        /// <summary>The last trigger played.</summary>
        public string state { get; private set; }

        public void SetTrigger(string name) { if (!triggers.Contains(name)) triggers.Add(name); }
        public void ResetTrigger(string name) => triggers.Remove(name);
        public void AddEvent(string trigger, float clipLength, string method) => events[trigger] = (clipLength, method);

        void Update()
        {
            foreach (string t in triggers)
            {
                state = t;
                eventMethod = events.TryGetValue(t, out var e) ? e.method : null;
                eventLeft = e.length;
            }
            triggers.Clear();
            if (eventMethod == null || (eventLeft -= Time.deltaTime) > 0) return;
            string method = eventMethod;
            eventMethod = null;
            Engine.SendMessage(gameObject, method);
        }
    }

    public class AudioClip : Object { }

    public static class AudioListener
    {
        public static float volume = 1f;
    }

    public class AudioSource : Behaviour
    {
        /// <summary>Prints the clip's name when the sound is on.</summary>
        public void PlayOneShot(AudioClip clip)
        {
            if (AudioListener.volume > 0) Console.WriteLine("sound: " + clip.name);
        }
    }
}

namespace UnityEngine.UI
{
    public class Text : Behaviour
    {
        public string text = string.Empty;
    }

    public class Image : Behaviour
    {
        public Sprite sprite;
        public Color color = Color.white;
        public float fillAmount = 1f;
    }
}

namespace UnityEngine.EventSystems
{
    public class PointerEventData { }
    public interface IPointerDownHandler { void OnPointerDown(PointerEventData eventData); }
    public interface IPointerUpHandler { void OnPointerUp(PointerEventData eventData); }
}
