// Stand-in for the Unity engine, which these machines lack: plain physics, input, sound, materials,
// UI and the rest that the scripts use. Nothing falls, collides, is drawn or is heard.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Collider : Component
    {
        public bool isTrigger;
    }

    // An axis-aligned box at the transform.
    public class BoxCollider : Collider
    {
        public Vector3 center;
        public Vector3 size = Vector3.one;

        internal Vector3 min => transform.position + center - size * .5f;
        internal Vector3 max => transform.position + center + size * .5f;

        internal bool Overlaps(Vector3 otherMin, Vector3 otherMax)
        {
            return Enumerable.Range(0, 3).All(i => max[i] >= otherMin[i] && otherMax[i] >= min[i]);
        }
    }

    public class Rigidbody : Component
    {
        public Vector3 velocity;

        public void MovePosition(Vector3 position) => transform.position = position;
    }

    public struct RaycastHit
    {
        public Transform transform;
    }

    public static class Physics
    {
        internal static HashSet<(BoxCollider, BoxCollider)> touching = new HashSet<(BoxCollider, BoxCollider)>();

        /// <summary>
        /// Steps along the ray in hundredths until it meets a box. A box that holds the origin is
        /// skipped, as the engine skips the caster's own collider.
        /// </summary>
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance)
        {
            BoxCollider[] boxes = Object.FindObjectsOfType<BoxCollider>().Where(b => !b.Overlaps(origin, origin)).ToArray();
            hitInfo = default;
            direction = direction.normalized;
            for (float d = 0; d <= maxDistance && hitInfo.transform == null; d += .01f)
            {
                Vector3 p = origin + direction * d;
                hitInfo.transform = boxes.FirstOrDefault(b => b.Overlaps(p, p))?.transform;
            }
            return hitInfo.transform != null;
        }

        // Sends OnTriggerEnter to both objects on the frame a box starts to overlap a trigger box.
        internal static void Triggers()
        {
            BoxCollider[] boxes = Object.FindObjectsOfType<BoxCollider>();
            HashSet<(BoxCollider, BoxCollider)> now = new HashSet<(BoxCollider, BoxCollider)>();
            foreach (BoxCollider trigger in boxes.Where(b => b.isTrigger))
            {
                foreach (BoxCollider other in boxes)
                {
                    if (other.gameObject != trigger.gameObject && trigger.Overlaps(other.min, other.max) && now.Add((trigger, other)) && !touching.Contains((trigger, other)))
                    {
                        Send(trigger.gameObject, other);
                        Send(other.gameObject, trigger);
                    }
                }
            }
            touching = now;
        }

        static void Send(GameObject go, Collider other)
        {
            go.components.OfType<MonoBehaviour>().ToList().ForEach(m => m.Send("OnTriggerEnter", other));
        }
    }

    public static class Input
    {
        public static Dictionary<string, float> axes = new Dictionary<string, float>();
        public static HashSet<string> keys = new HashSet<string>();
        public static HashSet<string> buttons = new HashSet<string>();
        static HashSet<string> lastFrame = new HashSet<string>();

        public static float GetAxis(string axisName) => axes.GetValueOrDefault(axisName);
        public static bool GetKey(string name) => keys.Contains(name);
        public static bool GetButton(string buttonName) => buttons.Contains(buttonName);

        // True only on the first frame that the button is down.
        public static bool GetButtonDown(string buttonName) => buttons.Contains(buttonName) && !lastFrame.Contains(buttonName);

        internal static void EndFrame() => lastFrame = new HashSet<string>(buttons);
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
        public static void DrawRay(Vector3 start, Vector3 dir) { }
    }

    public enum CursorLockMode
    {
        None,
        Locked
    }

    public static class Cursor
    {
        public static CursorLockMode lockState;
        public static bool visible = true;
    }

    public static class Application
    {
        public static bool quitRequested;

        public static void Quit() => quitRequested = true;
    }

    public class AudioClip : Object
    {
        public AudioClip(string name) => this.name = name;
    }

    public class AudioSource : Behaviour
    {
        // The names of the clips played, in order, for the host to show.
        public static List<string> played = new List<string>();
        public AudioClip clip;

        public void Play() => played.Add(clip.name);
    }

    public class Material : Object
    {
        public Color color = new Color(1, 1, 1);
        internal Renderer owner;

        public Material() { }
        public Material(Material source) => (name, color) = (source.name, source.color);
    }

    public class Renderer : Component
    {
        Material shared;

        // Reading gives this renderer its own copy, so changing it changes no other object.
        public Material material
        {
            get
            {
                if (shared.owner != this)
                {
                    shared = new Material(shared) { owner = this };
                }
                return shared;
            }
            set => shared = value;
        }
    }

    public class Camera : Behaviour
    {
    }

    public class RectTransform : Transform
    {
        public Vector2 sizeDelta;
    }

    public class RequireComponent : Attribute
    {
        public RequireComponent(Type requiredComponent) { }
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        // The scene loads at the end of the frame.
        public static void LoadScene(int sceneBuildIndex) => Engine.pendingLoad = sceneBuildIndex;
    }
}

namespace UnityEngine.UI
{
    public class Text : Component
    {
        public string text;
    }
}

namespace TMPro
{
    public class TextMeshPro : UnityEngine.Component
    {
        public string text;
    }
}
