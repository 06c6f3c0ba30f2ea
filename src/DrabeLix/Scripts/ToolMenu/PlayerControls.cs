/*
 * Drives the selected player's detail view. Every second it reads ToolMenu's currentAccount, which
 * ToolMenu replaces from MongoDB on each poll, and rebuilds the chat, action and command history
 * lists from that account's raw BSON entries. Each rebuild destroys the old rows, deserializes
 * every entry and instantiates one prefab row per entry, with the last stored entry first. The
 * four public methods switch ToolMenu to a single history panel.
 */
using MongoDB.Bson.Serialization;
using DrabeLix.Scripts.Mongo.Items;
using WeldeRen.Scripts.Transformm;
using TMPro;
using UnityEngine;
using System.Collections;
using System.Linq;

namespace DrabeLix.Scripts.ToolMenu
{
    public class PlayerControls : MonoBehaviour
    {
        [Header("UI")]
        [SerializeField] private TextMeshProUGUI playerName;

        [Header("Message History")]
        [SerializeField] private GameObject messageHistoryPrefab;
        [SerializeField] private Transform messageHistorySpawn;

        [Header("Action History")]
        [SerializeField] private GameObject actionHistoryPrefab;
        [SerializeField] private Transform actionHistorySpawn;

        [Header("Command History")]
        [SerializeField] private GameObject commandHistoryPrefab;
        [SerializeField] private Transform commandHistorySpawn;

        private void Start()
        {
            // Starts the one-second refresh loop; it reads ToolMenu.Instance, which ToolMenu
            // assigns in its Awake.
            StartCoroutine(RefreshUI());
        }

        private IEnumerator RefreshUI()
        {
            var currentAccount = ToolMenu.Instance.currentAccount;
            // With no player selected, the name is blanked, and the Update methods below clear
            // their lists and stop.
            playerName.text = currentAccount == null ? "" : currentAccount.playerName;
            UpdateMessageHistory(currentAccount);
            UpdateActionHistory(currentAccount);
            UpdateCommandHistory(currentAccount);
            
            yield return new WaitForSeconds(1);
            // Restarting as a new coroutine keeps the loop running until this object is destroyed
            // or deactivated.
            StartCoroutine(RefreshUI());
        }

        public void MessageHistory()
        {
            // Shows only the message history panel; the player list and control buttons are hidden
            // as well.
            ToolMenu.Instance.ToggleMenus(false, false, true, false, false, false);
        }

        public void ActionHistory()
        {
            ToolMenu.Instance.ToggleMenus(false, false, false, true, false, false);
        }

        public void CommandHistory()
        {
            ToolMenu.Instance.ToggleMenus(false, false, false, false, true, false);
        }

        public void ReportHistory()
        {
            ToolMenu.Instance.ToggleMenus(false, false, false, false, false, true);
        }
        
        private void UpdateMessageHistory(PlayerAccount currentAccount)
        {
            // Rows are cleared before the null check, so leaving a player leaves an empty list
            // rather than stale rows.
            TransformHelper.ClearAllChildren(messageHistorySpawn);
            if (currentAccount == null)
                return;
            // ToList makes a copy, so Reverse flips only the local list and not the account's
            // stored order; the last stored chat is drawn at the top.
            var playerChats = currentAccount.playerChatList.ToList();
            playerChats.Reverse();
            foreach (var bsonDocument in playerChats)
            {
                var playerChat = BsonSerializer.Deserialize<PlayerChat>(bsonDocument);
                // The row prefab must carry a PlayerMessage component, or GetComponent returns
                // null and the call fails.
                Instantiate(messageHistoryPrefab, Vector3.zero, Quaternion.identity, messageHistorySpawn).GetComponent<PlayerMessage>().PassMessage(playerChat);
            }
        }
        
        private void UpdateActionHistory(PlayerAccount currentAccount)
        {
            TransformHelper.ClearAllChildren(actionHistorySpawn);
            if (currentAccount == null)
                return;
            // Uses the same copy-then-reverse as the chat list, so the last stored action appears
            // at the top.
            var playerActions = currentAccount.playerActionList.ToList();
            playerActions.Reverse();
            foreach (var bsonDocument in playerActions)
            {
                var playerAction = BsonSerializer.Deserialize<PlayerAction>(bsonDocument);
                // The action row prefab must carry a PlayerActionPrefab component.
                Instantiate(actionHistoryPrefab, Vector3.zero, Quaternion.identity, actionHistorySpawn).GetComponent<PlayerActionPrefab>().PassAction(playerAction);
            }
        }

        private void UpdateCommandHistory(PlayerAccount currentAccount)
        {
            TransformHelper.ClearAllChildren(commandHistorySpawn);
            if (currentAccount == null)
                return;
            // Uses the same copy-then-reverse, so the last stored command is listed first.
            var playerCommands = currentAccount.playerCommandList.ToList();
            playerCommands.Reverse();
            foreach (var bsonDocument in playerCommands)
            {
                var playerCommand = BsonSerializer.Deserialize<PlayerCommand>(bsonDocument);
                // The command row prefab must carry a CommandHistory component.
                Instantiate(commandHistoryPrefab, Vector3.zero, Quaternion.identity, commandHistorySpawn).GetComponent<CommandHistory>().PassCommand(playerCommand);
            }
        }
    }
}
