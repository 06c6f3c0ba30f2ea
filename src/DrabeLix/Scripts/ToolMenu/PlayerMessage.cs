/*
 * Fills one chat history row from a PlayerChat; PlayerControls creates one row for each stored
 * message.
 */
using DrabeLix.Scripts.Mongo.Items;
using TMPro;
using UnityEngine;

namespace DrabeLix.Scripts.ToolMenu
{
    public class PlayerMessage : MonoBehaviour
    {
        [SerializeField] private TextMeshProUGUI messageDate;
        [SerializeField] private TextMeshProUGUI messageTrail;
        [SerializeField] private TextMeshProUGUI messageType;
        [SerializeField] private TextMeshProUGUI messageContent;

        public void PassMessage(PlayerChat playerChat)
        {
           messageDate.text = playerChat.messageDate;
           // The trail reads sender then recipient: for example, messageFrom "A" and messageToo
           // "B" give "A -> B". A null side shows as empty.
           messageTrail.text = playerChat.messageFrom + " -> " + playerChat.messageToo;
           messageType.text = playerChat.messageType;
           messageContent.text = playerChat.message;
        }
    }
}
