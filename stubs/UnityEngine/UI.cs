// Stand-in for Unity's UI components and events: Image, Text, RawImage, Button, InputField, UnityEvent.
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.UI
{
    public class Graphic : Behaviour
    {
        public Color color = Color.white;
    }

    [EngineComponent]
    public class Image : Graphic
    {
        public Sprite sprite;
        [SerializeField] float fill = 1;

        // Kept within 0..1, as the engine's is.
        public float fillAmount { get { return fill; } set { fill = value < 0 ? 0 : value > 1 ? 1 : value; } }
    }

    [EngineComponent]
    public class Text : Graphic
    {
        public string text;
    }

    [EngineComponent]
    public class RawImage : Graphic
    {
        public Texture texture;
    }

    [EngineComponent]
    public class Button : Behaviour
    {
        public class ButtonClickedEvent : UnityEvent { }

        public ButtonClickedEvent onClick = new ButtonClickedEvent();
    }

    [EngineComponent]
    public class InputField : Behaviour
    {
        public class OnChangeEvent : UnityEvent<string> { }

        public string text = string.Empty;
        public OnChangeEvent onValueChanged = new OnChangeEvent();
    }
}

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    public abstract class UnityEventBase
    {
        // A copy for an instantiated object, with the listeners the original had.
        internal UnityEventBase Copy()
        {
            var copy = (UnityEventBase)MemberwiseClone();
            copy.CopyListeners();
            return copy;
        }

        internal abstract void CopyListeners();

        // A listener's exception is logged and the others still run, as in the player.
        protected static void Run(System.Action call)
        {
            try { call(); }
            catch (System.Exception e) { Debug.LogException(e); }
        }
    }

    public class UnityEvent : UnityEventBase
    {
        List<UnityAction> listeners = new List<UnityAction>();
        public void AddListener(UnityAction call) { listeners.Add(call); }
        public void Invoke() { foreach (UnityAction call in listeners.ToArray()) Run(() => call()); }
        internal override void CopyListeners() { listeners = new List<UnityAction>(listeners); }
    }

    public class UnityEvent<T0> : UnityEventBase
    {
        List<UnityAction<T0>> listeners = new List<UnityAction<T0>>();
        public void AddListener(UnityAction<T0> call) { listeners.Add(call); }
        public void Invoke(T0 arg0) { foreach (UnityAction<T0> call in listeners.ToArray()) Run(() => call(arg0)); }
        internal override void CopyListeners() { listeners = new List<UnityAction<T0>>(listeners); }
    }
}

namespace UnityEngine.SocialPlatforms
{
    // The scripts name this namespace but call nothing in it.
    public interface ISocialPlatform { }
}
