/*
 * Wraps a fuel gauge panel found by name under a root. Build returns null unless both the panel
 * and its ten fuel points exist, and SetFuelCount lights that many points while driving the panel
 * Animator's isFuel flag.
 */
using UnityEngine;

namespace Calretro.Game.Gui.GameGUI.Fuel
{
    class UIFuel
    {
        static readonly string NAME = "UI_Fuel";


        GameObject ui;
        Animator uiAnims;

        UIFuelPoints fuelPoints;

        //=============================================================

        public static UIFuel Build(Transform root, string name = null)
        {
            Transform panel = root.Find(name == null ? NAME : name);
            if (panel == null) return null;

            UIFuelPoints fuelPoints = UIFuelPoints.Build(panel);
            if (fuelPoints == null) return null;


            UIFuel ret = new UIFuel();
            ret.ui = panel.gameObject;
            ret.uiAnims = ret.ui.GetComponent<Animator>();
            ret.fuelPoints = fuelPoints;

            return ret;
        }


        public void SetFuelCount(int val)
        {
            fuelPoints.FuelCount = val;
            // isFuel follows the stored count, so any count of zero or less turns it off.
            if (fuelPoints.FuelCount > 0) uiAnims.SetBool("isFuel", true);
            else uiAnims.SetBool("isFuel", false);
        }
    }
}
