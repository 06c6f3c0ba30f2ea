/*
 * Connects one tab button to its owning CustomTabMenu by index. Clicks, pointer enter and pointer
 * exit are forwarded as that index. SetupTab must run first, which CustomTabMenu does in Awake;
 * the forwarding methods rely on its stored menu reference.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace WeldeRen.Scripts.Menus
{
    [RequireComponent(typeof(Button))]
    [RequireComponent(typeof(UnityEngine.UI.Image))]
    public class CustomTab : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
    {
        private Button _button;
        private UnityEngine.UI.Image _image;

        private CustomTabMenu _customTabMenu;
        private int _index;

        public void SetupTab(CustomTabMenu customTabMenu, int index)
        {
            _button = GetComponent<Button>();
            _image = GetComponent<UnityEngine.UI.Image>();

            _customTabMenu = customTabMenu;
            _index = index;

            // Each SetupTab call adds another click listener.
            _button.onClick.AddListener(ClickButton);
        }

        public void ChangeColor(Color newColor)
        {
            // Before setup there is no owner, and the color change is ignored.
            if (_customTabMenu == null)
                return;

            _image.color = newColor;
        }

        public void ClickButton()
        {
            _customTabMenu.ClickTab(_index);
        }

        public void OnPointerEnter(PointerEventData eventData)
        {
            _customTabMenu.tabEnterEvent.Invoke(_index);
        }

        public void OnPointerExit(PointerEventData eventData)
        {
            _customTabMenu.tabLeaveEvent.Invoke(_index);
        }
    }
}
