// Stand-in for the Unity engine (not Unity itself): UnityEvents, the uGUI controls, the pointer handlers
// and TextMesh Pro's text and input field, with the members the scripts use. Nothing is drawn.
using UnityEngine.Events;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public delegate void UnityAction<T0>(T0 arg0);

    public abstract class UnityEventBase
    {
    }

    public class UnityEvent : UnityEventBase
    {
        UnityAction calls;
        public void AddListener(UnityAction call) => calls += call;
        public void Invoke() => calls?.Invoke();
    }

    public class UnityEvent<T0> : UnityEventBase
    {
        UnityAction<T0> calls;
        public void AddListener(UnityAction<T0> call) => calls += call;
        public void Invoke(T0 arg0) => calls?.Invoke(arg0);
    }
}

namespace UnityEngine.UI
{
    public class Button : MonoBehaviour
    {
        /// <summary>
        /// No click raises onClick in this stub, unlike Unity's Button; only an Invoke call does.
        /// </summary>
        public UnityEvent onClick = new();
    }

    public class Image : MonoBehaviour
    {
        public Color color = Color.white;
        public Sprite sprite;
    }

    public class Scrollbar : MonoBehaviour
    {
        /// <summary>
        /// Unlike Unity, which clamps size to 0..1, this stub keeps any value.
        /// </summary>
        public float size;
    }
}

namespace UnityEngine.EventSystems
{
    public class PointerEventData
    {
    }

    public interface IPointerEnterHandler
    {
        void OnPointerEnter(PointerEventData eventData);
    }

    public interface IPointerExitHandler
    {
        void OnPointerExit(PointerEventData eventData);
    }
}

namespace TMPro
{
    public class TextMeshProUGUI : UnityEngine.MonoBehaviour
    {
        public string text = "";
    }

    public class TMP_InputField : UnityEngine.MonoBehaviour
    {
        public string text = "";
        public UnityEvent<string> onSelect = new();
    }
}
