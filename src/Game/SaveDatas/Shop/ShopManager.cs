/*
 * Manages the player's persistent shop state: owned guns, active weapon slots, total coins, bought
 * furnishings and added schemas, all held in one Xml.Shop document read and written through
 * SaveCode. Start loads the file; a missing or unreadable file is replaced with defaults (coins 0,
 * guns heavy and uzi) and saved at once. The add and remove methods change only the in-memory
 * document, so callers such as ShopRemoveGun call Save afterwards to persist the change. Most
 * query methods assume the document is loaded, so they should not run before Start.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.Xml.Serialization;
using Calretro.Game.SaveDatas.Furnshing.Xml;
using Calretro.Game.SaveDatas.Shema.Xml;
using Calretro.Game.SaveDatas.Shop.Xml;
using Calretro.Game.Singleton;
using Calretro.Game.Units.Player.Guns;
using UnityEngine;

namespace Calretro.Game.SaveDatas.Shop
{
    /// <summary>
    /// Obsluga sklepu broni
    /// </summary>
    public class ShopManager : SingleDontDestroy<ShopManager>
    {
        /// <summary>
        /// Declared here but not used by any method in this class.
        /// </summary>
        public delegate void ActionEvent();
        /// <summary>
        /// Mapa zapisu postepow
        /// </summary>
        private static readonly string DATA_MAP = "/Data/shop.xml";

        /// <summary>
        /// Passed to SaveCode as its second argument when the shop file is opened in LoadShopMap.
        /// </summary>
        public bool viewLogInStart;

        /// <summary>
        /// Dokument xml
        /// </summary>
        private SaveCode<Xml.Shop> shop;

        /// <summary>
        /// Wszystkie zebrane bronie
        /// </summary>
        public List<Gun> allGuns
        {
            get
            {
                // The document-backed properties return null or 0 until LoadShopMap has run.
                if (shop != null && shop.document != null && shop.document.weapons != null)
                    return shop.document.weapons.guns;
                return null;
            }
        }

        /// <summary>
        /// Wybrane bronie gracza jako kolekcja obsługująca podmianę i zastępsca poinerów do broni w grze
        /// </summary>
        public LinkedList<int> activeWeapons
        {
            get
            {
                if (shop != null && shop.document != null && shop.document.weapons != null)
                    return shop.document.weapons.actives;
                return null;
            }
        }

        /// <summary>
        /// Wszystkie zebrane monety
        /// </summary>
        public int allCollectedCoints
        {
            get
            {
                if (shop != null && shop.document != null)
                    return shop.document.allCoins;
                return 0;
            }
        }

        /// <summary>
        /// Ilosc unikalny broni gracza
        /// </summary>
        public List<string> allCollectedGuns
        {
            get
            {
                List<string> result = new List<string>();
                // Unlike the properties above, this reads the document without guarding, so it
                // needs a loaded shop with a weapons list.
                foreach (Gun gun in shop.document.weapons.guns)
                {
                    result.Add(gun.name);
                }
                return result;
            }
        }

        /// <summary>
        /// Wywoluje sie podczas dodania monety
        /// </summary>
        /// <param name="val"></param>
        public void OnAddedCoins(int val)
        {
            // Only changes the in-memory total; the file is updated on the next Save.
            this.shop.document.allCoins += val;
        }


        public void OnAddGun(GunsList gun)
        {
            // Adding and removing both lock the same list object. No duplicate check here: adding
            // a gun already owned gives a second entry, unlike SaveCollectedsGuns.
            lock(this.shop.document.weapons.guns)
            {
                this.shop.document.weapons.guns.Add(Gun.MakeNewGun((int)gun));
            }
        }

        public bool RemoveGun(GunsList gun, GameObject gObject = null)
        {
            lock (this.shop.document.weapons.guns)
            {
                Gun findedGun = this.shop.document.weapons.guns.Find(delegate(Gun x)
                {
                    // Matches by the enum member's name, so entries must be stored under that
                    // exact string.
                    return x.name == gun.ToString();
                });
                if (findedGun != null)
                {
                    // Only the first matching entry is removed; with duplicates, one call removes
                    // one gun.
                    if (shop.document.weapons.guns.Remove(findedGun))
                    {
                        // The given object is destroyed only when a gun was actually removed.
                        if (gObject != null)
                        {
                            UnityEngine.Object.Destroy(gObject);
                        }
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Wywoluje sie podczas dodania unit-ki do lokacji
        /// </summary>
        public void OnAddedFurnshingUnit(FurnUnit unit)
        {
            // The furnishing list is created on first use, because default data does not include
            // one.
            if (this.shop.document.furnshings == null)
            {
                this.shop.document.furnshings = new Furnshing.Xml.Furnshings();
                this.shop.document.furnshings.units = new List<FurnUnit>();
            }
            this.shop.document.furnshings.units.Add(unit);
        }

        /// <summary>
        /// Dodanie ukalda do danej lockacji
        /// </summary>
        public void OnAddedShema(ShemaUnit unit, GunsList finalGun, FurnUnit finalFurn)
        {
            // The schema list is created on first use as well.
            if (this.shop.document.shema == null){
                this.shop.document.shema = new Shema.Xml.Shema();
                this.shop.document.shema.units = new List<ShemaUnit>();
            }

            this.shop.document.shema.units.Add(unit);
            // Every added schema also grants one reward: a gun when finalUnit is gun, otherwise
            // the given furnishing unit.
            if(unit.finalUnit == ShemaUnit.FinalType.gun)
            {
                OnAddGun(finalGun);
            }
            else
            {
                OnAddedFurnshingUnit(finalFurn);
            }
        }

        public void Start()
        {
            LoadShopMap();
        }

        /// <summary>
        /// Wczytywanie mapy shopu z pliku
        /// </summary>
        /// <returns></returns>
        public Xml.Shop LoadShopMap()
        {
            // A new SaveCode replaces the old one on each call, so any unsaved changes in memory
            // are lost.
            shop = new SaveCode<Xml.Shop>(DATA_MAP, viewLogInStart);
            if (!shop.Load())
            {
                // A failed load is treated as a first run: defaults are built and written to disk
                // at once.
                MakeDefaultData();
                shop.Save();
            }
            return shop != null ? shop.document : null;
        }

        /// <summary>
        /// Czy dana bron jest juz kupiona
        /// </summary>
        public bool IsCheckGun(string name)
        {
            Gun gun = this.shop.document.weapons.guns.Find(delegate(Gun x)
            {
                return x.name == name;
            });
            return gun != null;
        }

        /// <summary>
        /// Zapisanie broni
        /// </summary>
        /// <param name="name"></param>
        public void SaveCollectedsGuns(string name)
        {
            Gun curGun = this.shop.document.weapons.guns.Find(delegate(Gun x)
            {
                return x.name == name;
            });
            // Adds a gun only when no gun with that name is owned yet, so calling it twice with
            // one name keeps one entry.
            if (curGun == null)
            {
                this.shop.document.weapons.guns.Add(Gun.MakeNewGun(name));
            }
        }

        /// <summary>
        /// Save data
        /// </summary>
        public void Save()
        {
            this.shop.Save();
        }

        /// <summary>
        /// Obsluga ulepszonego itemka przez sklep
        /// </summary>
        /// <param name="name"></param>
        /// <param name="orginal"></param>
        /// <returns></returns>
        public GameObject FindFurnishingUnit(string name, GameObject orginal)
        {
            if (shop.document.furnshings != null)
            {
                foreach (FurnUnit unit in shop.document.furnshings.units)
                {
                    if (unit.name == name)
                    {
                        // The copy is made only when a bought furnishing has this name; the name
                        // is bracketed, for example "Chair" becomes "[Chair]".
                        GameObject gObj = GameObject.Instantiate<GameObject>(orginal);
                        gObj.name = string.Format("[{0}]", orginal.name);
                        return gObj;
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Czy dany furnshing jest kupiony
        /// </summary>
        public bool IsFurnishing(string name)
        {
            if (shop != null && shop.document != null && shop.document.furnshings != null)
            {
                foreach (FurnUnit unit in shop.document.furnshings.units)
                {
                    if (unit.name == name)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Fabryka uzupelnienia podstawowych listow domyslnych wartosci
        /// </summary>
        /// <returns></returns>
        private void MakeDefaultData()
        {
            Xml.Shop resultShop = new Xml.Shop();
            resultShop.allCoins = 0;
            resultShop.weapons = new Weapons();
            resultShop.weapons.guns = new List<Gun>();
            // A new shop starts with two guns, heavy and uzi, and no furnishings or schemas.
            resultShop.weapons.guns.Add(Gun.MakeNewGun(GunsList.heavy.ToString()));
            resultShop.weapons.guns.Add(Gun.MakeNewGun(GunsList.uzi.ToString()));
            shop.document = resultShop;
        }

        /// <summary>
        /// Czy gun jest do ogarnienia
        /// </summary>
        /// <param name="gun"></param>
        /// <returns></returns>
        public bool IsGunAdded(GunsList gun)
        {
            // The name comes from Gun.GunNameById, and the lookup goes through the singleton
            // instance rather than this object.
            string gunName = Gun.GunNameById((int)gun);
            Gun mineGun = SingleDontDestroy<ShopManager>.instance.allGuns.Find(delegate(Gun x)
            {
                return x.name == gunName;
            });
            return mineGun != null;
        }

        /// <summary>
        /// Czy furnshing jest do ogarnienia
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        public bool IsFurnishingAdded(string name)
        {
            if (shop.document.furnshings != null && shop.document.furnshings.units != null)
            {
                FurnUnit fur = shop.document.furnshings.units.Find(delegate(FurnUnit x)
                {
                    return x.name == name;
                });
                return (fur != null);
            }
            return false;
        }

        /// <summary>
        /// Sparawdzanie czy unit jest ogarnety w sheme
        /// </summary>
        public bool IsShemaAdded(ShemaUnit unit)
        {
            if (shop == null || shop.document == null || shop.document.shema == null || shop.document.shema.units == null)
            {
                return false;
            }

            ShemaUnit unitFinded = shop.document.shema.units.Find(delegate(ShemaUnit x)
            {
                // A schema counts as added when an entry with the same level name and blueprint
                // type exists; count and finalUnit are not compared.
                return x.levelName == unit.levelName && x.type == unit.type;
            });
            return unitFinded != null;
        }
    }
}
