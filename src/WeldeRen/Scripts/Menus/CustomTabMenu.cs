/*
 * Pairs tabs with menu panels by list position and switches panels when a tab is clicked. Each tab
 * also reports hover and click indexes through the public events.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

namespace WeldeRen.Scripts.Menus
{
    public class CustomTabMenu : MonoBehaviour
    {
        [Header("Menu Items")]
        [SerializeField]
        private List<CustomTab> customTabs;
        [SerializeField]
        private List<CustomMenu> customMenus;
        
        [Header("Color")]
        [SerializeField]
        private Color selectedTabColor;
        [SerializeField]
        private Color normalTabColor;

        [HideInInspector]
        public UnityEvent<int> tabEnterEvent = new();
        [HideInInspector]
        public UnityEvent<int> tabLeaveEvent = new();
        [HideInInspector]
        public UnityEvent<int> tabClickEvent = new();
        
        //Private functions
        private void Awake()
        {
            // Each tab's index is its position in customTabs.
            for (var i = 0; i < customTabs.Count; i++)
            {
                customTabs[i].SetupTab(this, i);
            }
        }

        public void ClickTab(int index)
        {
            // Loops over customMenus and indexes customTabs with the same i, so customTabs needs
            // at least as many entries. An index matching no menu, such as -1, hides every panel
            // and gives every tab the normal color.
            for (var i = 0; i < customMenus.Count; i++)
            {
                customMenus[i].ToggleMenu(i == index);
                customTabs[i].ChangeColor(i == index ? selectedTabColor : normalTabColor);
            }

            tabClickEvent.Invoke(index);
        }

        public GameObject SpawnMenuItem(GameObject prefab, string prefabName, int menuIndex)
        {
            // The new item becomes a child of the chosen panel and is renamed, then returned to
            // the caller.
            var menuItem = Instantiate(prefab, customMenus[menuIndex].transform);
            menuItem.name = prefabName;
            return menuItem;
        }
    }
}
