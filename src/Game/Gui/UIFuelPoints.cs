/*
 * Holds ten fuel point objects under a _fuel child and shows the first FuelCount of them.
 */
using UnityEngine;

namespace Calretro.Game.Gui
{
    class UIFuelPoints
    {
        static readonly string FUEL_POINTS = "_fuel";

        GameObject[] points;
        int _fuelCount = 0;

        //=============================================================

        public int FuelCount
        {
            get { return _fuelCount; }
            set
            {
                _fuelCount = value;

                int i = 0;
                // Example: a count of 3 turns f1 to f3 on and f4 to f10 off. Zero or a negative
                // count turns all of them off, and a count above ten runs past the array and
                // throws.
                for (; i < _fuelCount; i++) points[i].SetActive(true);
                for (; i < points.Length; i++) points[i].SetActive(false);
            }
        }

        //=============================================================


        public static UIFuelPoints Build(Transform root)
        {
            Transform fuel = root.Find(FUEL_POINTS);
            if (!fuel) return null;

            // Since at least ten children are required, max is always 10, so exactly f1 to f10 are
            // read. Each must exist, or .gameObject on a null Find result throws.
            if (fuel.childCount < 10) return null;
            GameObject[] fuelPoints = new GameObject[10];

            for (int i = 1, max = Mathf.Min(fuel.childCount, fuelPoints.Length); i <= max; i++)
                fuelPoints[i - 1] = fuel.Find("f" + i).gameObject;

            return new UIFuelPoints() { points = fuelPoints };
        }

        //=============================================================


    }
}
