/*
 * Entry point for the winner screen: OnShow passes the players to the Players child and starts the
 * Menu child. Both are found in Awake, so OnShow must come later.
 */
namespace Calretro.Game.Gui.MultiScene.Winner
{
    using Multiplayer.PlayerData;
    using UnityEngine;
    
    public class GUIMPWinner : MonoBehaviour
    {
        private GUIMPMenu menu;
        private GUIMPPlayers players;

        public void OnShow(GUIMPlayer[] mPlayers)
        {
            players.OnShow(mPlayers);
            menu.OnShow();
        }
        public void Awake()
        {
            players = transform.Find("Players").GetComponent<GUIMPPlayers>();
            menu = transform.Find("Menu").GetComponent<GUIMPMenu>();
        }
    }
}
