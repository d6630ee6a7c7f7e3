/*
 * Marks a placed gun pickup as collected on the map when it is taken. It also hides the pickup at
 * start when the shop already checks that gun, and both steps use the gun enum's name string.
 */
using UnityEngine;
using Calretro.Game.Guns;
using Calretro.Game.Camera;
using Calretro.Game.Units.Boxs;
using Calretro.Game.Sound;
using Calretro.Game.SaveDatas.Map;
using Calretro.Game.SaveDatas.Shop;

namespace Calretro.Game.Units.Player.Guns
{
    public class FirstAddGun : MonoBehaviour
    {
        public void OnTake(ThrowedGun gun)
        {
			MapManager.instance.OnCollectGun(gun.throwedGun.ToString());
            gameObject.SetActive(false);
        }

		public void Start()
		{
			if (ShopManager.instance.IsCheckGun(GetComponent<ThrowedGun>().throwedGun.ToString()))
			{
				gameObject.SetActive(false);
			}
		}
    }
}
