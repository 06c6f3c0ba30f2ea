// Stand-in for the asset-store Modern UI Pack (not the pack itself): the two controls the scripts use,
// with only the members they call.
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Michsky.UI.ModernUIPack
{
    // A labelled button: a click on its Button raises clickEvent.
    [RequireComponent(typeof(Button))]
    public class ButtonManagerBasic : MonoBehaviour
    {
        public string buttonText = "";
        public UnityEvent clickEvent = new();

        private void Awake()
        {
            GetComponent<Button>().onClick.AddListener(clickEvent.Invoke);
        }
    }

    // An input field's frame: inputText holds what was typed.
    public class CustomInputField : MonoBehaviour
    {
        public TMP_InputField inputText;
    }
}
