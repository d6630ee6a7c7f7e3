/*
 * Singleton that tracks campaign progress across scenes. During a level it gathers coins, guns and
 * blueprints in the current fields. FinishLevel folds them into the saved map document and the
 * shop, then resets them, and every scene load resets them as well. The map file is read once in
 * Awake and written on every finished level.
 */
using System.Collections.Generic;
using Calretro.Game.Blueprint;
using Calretro.Game.Fx;
using Calretro.Game.SaveDatas.Map.Xml;
using Calretro.Game.SaveDatas.Shop;
using Calretro.Game.Singleton;

namespace Calretro.Game.SaveDatas.Map
{
    /// <summary>
    /// Postepy kampanii: ukonczone levele oraz to co zebrano w aktualnym levelu
    /// </summary>
    public class MapManager : SingleDontDestroy<MapManager>
    {
        private static readonly string DATA_MAP = "/Data/map.xml";

        private SaveCode<Xml.Map> map;

        /// <summary>
        /// Zebrane w aktualnym levelu
        /// </summary>
        public int currentCollectedCoins;
        public List<string> currentCollectedWeapons = new List<string>();
        public List<BlueprintCollect> currentCollectedBlueprints = new List<BlueprintCollect>();

        /// <summary>
        /// Wynik ostatnio ukonczonego levelu
        /// </summary>
        public int coinsCollect { get; private set; }
        public Weapon weaponCollect { get; private set; }

        public List<Level> allLevelsFinish { get { return map.document.levels; } }
        public List<string> allCollectBlueprintNames { get { return map.document.blueprints; } }

        public override void Awake()
        {
            base.Awake();
            if (instance != this)
                return;
            map = new SaveCode<Xml.Map>(DATA_MAP);
            // Load fails on a missing or unreadable file and leaves an empty document, which Save
            // then writes out.
            if (!map.Load())
                map.Save();
        }

        /// <summary>
        /// Nowy level zaczyna sie bez zebranych rzeczy (SavePointData przywraca swoje)
        /// </summary>
        public void OnLevelWasLoaded(int level)
        {
            ResetCurrent();
        }

        /// <summary>
        /// null gdy level nie byl ukonczony
        /// </summary>
        public Level GetLevel(string name)
        {
            // Linear search by exact name; levels are added only by FinishLevel.
            return allLevelsFinish.Find(delegate(Level x)
            {
                return x.name == name;
            });
        }

        public void OnCollectCoins(int val)
        {
            currentCollectedCoins += val;
        }

        public void OnCollectGun(string name)
        {
            // A gun counts once per level however often it is collected.
            if (!currentCollectedWeapons.Contains(name))
                currentCollectedWeapons.Add(name);
        }

        /// <summary>
        /// Zapis ukonczonego levelu, monety i bronie przechodza do sklepu
        /// </summary>
        public void FinishLevel()
        {
            // A replayed level reuses its record, so its blueprint count grows and its weapon is
            // replaced rather than duplicated.
            string levelName = FxLoaderView.currentLevelName;
            Level level = GetLevel(levelName);
            if (level == null)
            {
                level = new Level();
                level.name = levelName;
                allLevelsFinish.Add(level);
            }

            // Blueprints already in the global name list are skipped. The first new one creates
            // the level's entry and sets its type, which later ones leave unchanged. Example:
            // three picked up, one already known, no entry yet: the entry is created with
            // collected 2.
            foreach (BlueprintCollect blue in currentCollectedBlueprints)
            {
                if (allCollectBlueprintNames.Contains(blue.nameId))
                    continue;
                allCollectBlueprintNames.Add(blue.nameId);
                if (level.blueprint == null)
                {
                    level.blueprint = new Xml.Blueprint();
                    level.blueprint.type = blue.type;
                }
                level.blueprint.collected++;
            }

            // Only the first collected gun is recorded for the level; with none, weaponCollect is
            // null and the level keeps its earlier weapon.
            weaponCollect = null;
            if (currentCollectedWeapons.Count > 0)
            {
                weaponCollect = new Weapon();
                weaponCollect.name = currentCollectedWeapons[0];
                level.weapon = weaponCollect;
            }
            coinsCollect = currentCollectedCoins;

            // The shop receives the coin total and every collected gun, not only the first, and is
            // saved before the current fields are reset.
            ShopManager shop = SingleDontDestroy<ShopManager>.instance;
            shop.OnAddedCoins(currentCollectedCoins);
            foreach (string gun in currentCollectedWeapons)
                shop.SaveCollectedsGuns(gun);
            shop.Save();

            // coinsCollect and weaponCollect were copied above, so they survive this reset as the
            // finished level's result.
            ResetCurrent();
            map.Save();
        }

        // nowe listy: SavePointData trzyma stare
        private void ResetCurrent()
        {
            currentCollectedCoins = 0;
            currentCollectedWeapons = new List<string>();
            currentCollectedBlueprints = new List<BlueprintCollect>();
        }
    }
}
