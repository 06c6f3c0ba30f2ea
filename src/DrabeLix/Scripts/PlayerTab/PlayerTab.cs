/*
 * Fills one player button in the online or offline list with the player's name and avatar.
 * Clicking it hands that player to ToolMenu, which then shows the control buttons in place of the
 * list.
 */
using Michsky.UI.ModernUIPack;
using DrabeLix.Scripts.Mongo.Items;
using DrabeLix.Scripts.ToolMenu;
using WeldeRen.Scripts.Image;
using UnityEngine;
using UnityEngine.UI;

namespace DrabeLix.Scripts.PlayerTab
{
    public class PlayerTab : MonoBehaviour
    {
        [SerializeField] private ButtonManagerBasic buttonManagerBasic;
        [SerializeField] private Image profileImage;
        private PlayerAccount playerAccount;
        
        public void PassPlayer(PlayerAccount playerAccount)
        {
            buttonManagerBasic.buttonText = playerAccount.playerName;
            // The avatar image is requested by appending the player's UUID to an avatar service
            // address.
            profileImage.sprite = ImageDownload.Instance.DownloadImage("https://mc-heads.net/avatar/" + playerAccount.playerUUID, false);
            // Each call adds another listener. Callback reads the field assigned below only when
            // clicked, so assigning it after this line still works.
            buttonManagerBasic.clickEvent.AddListener(Callback);
            this.playerAccount = playerAccount;
        }
        
        public void Callback()
        {
            ToolMenu.ToolMenu.Instance.ToggleControlButtons(playerAccount);
        }
    }
}
