// Stand-in for Unity's UI, events and event-system types that src/ calls.
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.Events
{
    public delegate void UnityAction<T>(T arg0);

    public class UnityEvent<T>
    {
        readonly List<UnityAction<T>> listeners = new List<UnityAction<T>>();
        public void AddListener(UnityAction<T> call) => listeners.Add(call);
        public void RemoveListener(UnityAction<T> call) => listeners.Remove(call);
        public void Invoke(T arg0)
        {
            foreach (var listener in listeners.ToArray())
            {
                listener(arg0);
            }
        }
    }
}

namespace UnityEngine.EventSystems
{
    public class PointerEventData { }

    public interface IPointerEnterHandler
    {
        void OnPointerEnter(PointerEventData eventData);
    }

    public interface IPointerExitHandler
    {
        void OnPointerExit(PointerEventData eventData);
    }
}

namespace UnityEngine.UI
{
    public class Text : Component
    {
        public string text { get; set; }
        public Color color { get; set; } = new Color(0, 0, 0, 1);
    }

    public class Image : Component
    {
        public float fillAmount { get; set; } = 1;
        public Sprite sprite { get; set; }
    }

    /// <summary>Setting a new value calls the onValueChanged listeners, as a drag or a choice does.</summary>
    public class ValueControl<T> : Component
    {
        T current;
        public UnityEvent<T> onValueChanged { get; } = new UnityEvent<T>();
        public T value
        {
            get => current;
            // Unlike Unity's Slider and Dropdown, which clamp a new value to the slider's range or
            // to the option count, this stub stores any value unclamped.
            set
            {
                if (!EqualityComparer<T>.Default.Equals(current, value))
                {
                    current = value;
                    onValueChanged.Invoke(value);
                }
            }
        }
    }

    public class Slider : ValueControl<float> { }

    public class Dropdown : ValueControl<int> { }
}
