/*
 * Fills one action history row with the date, type, location and data strings of a PlayerAction;
 * PlayerControls instantiates one row per action.
 */
using DrabeLix.Scripts.Mongo.Items;
using TMPro;
using UnityEngine;

namespace DrabeLix.Scripts.ToolMenu
{
    public class PlayerActionPrefab : MonoBehaviour
    {
        [SerializeField] private TextMeshProUGUI actionDate;
        [SerializeField] private TextMeshProUGUI actionType;
        [SerializeField] private TextMeshProUGUI actionLoc;
        [SerializeField] private TextMeshProUGUI actionData;

        /// <summary>
        /// Strings are copied as stored, with no formatting.
        /// </summary>
        public void PassAction(PlayerAction playerAction)
        {
            actionDate.text = playerAction.actionDate;
            actionType.text = playerAction.actionType;
            actionLoc.text = playerAction.actionLocation;
            actionData.text = playerAction.actionData;
        }
    }
}
