/*
 * Describes one entry of a player's action list; PlayerControls deserializes it and
 * PlayerActionPrefab shows each string field unchanged.
 */
namespace DrabeLix.Scripts.Mongo.Items
{
    public class PlayerAction
    {
        public string SubID { get; set; }
        
        public string actionType { get; set; }
        public string actionDate { get; set; }
        public string actionLocation { get; set; }
        public string actionData { get; set; }
    }
}
