/*
 * Each time this component is enabled, it removes one owned gun of the configured type from the
 * shop and saves the shop file when a gun was removed.
 */
using Calretro.Game.Singleton;
using Calretro.Game.Units.Player.Guns;
using UnityEngine;

namespace Calretro.Game.SaveDatas.Shop
{
    public class ShopRemoveGun : MonoBehaviour
    {
        [Tooltip("Bron ktora chcemy usunac - z kupionych")]
        public GunsList gun;

        public void OnEnable()
        {
            // Runs on every enable, so enabling the object twice removes up to two guns of this
            // type.
            if (SingleDontDestroy<ShopManager>.instance.RemoveGun(gun))
            {
                SingleDontDestroy<ShopManager>.instance.Save();
            }
        }
    }
}
