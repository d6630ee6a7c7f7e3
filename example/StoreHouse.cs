// The store house: the main menu's "Store" loads it. The player, a reward-ad terminal whose reward is a coin for the
// shop, the shop counter with its screen (weapons, furnishings, schematics), a bin for unwanted guns, the bought
// furnishings on show, the achievement checks of a visit and a corner to find, the achievement pop-up, an uzi to take
// (and throw into the bin), a lever that returns the heavy gun to the shop (off the bought guns), and the way out to the menu.
// x: -6 wall, -5.5 corner, -2 ad terminal, 0 start, 1 rewarded coin, 2.5 shop counter, 5 uzi, 8 bin, 10.5 lever,
// 13 exit, 14 wall.
using System.Collections.Generic;
using System.Linq;
using Calretro.Game;
using Calretro.Game.Adverts;
using Calretro.Game.AchievementsUse;
using Calretro.Game.AchievementsUse.UI;
using Calretro.Game.Fx;
using Calretro.Game.Gui.Shop;
using Calretro.Game.Gui.Shop.Buy;
using Calretro.Game.SaveDatas.Furnshing.Xml;
using Calretro.Game.SaveDatas.Shema.Xml;
using Calretro.Game.SaveDatas.Shop;
using Calretro.Game.Units.CollectGift;
using Calretro.Game.Units.Player.Guns;
using Calretro.Game.Units.Teleports;
using UnityEngine;
using UnityEngine.UI;
using Achieve = Calretro.Game.SteamAchievements.SteamAchieveManager.AchieveNames;
using BlueprintType = Calretro.Game.SaveDatas.Map.Xml.Blueprint.Type;

namespace Calretro.Example
{
    public static partial class Scenes
    {
        public const string StoreHouseScene = "store_house";
        const string RewardTag = "reward_unit";

        // The ad manager's editor values (menu_main): the tag of the terminal that shows an ad is ready, and the
        // reward, a coin for the shop put beside the terminal.
        static void StoreHouseAds()
        {
            var admob = Object.FindObjectsOfType<AdvertAdmob>().Last(); // the one just built
            admob.rewardActivUntTag = RewardTag;
            var held = Obj("prefabs", admob.transform);
            held.SetActive(false);
            var coin = Obj("coin_reward", held.transform, typeof(SpriteRenderer), typeof(CoinShopGift)).GetComponent<CoinShopGift>();
            coin.value = new CoinGift.CoinValue { from = 25, to = 25 };
            coin.radius = 0.5f;
            admob.rewardedObjects = new List<AdvertAdmob.RewardedObject> { new AdvertAdmob.RewardedObject { unit = coin.gameObject, position = new Vector3(1, 0.5f, 0), rotation = Quaternion.identity } };
        }

        static void StoreHouse()
        {
            FadeStart();
            Stage();

            Block("ground", new Vector2(4, -0.5f), new Vector2(22, 1));
            Block("wall_left", new Vector2(-6.5f, 5), new Vector2(1, 10));
            Block("wall_right", new Vector2(14.5f, 5), new Vector2(1, 10));
            Player("Guy", new Vector2(0, 0.6f));

            var terminal = Obj("reward_terminal", null, typeof(AdmobActiveReward));
            terminal.tag = RewardTag;
            terminal.transform.position = new Vector2(-2, 0.5f);
            terminal.GetComponent<AdmobActiveReward>().trigger = new TeleBetweenPoints.Trigger { size = new Vector2(1.5f, 2) };
            Obj("unit", terminal.transform, typeof(SpriteRenderer)).SetActive(false);

            var bin = Obj("bin", null, typeof(ShopRemoveGunDetected)).GetComponent<ShopRemoveGunDetected>();
            bin.transform.position = new Vector2(8, 0.5f);
            bin.sizeArea = new Vector2(1.5f, 1.5f);
            FloorGun(GunsList.uzi, new Vector2(5, 0.15f));
            // Up at the lever turns on the heavy gun's return: it leaves the bought guns.
            var giveBack = Off("give_back_heavy", 10.5f, 0.5f, typeof(ShopRemoveGun));
            giveBack.GetComponent<ShopRemoveGun>().gun = GunsList.heavy;
            Trigger<FxTriggerGuy>("lever", 10.5f, Turn(giveBack, true)).activeWhenPressUp = true;
            var shown = Obj("furnishings", null, typeof(FxFurnishingShow)).transform;
            Obj("trophy", shown, typeof(SpriteRenderer)).SetActive(false);

            var checks = Obj("achievements", null).transform;
            Obj("first_key", checks, typeof(AchieveFirstKey)).GetComponent<AchieveFirstKey>().achievement = Achieve.HGUnboxing;
            var keys = Obj("all_keys", checks, typeof(AchieveAllKeys)).GetComponent<AchieveAllKeys>();
            keys.achievement = Achieve.HGEmptyBoxes;
            var newGun = Obj("new_gun", checks, typeof(AchieveTakeNewGun)).GetComponent<AchieveTakeNewGun>();
            newGun.achievement = Achieve.SimlHotGuns;
            newGun.basicGuns = new[] { "heavy", "uzi" };
            var allGuns = Obj("all_guns", checks, typeof(AchieveAllWeapons)).GetComponent<AchieveAllWeapons>();
            allGuns.achievement = Achieve.HGAmmore;
            allGuns.allGuns = new[] { "heavy", "uzi", "mini", "SH_laser", "plasma" };
            var corners = Obj("every_corner", checks, typeof(AchieveIKnowEveryCorner)).GetComponent<AchieveIKnowEveryCorner>();
            corners.achievement = Achieve.HGWallerExplorer;
            corners.cornersAchieve = new[] { Achieve.HGNothingInteresting };
            var corner = Obj("corner", checks, typeof(AchieveUserInArea)).GetComponent<AchieveUserInArea>();
            corner.transform.position = new Vector2(-5.5f, 0.5f);
            corner.area = new AchieveUserInArea.Area { size = new Vector2(1, 2) };
            corner.achievement = Achieve.HGNothingInteresting;

            var hud = Obj("HUD", null, typeof(RectTransform), typeof(Canvas)).transform;
            Hud(hud);
            var popup = Obj("AchieveUI", hud, typeof(RectTransform)).transform;
            foreach (var a in new[] { Achieve.HGUnboxing, Achieve.HGEmptyBoxes, Achieve.SimlHotGuns, Achieve.HGAmmore, Achieve.HGWallerExplorer, Achieve.HGNothingInteresting })
                Label(a.ToString(), popup, "Achievement: " + a).gameObject.SetActive(false);
            popup.gameObject.AddComponent<AchieveUI>();
            Shop(hud);
            LevelCamera();

            // The way out: the HUD fades and the menu is loaded.
            var exit = Obj("exit", null, typeof(TeleBetweenLevelsQuiet)).GetComponent<TeleBetweenLevelsQuiet>();
            exit.transform.position = new Vector2(13, 1);
            exit.area = new Vector2(1, 2);
            exit.fadeGuyDirect = Calretro.Game.Unit.UnitBase.SideDirect.right;
            exit.fade = hud.Find("FADE_start").GetComponent<Animator>();
        }

        // The counter the player walks up to, and the shop's screen on the HUD.
        static void Shop(Transform hud)
        {
            var counter = Obj("shop", null, typeof(ShopTrigger));
            counter.transform.position = new Vector2(2.5f, 0.5f);
            counter.GetComponent<ShopTrigger>().trigger = new TeleBetweenPoints.Trigger { size = new Vector2(2, 2) };

            var ui = Obj("UI_Shop", hud, typeof(RectTransform), typeof(Animator), typeof(UIShopManager));
            ui.GetComponent<Animator>().SetStateTable("UI_Shop_idle", ("show", true, "UI_Shop_show"), ("show", false, "UI_Shop_idle"));
            var main = Obj("Main", ui.transform, typeof(RectTransform)).transform;
            Label("Cash_Counter", main, "");
            ButtonWith("button_exit", main, "Exit").onClick.AddListener(ui.GetComponent<UIShopManager>().OnButtonExit);

            var category = Obj("Category", main, typeof(RectTransform), typeof(UIShopCategory)).transform;
            var names = new[] { CategoryType.weapons, CategoryType.furnishing, CategoryType.schematics };
            for (int i = 0; i < names.Length; i++)
                Label("c_" + i + "_" + names[i], category, names[i].ToString()).gameObject.SetActive(i == 0);
            Obj("arrow_up", category, typeof(RectTransform), typeof(Image));
            Obj("arrow_down", category, typeof(RectTransform), typeof(Image));

            var items = Obj("Items", main, typeof(RectTransform), typeof(UIShopItems)).transform;
            Obj("arrow_left", items, typeof(RectTransform), typeof(Image));
            Obj("arrow_right", items, typeof(RectTransform), typeof(Image));
            var units = Obj("units", items, typeof(RectTransform)).transform;
            // a category's items wake when it is first shown
            var weapons = Obj(names[0].ToString(), units, typeof(RectTransform)).transform;
            var furnishing = Obj(names[1].ToString(), units, typeof(RectTransform)).transform;
            var schematics = Obj(names[2].ToString(), units, typeof(RectTransform)).transform;
            foreach (Transform unit in units) unit.gameObject.SetActive(false);
            Buy<CurrentGunBuy>("minigun", weapons, 100).type = GunsList.mini;
            Buy<CurrentGunBuy>("laser", weapons, 20).type = GunsList.SH_laser;
            Buy<CurrentFurnshingBuy>("trophy", furnishing, 15).unit = new FurnUnit { name = "trophy" };
            var print = Buy<CurrentSchematicsBuy>("plasma_print", schematics, 10);
            print.shemaUnit = new ShemaUnit { levelName = "level_1", type = BlueprintType.first, count = 1, finalUnit = ShemaUnit.FinalType.gun };
            print.finalGun = GunsList.plasma;
        }

        // An item on the shop's screen: its pictures, price, "buy" and "got it" marks, and the one-time bought show.
        static T Buy<T>(string name, Transform unit, int price) where T : CurrentBuy
        {
            var go = Obj(name, unit, typeof(RectTransform));
            foreach (var part in new[] { "image_ON", "image_OFF", "got_it", "buy", "locked", "unlock_name" })
                Obj(part, go.transform, typeof(RectTransform), typeof(Image));
            var show = Obj("buy_showonce", go.transform, typeof(RectTransform), typeof(Animator)).GetComponent<Animator>();
            show.SetStateTable("Buy_show");
            show.AddTimedTransition("Buy_show", 1f, "End");
            Label("price", go.transform, "");
            var buy = go.AddComponent<T>();
            buy.price = price;
            return buy;
        }
    }
}
