/*
 * Shows or hides this menu's GameObject by setting its active state.
 */
using UnityEngine;

namespace WeldeRen.Scripts.Menus
{
    public class CustomMenu : MonoBehaviour
    {
        public void ToggleMenu(bool state)
        {
            gameObject.SetActive(state);
        }
    }
}
