/*
 * Collects the players chosen in the multiplayer or co-op menus and spawns them once the chosen
 * level loads. Add stores the Container of each ready player and loads the next scene.
 * OnLevelWasLoaded then starts StartMultiLevel when the loaded level matches the name set by
 * SetMultiLevel, and destroys this object when the main menu loads. StartMultiLevel places one
 * player prefab per stored Container at a random respawn point.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

using Calretro.Game.Fx;
using Calretro.Game.Singleton;
using Calretro.Game.Gui;
using Calretro.Game.Gui.Multiplayer;
using Calretro.Game.Gui.CoOp;
using Calretro.Game.Inputs;
using Calretro.Game.Respawn;
using Calretro.Game.Units.Player;

namespace Calretro.Game.ContainerMulti {
   /// <summary>
   /// Links a player's MultiPlayerControl to the index of its prefab in Respawn.multiPlayers and to
   /// a player number.
   /// </summary>
   public class Container {
      public Container(MultiPlayerControl mpc, int instanceId, int number) {
         control = mpc;
         instanceID = instanceId;
         playerNumber = number;
      }
      // id mpc
      public MultiPlayerControl control { get; private set; }
      // id prefab
      public int instanceID { get; private set; }
      public int playerNumber { get; private set; }
   }

   public class ContainerMulitPlayer : SingleDontDestroy<ContainerMulitPlayer> {

      private LinkedList<Container> players = new LinkedList<Container>();

      private string multiLevelName;

      private bool lockWasLoaded;

      public object container { get; set; }

      public string nextSceneName { get; set; }

      public void OnLevelWasLoaded() {

         if (FxLoaderView.currentLevelName == multiLevelName) {
            // lockWasLoaded stops a second load event from starting another spawn pass while one
            // is running. StartMultiLevel clears it at the end.
            if (lockWasLoaded == false) {
               lockWasLoaded = true;
               StartCoroutine(StartMultiLevel());
            }
         }
         else if (FxLoaderView.currentLevelName == "menu_main") {
            GameObject.Destroy(this.gameObject);
         }
      }
      public override void Awake() {
         base.Awake();
         lockWasLoaded = false;
      }

      public void SetMultiLevel(string name) {
         this.multiLevelName = name;
      }

      public string GetMultiLevelName() {
         return this.multiLevelName;
      }

      public void Add(LinkedList<UIPlayerChoose> playersChoosen) {
         foreach (UIPlayerChoose plSel in playersChoosen) {
            if (plSel.isActive && plSel.isDone) {
               // Only entries that are both active and done are stored. Nothing here clears
               // earlier entries, so repeated calls append to the list.
               players.AddLast(plSel.container);
            }
         }

         MenuManager.instance.LoadScene("menu_multiplayer_stage");
      }

      public void Add(List<CoOpPlayerSelected> players, string levelName) {
         foreach (CoOpPlayerSelected plSel in players) {
            if (plSel.isReady && plSel.container != null) {
               this.players.AddLast(plSel.container);
            }
         }
         MenuManager.instance.LoadScene(levelName);

      }

      IEnumerator StartMultiLevel() {
         // Waits 0.25 s in co-op and 2 s in other modes before spawning.
         yield return new WaitForSeconds((Respawn.Respawn.instance.isCoOp ? 0.25f : 2.0f));
         RespawnPoint resPos = null;

         foreach (Container player in players) {
            // Polls every 0.1 s until Respawn hands back a point, so each player spawns only once
            // a point is available.
            do {
               yield return new WaitForSeconds(0.1f);
               resPos = Respawn.Respawn.instance.RandomPoint();
            } while (resPos == null);

            GameObject playerInstance = GameObject.Instantiate(Respawn.Respawn.instance.multiPlayers[player.instanceID], resPos.position, Quaternion.identity);
            Guy guy = playerInstance.GetComponent<Guy>();
            // The spawned Guy gets its Container and faces in the respawn point's direction.
            guy.mgMultiContainer = player;
            guy.Direction = resPos.direction;
         }

         lockWasLoaded = false;
      }

   }
}
