/*
 * Sends a command for the selected player by writing a ServerCommand document to the
 * ServerCommands collection, tagged with this client's stored id.
 */
using MongoDB.Bson;
using DrabeLix.Scripts.Mongo.Items;
using WeldeRen.MongoDB;
using UnityEngine;

namespace DrabeLix.Scripts.ToolMenu
{
    public class CommanderSender : MonoBehaviour
    {
        public void BuildCommand(string playerCommand)
        {
            // This is the same PlayerPrefs key that ToolMenu uses to check the link and to
            // disconnect.
            var storedMongoIdData = PlayerPrefs.GetString("uAgruW54ygsZkbnZdzcYeYJWvi3tnXDR");
            var currentAccount = ToolMenu.Instance.currentAccount;
            var serverCommand = new ServerCommand(storedMongoIdData, currentAccount.playerName, playerCommand);
            MongoController.ReturnCollection("ServerCommands").InsertOne(serverCommand.ToBsonDocument());
        }
    }
}
