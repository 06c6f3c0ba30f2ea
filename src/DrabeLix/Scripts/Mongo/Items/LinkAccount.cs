/*
 * Maps one document of the LinkAccount collection; ToolMenu checks its MongoID against the id
 * stored on this client and deletes links by _DocumentID.
 */
using MongoDB.Bson;

namespace DrabeLix.Scripts.Mongo.Items
{
    public class LinkAccount
    {
        public ObjectId _id { get; set; }
        public string MongoID { get; set; }
        public string _DocumentID { get; set; }
        public string generatedLinkCode { get; set; }
        public bool connectedToClient { get; set; }
    }
}
