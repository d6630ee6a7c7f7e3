using UnityEngine;

namespace Calretro.Game.Gui
{
    class UIGrenadePoints
    {
        static readonly string FUEL_POINTS = "_granade";
        static readonly string FUEL_POINTS_SECOND_NAME = "_granades";

        GameObject[] points;
        int _pointsCount = 0;

        //=============================================================

        public int pointsCount
        {
            get { return _pointsCount; }
            set
            {
                _pointsCount = value;

                int i = 0;
                for (; i < _pointsCount; i++)
                {
                    if(points[i] != null) points[i].SetActive(true);
                }
                for (; i < points.Length; i++)
                {
                    if (points[i] != null) points[i].SetActive(false);
                }
            }
        }

        //=============================================================


        public static UIGrenadePoints Build(Transform root)
        {
            Transform fuel = root.Find(FUEL_POINTS);
            if (fuel == null) fuel = root.Find(FUEL_POINTS_SECOND_NAME);
            if (fuel == null) return null;

            if (fuel.childCount < 10) return null;
            GameObject[] fuelPoints = new GameObject[15];

            Transform fuel_f;
            for (int i = 1, max = Mathf.Min(fuel.childCount, fuelPoints.Length); i <= max; i++)
            {
                fuel_f = fuel.Find("f" + i);

                if (fuel_f == null) fuel_f = fuel.Find("" + i);
                if (fuel_f != null) fuelPoints[i - 1] = fuel_f.gameObject;
            }
                

            return new UIGrenadePoints() { points = fuelPoints };
        }

        //=============================================================


    }
}
