/*
 * Fills one row of the command history list, which PlayerControls creates per command, with the
 * command's date and text as stored.
 */
using DrabeLix.Scripts.Mongo.Items;
using WeldeRen.Scripts.Transformm;
using TMPro;
using UnityEngine;

namespace DrabeLix.Scripts.ToolMenu
{
    public class CommandHistory : MonoBehaviour
    {
        [SerializeField] private TextMeshProUGUI commandDate;
        [SerializeField] private TextMeshProUGUI ranCommand;

        public void PassCommand(PlayerCommand playerCommand)
        {
            commandDate.text = playerCommand.date;
            ranCommand.text = playerCommand.command;
        }
    }
}
