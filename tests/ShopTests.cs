// The store house reached from the main menu: the reward ad, the shop and the achievements of a visit.
using Calretro.Example;
using Calretro.Game.Gui.Shop;
using Calretro.Game.SaveDatas.Achieve;
using Calretro.Game.SaveDatas.Shop;
using Calretro.Game.SteamAchievements;
using Calretro.Game.Units.Player;
using Calretro.Game.Units.Player.Guns;
using Steamworks;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Achieve = Calretro.Game.SteamAchievements.SteamAchieveManager.AchieveNames;

using static Calretro.Tests.World;

namespace Calretro.Tests
{
    public class ShopTests : System.IDisposable
    {
        /// <summary>
        /// xUnit disposes the class after each test, so every test also fails if the engine logged
        /// any error while it ran.
        /// </summary>
        public void Dispose() { Assert.Empty(Engine.Errors); }

        // "Store house" in the main menu, with the coins the shop holds.
        static Guy Store(int coins = 0)
        {
            World.Menu();
            // Coins are added in the menu, before entering, so the shop already holds them when
            // the store scene starts.
            ShopManager.instance.OnAddedCoins(coins);
            Enter();
            return Object.FindObjectOfType<Guy>();
        }

        static void Enter()
        {
            World.Find<Button>("ButtonStore").OnSubmit(null);
            // The wait for the store scene is bounded at 300, and the test fails if the scene
            // never loads within it.
            Assert.True(Engine.RunUntil(() => Application.loadedLevelName == Scenes.StoreHouseScene, 300));
            Engine.RunSeconds(1);
        }

        static Guy OpenShop(Guy guy)
        {
            // 2.5 is the shop counter, where up opens the shop; the walk-out check below measures
            // distance from the same spot.
            Put(guy, 2.5f);
            Tap(KeyCode.UpArrow);
            Assert.True(UIShopManager.instance.IsOpen);
            return guy;
        }

        static bool Shown(string item, string part)
        {
            // Each shop item has named children such as buy, got_it and image_OFF, switched on or
            // off to show its state.
            return GameObject.Find(item).transform.Find(part).gameObject.activeSelf;
        }

        [Fact]
        public void AnAdsCoinBuysALaserThatIsSavedAndThePlayerWalksOut()
        {
            var guy = Store();
            // Up at -2 claims the reward ad, which must leave 25 coins; moving to 1 steps away
            // before the shop is opened.
            Put(guy, -2);
            Tap(KeyCode.UpArrow);
            Put(guy, 1);
            Assert.Equal(25, ShopManager.instance.allCollectedCoints);

            OpenShop(guy);
            // One step right selects the laser; buying takes 25 down to 5, so the laser costs 20,
            // and both the saved total and the counter text must show it.
            Tap(KeyCode.RightArrow);
            Tap(KeyCode.Z);
            Assert.Equal(5, ShopManager.instance.allCollectedCoints);
            Assert.Equal("5", World.Find<Text>("Cash_Counter").text);
            Assert.True(ShopManager.instance.IsGunAdded(GunsList.SH_laser));
            Assert.True(Shown("laser", "got_it") && !Shown("laser", "buy"));

            World.Find<Button>("button_exit").OnSubmit(null);
            Assert.True(Engine.RunUntil(() => !UIShopManager.instance.IsOpen, 100));
            // After exit the player must be idle and more than 1.5 from the counter, that is,
            // walked out of the shop.
            Assert.True(Mathf.Abs(guy.transform.position.x - 2.5f) > 1.5f && guy.isIdle);

            World.Restart();
            Assert.True(ShopManager.instance.IsGunAdded(GunsList.SH_laser));
            Assert.Equal(5, ShopManager.instance.allCollectedCoints);
        }

        [Fact]
        public void ACornerFoundUnlocksOnceIsKeptShownAndLeadsToTheExplorersAchievement()
        {
            var guy = Store();
            int shown = 0;
            // Counts every achievement the manager sets, so a repeated unlock would show as an
            // extra count.
            SteamAchieveManager.instance.evtSetAchievement += n => shown++;
            Put(guy, -5.5f);
            Assert.Equal(1, shown);
            Assert.True(GameObject.Find("HGNothingInteresting").activeSelf);
            Put(guy, 0);
            // Stepping away and back to the corner must not unlock it again; the count stays at 1.
            Put(guy, -5.5f);
            Engine.RunSeconds(2.5f);
            Assert.Equal(1, shown);
            // GameObject.Find returns only active objects, so after 2.5 seconds the notice is
            // hidden or gone, while the achievement is kept locally and on Steam.
            Assert.Null(GameObject.Find("HGNothingInteresting"));
            Assert.True(AchieveLocal.instance.IsAchievementExist("HGNothingInteresting"));
            SteamUserStats.GetAchievement(SteamAchieveManager.GetId(Achieve.HGNothingInteresting), out bool onSteam);
            Assert.True(onSteam);

            Engine.LoadScene("menu_main");
            Engine.Frames(2);
            Enter();
            // Entering the store again is what grants the explorer achievement, the second one
            // counted.
            Assert.Equal(2, shown);
            Assert.True(SteamAchieveManager.instance.IsAchieve(Achieve.HGWallerExplorer));
        }

        [Fact]
        public void WithoutEnoughCoinsNothingIsBought()
        {
            // With 30 coins the first item, the minigun, is out of reach, while the laser one step
            // right, at 20, leaves 10.
            var guy = OpenShop(Store(30));
            Tap(KeyCode.Z);
            Assert.Equal(30, ShopManager.instance.allCollectedCoints);
            Assert.False(ShopManager.instance.IsGunAdded(GunsList.mini));
            Assert.True(Shown("minigun", "image_OFF") && !Shown("minigun", "got_it"));
            Tap(KeyCode.RightArrow);
            Tap(KeyCode.Z);
            Assert.Equal(10, ShopManager.instance.allCollectedCoints);
        }

        [Fact]
        public void AnOwnedItemShowsOwnedAndIsNotSoldAgain()
        {
            World.Menu();
            ShopManager.instance.OnAddGun(GunsList.SH_laser);
            ShopManager.instance.OnAddedCoins(50);
            Enter();
            OpenShop(Object.FindObjectOfType<Guy>());
            Tap(KeyCode.RightArrow);
            Assert.True(Shown("laser", "got_it") && !Shown("laser", "buy"));
            // Z on an owned item must neither take coins nor add a second laser to the gun list.
            Tap(KeyCode.Z);
            Engine.RunSeconds(1);
            Assert.Equal(50, ShopManager.instance.allCollectedCoints);
            Assert.Single(ShopManager.instance.allGuns.FindAll(g => g.name == "SH_laser"));
            Tap(KeyCode.DownArrow);
            Tap(KeyCode.Z);
            // The trophy costs 15 (50 to 35); it is marked bought at once, but its furnishing
            // shows only after about two seconds.
            Assert.Equal(35, ShopManager.instance.allCollectedCoints);
            Assert.True(ShopManager.instance.IsFurnishingAdded("trophy"));
            Engine.RunSeconds(2.1f);
            Assert.True(GameObject.Find("furnishings").transform.Find("trophy").gameObject.activeSelf);
        }
    }
}
