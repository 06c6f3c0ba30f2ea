/*
 * Runs the main admin screen. A coroutine polls MongoDB every timeBetweenPull seconds and first
 * checks that this client's stored id still has a LinkAccount document; if not, it deletes the
 * link and loads scene 1. While linked, it either refreshes the selected currentAccount from the
 * fresh PlayerAccount documents or, with nothing selected, rebuilds the online and offline player
 * lists. ToggleMenus chooses which of six panels is active, and ToggleControlButtons sets the
 * selection that PlayerControls and CommanderSender read through the static Instance.
 */
using MongoDB.Bson;
using MongoDB.Bson.Serialization;
using DrabeLix.Scripts.Mongo.Items;
using DrabeLix.Scripts.PlayerTab;
using WeldeRen.MongoDB;
using WeldeRen.Scripts.Scene;
using WeldeRen.Scripts.Transformm;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;

namespace DrabeLix.Scripts.ToolMenu
{
    public class ToolMenu : MonoBehaviour
    {
        /// <summary>
        /// Set in Awake, so the last ToolMenu to wake wins; other scripts reach the selection
        /// through it.
        /// </summary>
        public static ToolMenu Instance;
        
        /// <summary>
        /// The selected player, or null while the player list is shown; replaced on each poll with
        /// a freshly deserialized copy.
        /// </summary>
        [HideInInspector] public PlayerAccount currentAccount;
        
        [Header("Menus")]
        [SerializeField] public GameObject playerList;
        [SerializeField] private GameObject controlButtons;
        [SerializeField] private GameObject messageHistory;
        [SerializeField] private GameObject actionHistory;
        [SerializeField] private GameObject commandHistory;
        [SerializeField] private GameObject reportHistory;

        [Header("PlayerTabs")]
        [SerializeField] private GameObject playerTabPrefab;
        [SerializeField] private Transform onlinePlayers;
        [SerializeField] private Transform offlinePlayers;
        [SerializeField] private Transform liveReports;
        
        [Header("Texts")]
        [SerializeField] private TextMeshProUGUI onlinePlayersText;
        [SerializeField] private TextMeshProUGUI offlinePlayersText;
        [SerializeField] private TextMeshProUGUI liveReportsText;
        
        [Header("Mongo Settings")]
        public float timeBetweenPull = 0.5f;
        
        private void Awake()
        {
            Instance = this;
        }

        private void Start()
        {
            // Begins on the player list with every other panel hidden.
            ToggleMenus(true,false, false, false, false, false);
            StartCoroutine(MongoUpdate());
        }

        private IEnumerator MongoUpdate()
        {
            // Reads the whole LinkAccount collection on each poll.
            var linkAccounts = MongoController.ReturnCollectionValues("LinkAccount");
            if (!DoesLinkAccountExistForUser(linkAccounts))
            {
                // Without a matching link, the client deletes its own link record and leaves this
                // scene, which ends the loop.
                Disconnect();
                yield break;
            }
            var playerAccounts = MongoController.ReturnCollectionValues("PlayerAccount");
            UpdateCurrentAccount(playerAccounts);
            // Both steps read the same snapshot. The panel step does nothing while a player is
            // selected, and the refresh step does nothing while none is, so only one does work per
            // poll.
            UpdateInformationPanel(playerAccounts);

            yield return new WaitForSeconds(timeBetweenPull);
            // Each poll starts a fresh coroutine instead of looping inside this one.
            StartCoroutine(MongoUpdate());
        }

        private bool DoesLinkAccountExistForUser(List<BsonDocument> documents)
        {
            foreach (var bsonDocument in documents)
            {
                var linkAccount = BsonSerializer.Deserialize<LinkAccount>(bsonDocument);
                // A document counts only when its MongoID equals the id stored in PlayerPrefs. An
                // empty collection returns false and leads to a disconnect.
                if(!linkAccount.MongoID.Equals(PlayerPrefs.GetString("uAgruW54ygsZkbnZdzcYeYJWvi3tnXDR")))
                    continue;
                return true;
            }
            return false;
        }
        
        private void UpdateCurrentAccount(List<BsonDocument> playerAccounts)
        {
            // With nothing selected there is nothing to refresh.
            if(currentAccount == null)
                return;
            foreach (var bsonDocument in playerAccounts)
            {
                var playerAccount = BsonSerializer.Deserialize<PlayerAccount>(bsonDocument);
                // Matches by UUID, so the selection survives changes to name or online status.
                // With no match, the old object stays selected.
                if(!currentAccount.playerUUID.Equals(playerAccount.playerUUID))
                    continue;
                this.currentAccount = playerAccount;
            }
        }
        
        private void UpdateInformationPanel(List<BsonDocument> playerAccounts)
        {
            if (currentAccount != null)
                return;
            // The total document count is the denominator for both headings: for example, 5
            // accounts with 2 online give "Online Players (2/5)" and "Offline Players (3/5)".
            var maxPlayers = playerAccounts.Count;
            var players = SplitPlayers(playerAccounts);
            var onlinePlayersList = players[true];
            var offlinePlayersList = players[false];
            onlinePlayersText.text = "Online Players (" + onlinePlayersList.Count + "/" + maxPlayers + ")";
            offlinePlayersText.text = "Offline Players (" + offlinePlayersList.Count + "/" + maxPlayers + ")";
            // Old tabs are destroyed and new ones built on every poll, so each PlayerTab gets a
            // single fresh click listener.
            TransformHelper.ClearAllChildren(onlinePlayers);
            TransformHelper.ClearAllChildren(offlinePlayers);
            TransformHelper.ClearAllChildren(liveReports);
            foreach (var playerAccount in onlinePlayersList)
                Instantiate(playerTabPrefab, Vector3.zero, Quaternion.identity, onlinePlayers).GetComponent<PlayerTab.PlayerTab>().PassPlayer(playerAccount);
            foreach (var playerAccount in offlinePlayersList)
                Instantiate(playerTabPrefab, Vector3.zero, Quaternion.identity, offlinePlayers).GetComponent<PlayerTab.PlayerTab>().PassPlayer(playerAccount);
        }

        private Dictionary<bool, List<PlayerAccount>> SplitPlayers(List<BsonDocument> playerAccounts)
        {
            // Both keys are created up front, so players[true] and players[false] exist even when
            // one group is empty.
            Dictionary<bool, List<PlayerAccount>> newPlayerList = new Dictionary<bool, List<PlayerAccount>>
            {
                [true] = new List<PlayerAccount>(),
                [false] = new List<PlayerAccount>()
            };
            foreach (var bsonDocument in playerAccounts)
            {
                var playerAccount = BsonSerializer.Deserialize<PlayerAccount>(bsonDocument);
                // isOnline picks the bucket directly.
                newPlayerList[playerAccount.isOnline].Add(playerAccount);
            }
            return newPlayerList;
        }

        public void ToggleMenus(bool plist, bool cButtons, bool mHis, bool aHis, bool cHis, bool rHis)
        {
            // Each flag sets one panel's active state, in the order of the parameters.
            playerList.SetActive(plist);
            controlButtons.SetActive(cButtons);
            messageHistory.SetActive(mHis);
            actionHistory.SetActive(aHis);
            commandHistory.SetActive(cHis);
            reportHistory.SetActive(rHis);
        }
        
        public void Disconnect()
        {
            var storedMongoIdData = PlayerPrefs.GetString("uAgruW54ygsZkbnZdzcYeYJWvi3tnXDR");
            // Removes every LinkAccount whose _DocumentID equals the stored id, not only the
            // first, and then switches to scene index 1.
            MongoController.DeleteDocument("LinkAccount", "_DocumentID", storedMongoIdData,true);
            CustomScene.Instance.LoadLevel(1);
        }

        /// <summary>
        /// Clears the selection without an argument, so a parameterless UI event can return to the
        /// player list.
        /// </summary>
        public void ToggleControlButtons()
        {
            ToggleControlButtons(null);
        }
        
        public void ToggleControlButtons(PlayerAccount playerAccount)
        {
            currentAccount = playerAccount;
            // Shows either the player list or the control buttons, depending on whether a player
            // is selected, and closes all history panels.
            ToggleMenus(currentAccount == null,currentAccount != null,false,false,false,false);
        }
    }    
}
