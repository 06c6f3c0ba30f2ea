/*
 * Shapes a command request that CommanderSender serializes and inserts into the ServerCommands
 * collection.
 */
using MongoDB.Bson;

namespace DrabeLix.Scripts.Mongo.Items
{
    public class ServerCommand
    {
        public ObjectId _id { get; set; }
        
        public string MongoID { get; set; }
        public string commandTarget { get; set; }
        public string playerCommand { get; set; }

        public ServerCommand(string commandRunner, string commandTarget, string playerCommand)
        {
            // The issuing client's stored id is recorded under the MongoID field.
            MongoID = commandRunner;
            this.commandTarget = commandTarget;
            this.playerCommand = playerCommand;
        }
    }
}
