/*
 * Wraps the grenade counter panel. Build looks up the panel by the given name or the default,
 * falls back to a second name, and needs a grenade points strip under it, returning null
 * otherwise. SetCount lights that many points and toggles the panel's show flag.
 */
using UnityEngine;

namespace Calretro.Game.Gui.GameGUI.Grenades
{
    class UIGrenade
    {
        static readonly string NAME = "UI_Grenade";
        static readonly string NAME_SECOND = "UICO_Granade";

        GameObject ui;
        Animator uiAnims;

        UIGrenadePoints points;

        //=============================================================

        public static UIGrenade Build(Transform root, string name = null)
        {
            Transform panel = root.Find(name == null ? NAME : name);
            if (panel == null) panel = root.Find(NAME_SECOND);
            if (panel == null) return null;

            UIGrenadePoints grenadePoints = UIGrenadePoints.Build(panel);
            if (grenadePoints == null) return null;


            UIGrenade ret = new UIGrenade();
            ret.ui = panel.gameObject;
            ret.uiAnims = ret.ui.GetComponent<Animator>();
            ret.points = grenadePoints;

            return ret;
        }


        public void SetCount(int val)
        {
            points.pointsCount = val;
            if (points.pointsCount > 0) SetAnimBool(true); 
            else SetAnimBool(false);
        }

        /// <summary>
        /// Sets only the first Animator parameter named isFuel or show, so the panel works with
        /// either controller; with neither, no flag is set.
        /// </summary>
        private void SetAnimBool(bool val)
        {
            foreach(var p in uiAnims.parameters)
            {
                if(p.name == "isFuel" || p.name == "show")
                {
                    uiAnims.SetBool(p.name, val);
                    break;
                }
            }
            
        }
    }
}
