/*
 * Save tests drive a level through World.Restart, which keeps the saved-data folder, to check that
 * map, shop and checkpoint data persist and that a missing or malformed save file does not load.
 */
using Calretro.Game.SaveDatas;
using Calretro.Game.Camera;
using Calretro.Game.SaveDatas.Map;
using Calretro.Game.SaveDatas.SavePoint;
using Calretro.Game.SaveDatas.Shop;
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Calretro.Tests
{
    public class SaveTests
    {
        [Fact]
        public void AFinishedLevelHandsItsCoinsAndGunToTheShopAndUnlocksTheNextInThePicker()
        {
            World.Menu();
            Engine.LoadScene("level_1");
            Engine.Frames(2);
            var map = MapManager.instance;
            // Seven coins and the uzi are collected before the level ends, so the shop totals
            // below must equal exactly these.
            map.OnCollectCoins(7);
            map.OnCollectGun("uzi");
            map.FinishLevel();
            // Finishing a second time must not hand the coins over again: the total stays 7, not
            // 14.
            map.FinishLevel();
            Assert.Equal(7, ShopManager.instance.allCollectedCoints);
            Assert.Contains("uzi", ShopManager.instance.allCollectedGuns);

            World.Restart();
            Assert.Equal(7, ShopManager.instance.allCollectedCoints);
            Assert.Equal("uzi", MapManager.instance.GetLevel("level_1").weapon.name);
            // Level 2 was never played, so the map holds no record of it, though its picker button
            // is unlocked.
            Assert.Null(MapManager.instance.GetLevel("level_2"));
            Assert.True(World.Find<Button>("Canvas/Levels/Panel/Zone1/buttons/level2").interactable);
        }

        [Fact]
        public void AMissingOrBrokenSaveDoesNotLoad()
        {
            World.Fresh();
            var saver = new SaveCode<Calretro.Game.SaveDatas.Map.Xml.Map>("/Data/test.xml");
            Assert.False(saver.Load());
            Directory.CreateDirectory(Application.persistentDataPath + "/Data");
            // The file goes where the loader looks, the persistent data path plus the saver's
            // path, with XML that breaks off mid-tag.
            File.WriteAllText(Application.persistentDataPath + "/Data/test.xml", "<map><broken");
            Assert.False(saver.Load());
            Assert.NotNull(saver.document);
        }

        [Fact]
        public void ACheckpointAsksAboutABackgroundBeforeAndAfterItIsSaved()
        {
            World.Menu();
            Engine.LoadScene("level_1");
            Engine.RunSeconds(1.2f);
            World.Put(Object.FindObjectOfType<Calretro.Game.Units.Player.Guy>(), 31.5f);
            var bg = World.Find<BgMove>("bg_far");
            // At 31.5 the checkpoint is reached but not yet saved; 1.5 seconds later the lock is
            // in place.
            Assert.False(SavePointData.instance.IsLockBgForWrite(bg));
            Engine.RunSeconds(1.5f);
            Assert.True(SavePointData.instance.IsLockBgForWrite(bg));
        }
    }
}
