/*
 * One entry of a player's command list, shown by CommandHistory as its date and command text.
 */
namespace DrabeLix.Scripts.Mongo.Items
{
    public class PlayerCommand
    {
        public string SubID { get; set; }
        
        public string command { get; set; }
        public string date { get; set; }
    }
}
