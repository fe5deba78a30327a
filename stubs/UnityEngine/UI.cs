// Stand-in for the Unity engine: the UI, events, event system, scenes, navigation and rendering
// namespaces, with the members the project calls.
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    public abstract class UnityEventBase { }

    public class UnityEvent : UnityEventBase
    {
        readonly List<UnityAction> calls = new List<UnityAction>();
        public void AddListener(UnityAction call) { calls.Add(call); }
        public void RemoveListener(UnityAction call) { calls.RemoveAll(c => c == call); }
        public void RemoveAllListeners() { calls.Clear(); }
        public void Invoke() { foreach (var c in calls.ToArray()) c(); }
    }

    public class UnityEvent<T0> : UnityEventBase
    {
        readonly List<UnityAction<T0>> calls = new List<UnityAction<T0>>();
        public void AddListener(UnityAction<T0> call) { calls.Add(call); }
        public void RemoveListener(UnityAction<T0> call) { calls.RemoveAll(c => c == call); }
        public void Invoke(T0 arg0) { foreach (var c in calls.ToArray()) c(arg0); }
    }
}

namespace UnityEngine.EventSystems
{
    public class PointerEventData { public Vector2 position; }
    public interface IPointerDownHandler { void OnPointerDown(PointerEventData eventData); }
    public interface IPointerUpHandler { void OnPointerUp(PointerEventData eventData); }
    public interface IDragHandler { void OnDrag(PointerEventData eventData); }
}

namespace UnityEngine.UI
{
    /// <summary>
    /// Nothing in this stub raises onClick from a pointer, while Unity's Button invokes it when
    /// clicked through the event system; here it fires only when code calls Invoke.
    /// </summary>
    public class Button : Behaviour
    {
        public class ButtonClickedEvent : Events.UnityEvent { }
        public ButtonClickedEvent onClick = new ButtonClickedEvent();
        public bool interactable = true;
    }

    public class Text : Behaviour
    {
        public string text = "";
        public int fontSize = 14;
    }

    public class Image : Behaviour
    {
        float fill = 1;
        public float fillAmount { get { return fill; } set { fill = System.Math.Clamp(value, 0, 1); } }
        public Sprite sprite;
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        /// <summary>At the end of this frame every object is destroyed and scene n is built again.</summary>
        public static void LoadScene(int sceneBuildIndex) { EngineLoop.RequestScene(sceneBuildIndex); }
    }
}

namespace UnityEngine.AI
{
    /// <summary>
    /// Empty in this stub, while Unity's NavMeshAgent carries pathing members such as destination,
    /// speed and SetDestination.
    /// </summary>
    public class NavMeshAgent : Behaviour { }
}

namespace UnityEngine.Rendering
{
    /// <summary>Only here so that the scripts' using lines resolve.</summary>
    public enum ShadowCastingMode { Off, On }
}
