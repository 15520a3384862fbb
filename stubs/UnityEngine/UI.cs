// Stand-in for the game engine's UI API (UnityEngine.UI, UnityEngine.Events, Canvas): plain components
// holding what a renderer would draw. A click is `if (b.interactable && b.isActiveAndEnabled)
// b.onClick.Invoke()`; a toggle flip is `t.isOn = !t.isOn` (fires onValueChanged only on change).
// Listeners a scene would wire in the editor go in with UnityEditor.Events.UnityEventTools.
// AddPersistentListener: they survive RemoveAllListeners and run before runtime listeners.
// UI components get a RectTransform (it replaces a plain Transform). Events are not copied by
// Instantiate (a copy starts with no listeners).
using System;
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    public abstract class UnityEventBase<TCall> where TCall : Delegate
    {
        internal readonly List<TCall> Persistent = new List<TCall>();
        private readonly List<TCall> _runtime = new List<TCall>();
        public void AddListener(TCall call) => _runtime.Add(call);
        public void RemoveAllListeners() => _runtime.Clear();
        // A snapshot, so listeners added or removed while invoking take effect next time.
        protected List<TCall> Calls() { var all = new List<TCall>(Persistent); all.AddRange(_runtime); return all; }
    }

    public class UnityEvent : UnityEventBase<UnityAction>
    {
        public void Invoke() { foreach (var call in Calls()) call(); }
    }

    public class UnityEvent<T0> : UnityEventBase<UnityAction<T0>>
    {
        public void Invoke(T0 arg0) { foreach (var call in Calls()) call(arg0); }
    }
}

namespace UnityEditor.Events
{
    public static class UnityEventTools
    {
        public static void AddPersistentListener(UnityEvent ev, UnityAction call) => ev.Persistent.Add(call);
    }
}

namespace UnityEngine
{
    [RequireComponent(typeof(RectTransform))]
    public class Canvas : Behaviour
    {
        public Rect pixelRect => new Rect(0, 0, Screen.width, Screen.height);
    }
}

namespace UnityEngine.UI
{
    [RequireComponent(typeof(RectTransform))]
    public abstract class Graphic : MonoBehaviour
    {
        public Color color = Color.white;
        public RectTransform rectTransform => transform as RectTransform;
    }

    public class Text : Graphic
    {
        public string text = "";
        public Font font;
        public int fontSize = 14;
        public bool resizeTextForBestFit;
        public int resizeTextMinSize = 10, resizeTextMaxSize = 40;
    }

    public class Image : Graphic
    {
        public Sprite sprite;
        [SerializeField] private float _fillAmount = 1f;
        public float fillAmount { get => _fillAmount; set => _fillAmount = Mathf.Clamp01(value); }
    }

    public class RawImage : Graphic
    {
        public Texture texture;
    }

    public class Selectable : MonoBehaviour
    {
        public bool interactable = true;
    }

    public class Button : Selectable
    {
        public class ButtonClickedEvent : UnityEvent { }
        [NonSerialized] public ButtonClickedEvent onClick = new ButtonClickedEvent();
    }

    public class Toggle : Selectable
    {
        public class ToggleEvent : UnityEvent<bool> { }
        [NonSerialized] public ToggleEvent onValueChanged = new ToggleEvent();
        [SerializeField] private bool _isOn;
        public bool isOn
        {
            get => _isOn;
            set { if (_isOn == value) return; _isOn = value; onValueChanged.Invoke(value); }
        }
    }

    [RequireComponent(typeof(RectTransform))]
    public class ScrollRect : MonoBehaviour
    {
        public RectTransform content;
    }

    [RequireComponent(typeof(Canvas))]
    public class CanvasScaler : MonoBehaviour
    {
        public float matchWidthOrHeight;
    }
}
