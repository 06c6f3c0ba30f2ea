/*
 * Describes one chat entry from a player's chat list; PlayerMessage shows its date, type and text,
 * plus a sender-to-recipient trail.
 */
namespace DrabeLix.Scripts.Mongo.Items
{
    public class PlayerChat
    {
        public string SubID { get; set; }
        
        public string message { get; set; }
        public string messageType { get; set; }
        public string messageFrom { get; set; }
        public string messageToo { get; set; }
        public string messageDate { get; set; }
    }
}
