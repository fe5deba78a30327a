/*
 * Helpers that create GameObjects and attach components with their fields already set, so a scene
 * can be assembled in code. Every helper goes through Make, which names, parents and optionally
 * deactivates the object. The others add one component on top and return it, while At and SetField
 * finish objects made elsewhere.
 */
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

namespace Host
{
    /// <summary>Small helpers for building scenes in code, as the scene file would hold them.</summary>
    static class Build
    {
        /// <summary>
        /// The object is deactivated only after parenting, so passing active false hides it and
        /// anything later parented under it.
        /// </summary>
        public static GameObject Make(string name, Transform parent = null, bool active = true)
        {
            var go = new GameObject(name);
            go.transform.SetParent(parent);
            if (!active) go.SetActive(false);
            return go;
        }

        /// <summary>
        /// Sets the world position, not the local one, and returns the same object so the call
        /// chains onto Make.
        /// </summary>
        public static GameObject At(this GameObject go, float x, float y, float z)
        {
            go.transform.position = new Vector3(x, y, z);
            return go;
        }

        public static Text Label(string name, Transform parent, string text, bool active = true)
        {
            var t = Make(name, parent, active).AddComponent<Text>();
            t.text = text;
            return t;
        }

        /// <summary>A button with its label as child 0.</summary>
        public static Button Button(string name, Transform parent, string label, UnityAction onClick = null, bool active = true)
        {
            var b = Make(name, parent, active).AddComponent<Button>();
            // The label is made right after the button, so it is child 0; LabelOf and the DigPanel
            // wiring read it there.
            Label(name + "Text", b.transform, label);
            if (onClick != null) b.onClick.AddListener(onClick);
            return b;
        }

        public static Material Material(string name) { return new Material { name = name }; }

        public static MeshRenderer Renderer(string name, Transform parent, Material material)
        {
            var r = Make(name, parent).AddComponent<MeshRenderer>();
            r.material = material;
            return r;
        }

        public static ParticleSystem Particles(string name, Transform parent, bool active = true)
        {
            return Make(name, parent, active).AddComponent<ParticleSystem>();
        }

        public static T Trigger<T>(GameObject go) where T : Component, new()
        {
            go.AddComponent<Collider>().isTrigger = true;
            return go.AddComponent<T>();
        }

        /// <summary>Sets a private [SerializeField] field, as the inspector does.</summary>
        public static void SetField(object target, string field, object value)
        {
            // Looks the field up on the object's runtime type; if no field has that name, GetField
            // returns null and the call throws.
            target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).SetValue(target, value);
        }
    }
}
