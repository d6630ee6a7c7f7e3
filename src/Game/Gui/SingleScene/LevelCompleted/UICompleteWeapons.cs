/*
 * Reveals the collected weapon on level completion by raising weapon_show on this object's own
 * Animator and enabling the child named after the weapon; HideResult lowers the flag.
 */
using Calretro.Game.Fx;
using Calretro.Game.SaveDatas.Map;
using Calretro.Game.SaveDatas.Map.Xml;
using Calretro.Game.Singleton;
using Calretro.Game.State;
using UnityEngine;
using UnityEngine.UI;

namespace Calretro.Game.Gui.SingleScene.LevelCompleted
{
    public class UICompleteWeapons : IUIComplete
    {
        Animator anime;

        //=======================================================

        public override void Start()
        {
            base.Start();
            anime = GetComponent<Animator>();
        }

        public override void ShowResult()
        {
            Weapon weapon = MapManager.instance.weaponCollect;
            if (weapon != null)
            {
                anime.SetBool("weapon_show", true);
                // A child with the weapon's exact name must exist; Find returns null otherwise,
                // and this line throws.
                transform.Find(weapon.name).gameObject.SetActive(true);
            }
        }

        public override void HideResult()
        {
            anime.SetBool("weapon_show", false);
        }
    }
}
