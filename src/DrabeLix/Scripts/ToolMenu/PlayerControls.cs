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
            StartCoroutine(RefreshUI());
        }

        private IEnumerator RefreshUI()
        {
            var currentAccount = ToolMenu.Instance.currentAccount;
            playerName.text = currentAccount == null ? "" : currentAccount.playerName;
            UpdateMessageHistory(currentAccount);
            UpdateActionHistory(currentAccount);
            UpdateCommandHistory(currentAccount);
            
            yield return new WaitForSeconds(1);
            StartCoroutine(RefreshUI());
        }

        public void MessageHistory()
        {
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
            TransformHelper.ClearAllChildren(messageHistorySpawn);
            if (currentAccount == null)
                return;
            var playerChat = currentAccount.playerChatList.ToList();
            playerChat.Reverse();
            foreach (var bsonDocument in playerChat)
            {
                var deserializer = BsonSerializer.Deserialize<PlayerChat>(bsonDocument);
                Instantiate(messageHistoryPrefab, Vector3.zero, Quaternion.identity, messageHistorySpawn).GetComponent<PlayerMessage>().PassMessage(deserializer);
            }
        }
        
        private void UpdateActionHistory(PlayerAccount currentAccount)
        {
            TransformHelper.ClearAllChildren(actionHistorySpawn);
            if (currentAccount == null)
                return;
            var playerAction = currentAccount.playerActionList.ToList();
            playerAction.Reverse();
            foreach (var bsonDocument in playerAction)
            {
                var deserializer = BsonSerializer.Deserialize<PlayerAction>(bsonDocument);
                Instantiate(actionHistoryPrefab, Vector3.zero, Quaternion.identity, actionHistorySpawn).GetComponent<PlayerActionPrefab>().PassAction(deserializer);
            }
        }

        private void UpdateCommandHistory(PlayerAccount currentAccount)
        {
            TransformHelper.ClearAllChildren(commandHistorySpawn);
            if (currentAccount == null)
                return;
            var playerCommand = currentAccount.playerCommandList.ToList();
            playerCommand.Reverse();
            foreach (var bsonDocument in playerCommand)
            {
                var deserializer = BsonSerializer.Deserialize<PlayerCommand>(bsonDocument);
                Instantiate(commandHistoryPrefab, Vector3.zero, Quaternion.identity, commandHistorySpawn).GetComponent<CommandHistory>().PassCommand(deserializer);
            }
        }
    }
}
