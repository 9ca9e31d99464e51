// Stand-in for Unity's UI: UnityEvent with runtime listeners and persistent calls (the calls a
// scene wires to a method by name, remapped when cloned), Text, Image, Button, Toggle and
// ScrollRect with their events, and the pointer-click interface. Nothing is drawn.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.EventSystems;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    public abstract class UnityEventBase
    {
        List<(Object target, string method, object argument)> persistentCalls = new List<(Object, string, object)>();

        /// <summary>For the host, as the editor wires a scene: calls target.method (with argument, if given).</summary>
        public void AddPersistentListener(Object target, string methodName, object argument = null)
        {
            persistentCalls.Add((target, methodName, argument));
        }

        protected void InvokePersistent(params object[] dynamicArgs)
        {
            foreach (var call in persistentCalls.ToArray())
            {
                if (!call.target) continue;
                MethodInfo m = call.target.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public)
                    .Where(x => x.Name == call.method)
                    .OrderByDescending(x => x.GetParameters().Length == dynamicArgs.Length)
                    .First();
                object[] args = m.GetParameters().Length == 0 ? null
                    : m.GetParameters().Length == dynamicArgs.Length ? dynamicArgs
                    : new[] { Convert.ChangeType(call.argument, m.GetParameters()[0].ParameterType) };
                try { m.Invoke(call.target, args); }
                catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
            }
        }

        internal UnityEventBase CloneWith(Func<Object, Object> remap)
        {
            var copy = (UnityEventBase)Activator.CreateInstance(GetType(), true);
            copy.persistentCalls = persistentCalls.Select(c => (remap(c.target), c.method, c.argument)).ToList();
            return copy;
        }
    }

    public class UnityEvent : UnityEventBase
    {
        [NonSerialized] List<UnityAction> listeners = new List<UnityAction>();

        public void AddListener(UnityAction call) { listeners.Add(call); }
        /// <summary>Removes the listeners added at run time; persistent calls stay, as in Unity.</summary>
        public void RemoveAllListeners() { listeners.Clear(); }

        public void Invoke()
        {
            InvokePersistent();
            foreach (UnityAction call in listeners.ToArray()) call();
        }
    }

    public class UnityEvent<T0> : UnityEventBase
    {
        [NonSerialized] List<UnityAction<T0>> listeners = new List<UnityAction<T0>>();

        public void AddListener(UnityAction<T0> call) { listeners.Add(call); }
        public void RemoveAllListeners() { listeners.Clear(); }

        public void Invoke(T0 arg0)
        {
            InvokePersistent(arg0);
            foreach (UnityAction<T0> call in listeners.ToArray()) call(arg0);
        }
    }
}

namespace UnityEngine.EventSystems
{
    public class BaseEventData { }

    public class PointerEventData : BaseEventData { }

    public interface IPointerClickHandler
    {
        void OnPointerClick(PointerEventData eventData);
    }
}

namespace UnityEngine.UI
{
    using UnityEngine.Events;

    public class Graphic : Behaviour
    {
        public Color color = Color.white;
        public Material material;
    }

    public class Text : Graphic
    {
        public string text = "";
    }

    public class Image : Graphic
    {
        public Sprite sprite;
        public float fillAmount = 1f;
    }

    public class Selectable : Behaviour
    {
        public bool interactable = true;

        protected bool Clickable { get { return interactable && enabled && gameObject.activeInHierarchy; } }
    }

    public class Button : Selectable, IPointerClickHandler
    {
        public class ButtonClickedEvent : UnityEvent { }

        public ButtonClickedEvent onClick = new ButtonClickedEvent();

        /// <summary>
        /// The event data is ignored, so any click invokes onClick, where Unity's Button reacts
        /// only to the left button.
        /// </summary>
        public void OnPointerClick(PointerEventData eventData) { if (Clickable) onClick.Invoke(); }
    }

    public class Toggle : Selectable, IPointerClickHandler
    {
        public class ToggleEvent : UnityEvent<bool> { }

        public ToggleEvent onValueChanged = new ToggleEvent();
        bool on;

        /// <summary>Setting a new value tells onValueChanged.</summary>
        public bool isOn
        {
            get { return on; }
            set
            {
                if (on == value) return;
                on = value;
                onValueChanged.Invoke(on);
            }
        }

        public void OnPointerClick(PointerEventData eventData) { if (Clickable) isOn = !isOn; }
    }

    /// <summary>Tells onValueChanged at the end of a frame in which the view moved or its content was resized.</summary>
    public class ScrollRect : MonoBehaviour
    {
        public class ScrollRectEvent : UnityEvent<Vector2> { }

        public ScrollRectEvent onValueChanged = new ScrollRectEvent();
        public RectTransform content;
        public float horizontalNormalizedPosition;
        Vector2 shownSize;
        float shownPosition;

        void LateUpdate()
        {
            Vector2 size = content == null ? Vector2.zero : content.sizeDelta;
            if (size == shownSize && horizontalNormalizedPosition == shownPosition) return;
            shownSize = size;
            shownPosition = horizontalNormalizedPosition;
            // The vertical part is always 0 here, where Unity passes the view's normalizedPosition
            // on both axes.
            onValueChanged.Invoke(new Vector2(horizontalNormalizedPosition, 0));
        }
    }
}
