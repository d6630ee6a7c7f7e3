/*
 * Keeps one checkpoint snapshot of the current level alive across scene loads and restores
 * players, collected items, camera and backgrounds from it after a reload of the same level.
 * MakeCheckpoint builds the snapshot either from live scene state or from a document read from
 * disk. Building a snapshot first destroys any existing instance, so only the newest snapshot
 * survives. After a level loads, OnLevelWasLoaded either discards the snapshot (different level)
 * or calls OnResulection, which pushes the stored values back into the Guy objects, the MapManager
 * and the camera. Every stored value lives in one Xml.SavePoint document, which SaveBg can write
 * to disk.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Calretro.Game.Blueprint;
using Calretro.Game.Camera;
using Calretro.Game.Fx;
using Calretro.Game.SaveDatas.Map;
using Calretro.Game.SaveDatas.SavePoint.Xml;
using Calretro.Game.Singleton;
using Calretro.Game.Units;
using Calretro.Game.Units.Player;
using UnityEngine;

namespace Calretro.Game.SaveDatas.SavePoint
{
    /// <summary>
    /// One instance per checkpoint; the GameObject is made in MakeCheckpoint and the component
    /// fills itself through the private setters below.
    /// </summary>
    public class SavePointData : SingleDontDestroy<SavePointData>
    {
        /// <summary>
        /// {0} is filled with FxLoaderView.currentLevelName, so the snapshot object shows up in the
        /// hierarchy as, for example, "[SAVE POINT DATA: Level1]".
        /// </summary>
        public static readonly string SAVE_POINT_DATA_NAME = "[SAVE POINT DATA: {0}]";

        /// <summary>
        /// Backing document for almost every property, so whatever the properties hold is exactly
        /// what SaveToXml writes.
        /// </summary>
        private Xml.SavePoint savePoint;

        public SavePointData()
        {
            // Created in the constructor so the private setters used by MakeCheckpoint always have
            // a document to write into.
            savePoint = new Xml.SavePoint();
        }

        /// <summary>
        /// ilosc coins w tej lokacji
        /// </summary>
        public int currentCoinsCollected { get { return savePoint.coinsCollected; } private set { savePoint.coinsCollected = value; } }

        /// <summary>
        /// Stan ilosc broni w tej lokacji
        /// </summary>
        public List<string> currentWeaponsCollected { get { return savePoint.currentWeaponsCollected; } private set { savePoint.currentWeaponsCollected = value; } }

        /// <summary>
        /// implementacja recznego mapowania listy
        /// </summary>
        private List<BlueprintCollect> _currentBlueprintCollected;

        /// <summary>
        /// Stan zebranych blueprintow w tej lokacji
        /// </summary>
        public List<BlueprintCollect> currentBlueprintCollected
        {
            // Prefers the list set through this property; when it is null or empty, it falls back
            // to blueprintConvert, which builds a fresh list and a new GameObject for each stored
            // entry on every call.
            get { return _currentBlueprintCollected != null && _currentBlueprintCollected.Count > 0 ? _currentBlueprintCollected : savePoint.blueprintConvert; }
            private set
            {
                _currentBlueprintCollected = value;
                // Mirrors the list into the document in serializable form; an empty or null list
                // leaves the document's earlier entries in place, because the blueprintConvert
                // setter ignores it.
                savePoint.blueprintConvert = _currentBlueprintCollected;
            }
        }

        /// <summary>
        /// Level
        /// </summary>
        public string levelName { get { return savePoint.levelName; } private set { savePoint.levelName = value; } }

        /// <summary>
        /// Pozycja do ktorej wraca gracz
        /// </summary>
        public Vector2 toPosition { get { return savePoint.toPosition; } private set { savePoint.toPosition = value; } }

        /// <summary>
        /// Pozycja do ktorej wraca kamera
        /// </summary>
        public Vector2 cameraToPosition { get { return savePoint.cameraToPosition; } private set { savePoint.cameraToPosition = value; } }

        /// <summary>
        /// Nazwa obiektu ktora byla dwotkniety przez gracza
        /// </summary>
        public string teleportName { get { return savePoint.teleportName; } private set { savePoint.teleportName = value; } }

        /// <summary>
        /// Pozycja do strefy w ktorej ma sie poruszyc kamera
        /// </summary>
        public string moveLimitZone { get { return savePoint.moveLimitZone; } private set { savePoint.moveLimitZone = value; } }

        /// <summary>
        /// Lista wszystkich teleportacji kamer bg
        /// </summary>
        public List<BgMove.Datas> allBgMove { get { return savePoint.allBgMove; } private set { savePoint.allBgMove = value; } }

        /// <summary>
        /// Wszystkie informacje o graczu
        /// </summary>
        public List<DataGuyProperty> guyData { get { return savePoint.guyData; } private set { savePoint.guyData = value; } }

        /// <summary>
        /// Ostani update amunicji gracza
        /// </summary>
        public int grenadeCurrentThrow { get { return savePoint.grenadeCurrentThrow; } private set { savePoint.grenadeCurrentThrow = value; } }


        /// <summary>
        /// Collects the data object of every GameObject tagged "Player"; it returns null, not an
        /// empty list, when no player is found.
        /// </summary>
        private static List<DataGuyProperty> findGuyDatas
        {
            get
            {
                List<DataGuyProperty> dts = null;
                GameObject[] players = GameObject.FindGameObjectsWithTag("Player");
                if (players != null && players.Length > 0)
                {
                    dts = new List<DataGuyProperty>(players.Length);
                    for (int i = 0; i < players.Length; i++)
                    {
                        // Every Player-tagged object is expected to carry a Guy component; here
                        // the component is not checked before its data is read.
                        dts.Add(players[i].GetComponent<Guy>().data);
                    }
                }
                return dts;
            }
        }

        /// <summary>
        /// After load level
        /// </summary>
        /// <param name="level"></param>
        public void OnLevelWasLoaded(int level)
        {
            // Unity calls this after each scene load. A snapshot taken in another level is
            // destroyed, so a checkpoint only outlives reloads of its own level.
            if (this.levelName != FxLoaderView.currentLevelName)
            {
                this.DestroySingleton();
                return;
            }
            OnResulection();
        }

        /// <summary>
        /// Posteoanie na zasadzie koordynatow save point-a
        /// </summary>
        public void OnResulection()
        {
            GameObject[] players = GameObject.FindGameObjectsWithTag("Player");
            Guy curGuy = null;
            DataGuyProperty guyProp = null;
            foreach (GameObject gObj in players)
            {
                curGuy = gObj.GetComponent<Guy>();
                if (curGuy != null)
                {
                    // A stored entry applies to a player only when both guyName and guyId match;
                    // players with no matching entry are left as the scene built them.
                    guyProp = guyData.Find(delegate(DataGuyProperty x)
                    {
                        return x.guyName == curGuy.name && x.guyId == curGuy.id;
                    });
                    if (guyProp != null)
                    {
                        // Every matched player is put back at the same toPosition, and its stored
                        // data and grenade count are passed along.
                        curGuy.OnResulection(toPosition, guyProp, grenadeCurrentThrow);
                    }
                }
            }
            // Collected coins, weapons and blueprints are restored after the players and before
            // the camera move.
            RestoreCurrentCollectedMap();
            TeleportCamera();
        }

        /// <summary>
        /// Zapis do pamieci aktualnego checkpointa
        /// </summary>
        /// <param name="savePoint"></param>
        /// <returns></returns>
        public static SavePointData MakeCheckpoint(Xml.SavePoint savePoint)
        {
            // Marker documents written by SavePointOnlyLevel or SavePointDefault carry no position
            // data, so they produce no snapshot and the caller gets null.
            if (savePoint.isOnlyLoadLevel || savePoint.isDefault)
                return null;

            // Destroying the old instance first keeps a single snapshot and lets the new component
            // take the singleton slot.
            if (SingleDontDestroy<SavePointData>.instance != null)
            {
                SingleDontDestroy<SavePointData>.instance.DestroySingleton();
            }

            // The object name uses the level currently loaded, while levelName below comes from
            // the document.
            GameObject gObj = new GameObject(string.Format(SAVE_POINT_DATA_NAME, FxLoaderView.currentLevelName));
            SavePointData resultPointSave = gObj.AddComponent<SavePointData>();

            resultPointSave.toPosition = savePoint.toPosition;
            resultPointSave.cameraToPosition = savePoint.cameraToPosition;
            resultPointSave.teleportName = savePoint.teleportName;
            resultPointSave.moveLimitZone = savePoint.moveLimitZone;
            resultPointSave.levelName = savePoint.levelName;
            resultPointSave.grenadeCurrentThrow = savePoint.grenadeCurrentThrow;
            resultPointSave.currentCoinsCollected = savePoint.coinsCollected;
            resultPointSave.currentWeaponsCollected = savePoint.currentWeaponsCollected;
            // Reading blueprintConvert builds BlueprintCollect GameObjects from the stored
            // entries; the setter then stores that list and writes it back into the document.
            resultPointSave.currentBlueprintCollected = savePoint.blueprintConvert;

            resultPointSave.guyData = savePoint.guyData;
            resultPointSave.allBgMove = savePoint.allBgMove;

            return resultPointSave;
        }

        /// <summary>
        /// Zapis do pamieci aktualnego checkpointa
        /// </summary>
        /// <param name="toPosition"></param>
        /// <param name="cameraToPosition"></param>
        /// <param name="teleportName"></param>
        /// <param name="zone"></param>
        /// <returns></returns>
        public static SavePointData MakeCheckpoint(Vector2 toPosition, Vector2 cameraToPosition, string teleportName, string zone, BgMove[] bgs, int grenadeCurrentThrow, bool saveToFile = false)
        {
            // Same replacement rule as the document overload: any earlier snapshot is destroyed
            // before the new one is built.
            if (SingleDontDestroy<SavePointData>.instance != null)
            {
                SingleDontDestroy<SavePointData>.instance.DestroySingleton();
            }

            GameObject gObj = new GameObject(string.Format(SAVE_POINT_DATA_NAME, FxLoaderView.currentLevelName));
            SavePointData resultPointSave = gObj.AddComponent<SavePointData>();

            resultPointSave.toPosition = toPosition;
            resultPointSave.cameraToPosition = cameraToPosition;
            resultPointSave.teleportName = teleportName;
            resultPointSave.moveLimitZone = zone;
            resultPointSave.levelName = FxLoaderView.currentLevelName;
            resultPointSave.grenadeCurrentThrow = grenadeCurrentThrow;
            // Coins are a value copy; weapons and blueprints are copied into new lists, so later
            // pickups in MapManager do not change this snapshot.
            resultPointSave.currentCoinsCollected = MapManager.instance.currentCollectedCoins;
            resultPointSave.currentWeaponsCollected = new List<string>(MapManager.instance.currentCollectedWeapons);
            resultPointSave.currentBlueprintCollected = new List<BlueprintCollect>(MapManager.instance.currentCollectedBlueprints);

            // Can be null when no Player-tagged object exists, in which case OnResulection will
            // fail on guyData.Find.
            resultPointSave.guyData = findGuyDatas;
            // Background data is captured one second later by the coroutine; until then allBgMove
            // is null, and an optional file save happens only at that point.
            resultPointSave.StartCoroutine(resultPointSave.SaveBg(bgs, saveToFile));

            return resultPointSave;
        }

        /// <summary>
        /// WYmuszenie teleportu kamery
        /// </summary>
        public static void MoveToCameraPositon(Vector2 cameraToPosition, string moveLimitZone, List<BgMove.Datas> allBgMove)
        {
            // The camera jump only runs when an object tagged "MainCamera" is found; background
            // restoring below runs either way.
            GameObject camera = GameObject.FindWithTag("MainCamera");
            if(camera)
            {
                CameraLookPlayer lookPlayer = camera.GetComponent<CameraLookPlayer>();
                lookPlayer.OnTeleportPosition(cameraToPosition, moveLimitZone);
            }

            // A snapshot whose background capture has not finished yet (allBgMove still null)
            // skips background restoring entirely.
            if (allBgMove == null)
                return;

            BgMove[] bgers = UnityEngine.Object.FindObjectsOfType<BgMove>();

            foreach (BgMove.Datas dts in allBgMove)
            {
                foreach (BgMove bg in bgers)
                {
                    // Matching is by GameObject name, and the first scene background with that
                    // name takes the entry; saved entries with no matching object are ignored.
                    if (dts.name == bg.name)
                    {
                        bg.TargetCameraPosition = cameraToPosition;
                        bg.datas = dts;
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Czy dany bg jest zapisany w tym punkcie save
        /// </summary>
        public bool IsLockBgForWrite(BgMove bg)
        {
            // Answers false for any other level or while background data is not yet captured, so
            // backgrounds are then free to be written.
            if (FxLoaderView.currentLevelName != levelName || allBgMove == null)
                return false;

            foreach (BgMove.Datas dts in allBgMove)
            {
                if (dts.name == bg.name)
                    return true;
            }

            return false;
        }

        public void TeleportCamera()
        {
            SavePointData.MoveToCameraPositon(cameraToPosition, moveLimitZone, allBgMove);
        }

        /// <summary>
        /// Przywracaie aktualnego stanu zebranych monet oraz broni
        /// </summary>
        private void RestoreCurrentCollectedMap()
        {
            MapManager map = SingleDontDestroy<MapManager>.instance;
            if (map != null)
            {
                // Lists are copied so later changes in MapManager do not alter the checkpoint,
                // which may be restored again after the next death.
                map.currentCollectedCoins = currentCoinsCollected;
                map.currentCollectedWeapons = new List<string>(currentWeaponsCollected);
                map.currentCollectedBlueprints = new List<BlueprintCollect>(currentBlueprintCollected);
            }
        }

        /// <summary>
        /// Zapis bg 
        /// </summary>
        /// <param name="bgs"></param>
        /// <returns></returns>
        IEnumerator SaveBg(BgMove[] bgs, bool saveToFile)
        {
            // Clearing first marks the background data as pending while the delay runs.
            allBgMove = null;
            // Waits one second of scaled game time before reading bg.datas, so the stored values
            // are those from after the wait, not from the moment of the call.
            yield return new WaitForSeconds(1);
            allBgMove = new List<BgMove.Datas>(bgs.Length);
            foreach (BgMove bg in bgs)
            {
                allBgMove.Add(bg.datas);
            }

            // The file is written only after the background list is filled, so the saved document
            // includes it.
            if (saveToFile)
                this.savePoint.SaveToXml();
        }
    }
}
