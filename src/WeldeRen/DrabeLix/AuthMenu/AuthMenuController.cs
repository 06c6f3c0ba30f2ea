/*
 * Checks a player's link code against the LinkAccount records in MongoDB and, on a match, marks
 * the account as connected and loads the next scene. The input-field and button handlers are wired
 * as Unity events, and every outcome is signalled to the player with a success or error clip
 * through PulseMusicPlayer.
 */
using MongoDB.Bson;
using MongoDB.Bson.Serialization;
using Michsky.UI.ModernUIPack;
using DrabeLix.Scripts.Mongo.Items;
using WeldeRen.MongoDB;
using WeldeRen.Scripts.Music;
using WeldeRen.Scripts.Scene;
using UnityEngine;

namespace WeldeRen.DrabeLix.AuthMenu
{
    public class AuthMenuController : MonoBehaviour
    {
        [Header("Pulse CLip")]
        [SerializeField]
        private PulseClip inputFieldClip;
        [SerializeField]
        private PulseClip buttonClickError;
        [SerializeField]
        private PulseClip buttonClickSuccess;
        
        [Header("Link Information")]
        [SerializeField]
        private CustomInputField playerUUID;
        [SerializeField]
        private CustomInputField servername;
        [SerializeField]
        private CustomInputField linkCode;
        
        [Header("Scene Settings")]
        [SerializeField]
        private int sceneNumber;
        
        //Unity Events
        public void ClickInputField()
        {
            PulseMusicPlayer.PlayMusicClip(inputFieldClip, false);
        }
        
        public void LinkButton()
        {
            // Any blank field fails at once, before the database is touched.
            if (string.IsNullOrEmpty(playerUUID.inputText.text) || 
                string.IsNullOrEmpty(servername.inputText.text) || 
                string.IsNullOrEmpty(linkCode.inputText.text))
            {
                PulseMusicPlayer.PlayMusicClip(buttonClickError, false);
                return;
            }

            // The entered server name is passed to MongoController before the LinkAccount
            // collection is read.
            MongoController.SetOverrideDatabaseName(servername.inputText.text);

            // Each stored document is deserialized and checked in turn; the first one whose
            // MongoID equals the entered ID decides the outcome.
            foreach (var bsonDocument in MongoController.ReturnCollectionValues("LinkAccount"))
            {
                var linkAccount = BsonSerializer.Deserialize<LinkAccount>(bsonDocument);

                if (!linkAccount.MongoID.Equals(playerUUID.inputText.text)) 
                    continue;
                
                // A matching ID with a different code ends the attempt with the error clip; no
                // other record is tried.
                if (!linkAccount.generatedLinkCode.Equals(linkCode.inputText.text))
                {
                    PulseMusicPlayer.PlayMusicClip(buttonClickError, false);
                    return;
                }
                
                //Load next scene and set the player data
                PulseMusicPlayer.PlayMusicClip(buttonClickSuccess, false);
                // The entered ID is saved under a fixed PlayerPrefs key before the scene changes.
                PlayerPrefs.SetString("uAgruW54ygsZkbnZdzcYeYJWvi3tnXDR", playerUUID.inputText.text);
                linkAccount.connectedToClient = true;
                // Only the connectedToClient field of the record whose MongoID matches is written
                // back.
                MongoController.UpdateOneField("LinkAccount", "MongoID", playerUUID.inputText.text, "connectedToClient", linkAccount.connectedToClient);
                CustomScene.Instance.LoadLevel(sceneNumber);
                return;
            }
            
            // Reached only when no document's MongoID equals the entered ID.
            PulseMusicPlayer.PlayMusicClip(buttonClickError, false);
        }
    }
}
