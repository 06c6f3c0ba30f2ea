/*
 * Holds one player's document from the PlayerAccount collection, which ToolMenu reads on each poll
 * to list players and to refresh the selected one.
 */
using MongoDB.Bson;
using System.Collections.Generic;

namespace DrabeLix.Scripts.Mongo.Items
{
    public class PlayerAccount
    {
        public ObjectId _id { get; set; }
        public string MongoID { get; set; }

        public string playerUUID { get; set; }
        public string playerName { get; set; }
        public bool isOnline { get; set; }
        /// <summary>
        /// Kept as raw BSON; PlayerControls deserializes each entry into PlayerAction, PlayerChat
        /// or PlayerCommand when it draws the history lists.
        /// </summary>
        public List<BsonDocument> playerActionList { get; set; }
        public List<BsonDocument> playerChatList { get; set; }
        public List<BsonDocument> playerCommandList { get; set; }
    }
}
