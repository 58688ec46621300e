// Stand-in for UnityEngine.Events, UnityEngine.UI and UnityEngine.EventSystems, plus TextMesh Pro's
// text and input validator and RotaryHeart's SerializableDictionary: plain holders for what the
// menus set and read; nothing is drawn.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);

    /// <summary>Listeners added at run time; Instantiate copies none of them.</summary>
    [Serializable]
    public abstract class UnityEventBase
    {
        [NonSerialized] internal List<Delegate> calls = new List<Delegate>();
        public void RemoveAllListeners() => calls.Clear();
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) => calls.Add(call);
        public void Invoke() { foreach (UnityAction call in calls.ToArray()) call(); }
    }

    [Serializable]
    public abstract class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) => calls.Add(call);
        public void Invoke(T0 arg0) { foreach (UnityAction<T0> call in calls.ToArray()) call(arg0); }
    }

    [Serializable]
    public abstract class UnityEvent<T0, T1> : UnityEventBase
    {
        public void AddListener(UnityAction<T0, T1> call) => calls.Add(call);
        public void Invoke(T0 arg0, T1 arg1) { foreach (UnityAction<T0, T1> call in calls.ToArray()) call(arg0, arg1); }
    }
}

namespace UnityEngine.EventSystems
{
    public class BaseEventData
    {
        public BaseEventData(EventSystem eventSystem) { }
    }

    public class PointerEventData : BaseEventData
    {
        public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }
    }

    public interface IEventSystemHandler { }
    public interface IPointerEnterHandler : IEventSystemHandler { void OnPointerEnter(PointerEventData eventData); }
    public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown(PointerEventData eventData); }
    public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData eventData); }

    public class EventSystem : Behaviour
    {
        public static EventSystem current { get; set; }
        public GameObject firstSelectedGameObject;
        public GameObject currentSelectedGameObject { get; private set; }

        /// <summary>
        /// Sets current on enable and never clears it, unlike Unity's EventSystem, which drops
        /// itself from current when disabled.
        /// </summary>
        void OnEnable() => current = this;
        void Start() => currentSelectedGameObject = firstSelectedGameObject;

        public void SetSelectedGameObject(GameObject selected) => currentSelectedGameObject = selected;
        public void SetSelectedGameObject(GameObject selected, BaseEventData pointer) => currentSelectedGameObject = selected;
    }
}

namespace UnityEngine.UI
{
    using UnityEngine.EventSystems;

    public class Graphic : Behaviour
    {
        [SerializeField] Color m_Color = Color.white;
        public virtual Color color { get => m_Color; set => m_Color = value; }
    }

    public class Image : Graphic
    {
        public Sprite sprite;
    }

    public class RawImage : Graphic
    {
        public Texture texture;
    }

    public struct Navigation
    {
        public Selectable selectOnUp, selectOnDown, selectOnLeft, selectOnRight;
    }

    [Serializable]
    public class AnimationTriggers
    {
        public string normalTrigger = "Normal", pressedTrigger = "Pressed", selectedTrigger = "Selected";
    }

    public class Selectable : Behaviour
    {
        public Navigation navigation;
        public AnimationTriggers animationTriggers = new AnimationTriggers();
        public bool interactable = true;

        /// <summary>
        /// With no current EventSystem this throws NullReferenceException, whereas Unity's
        /// Selectable.Select returns without selecting anything.
        /// </summary>
        public virtual void Select() => EventSystem.current.SetSelectedGameObject(gameObject);
    }

    public class Button : Selectable, IPointerClickHandler
    {
        [Serializable]
        public class ButtonClickedEvent : UnityEngine.Events.UnityEvent { }

        public ButtonClickedEvent onClick = new ButtonClickedEvent();

        public void OnPointerClick(PointerEventData eventData)
        {
            // Any pointer button counts as a click here, while Unity's Button responds only to the
            // left button.
            if (isActiveAndEnabled && interactable) onClick.Invoke();
        }
    }

    public class LayoutElement : Behaviour
    {
        public float preferredWidth = -1f, preferredHeight = -1f;
    }
}

namespace TMPro
{
    public class TMP_Text : UnityEngine.UI.Graphic
    {
        public string text = "";
    }

    public class TextMeshProUGUI : TMP_Text { }

    [Serializable]
    public abstract class TMP_InputValidator : UnityEngine.ScriptableObject
    {
        public abstract char Validate(ref string text, ref int pos, char ch);
    }
}

namespace RotaryHeart.Lib.SerializableDictionary
{
    [Serializable]
    public class SerializableDictionaryBase<TKey, TValue> : Dictionary<TKey, TValue> { }
}
