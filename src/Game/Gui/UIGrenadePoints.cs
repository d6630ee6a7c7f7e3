/*
 * Holds up to fifteen grenade point objects under a _granade or _granades child and shows the
 * first pointsCount of them, skipping slots with no object.
 */
using UnityEngine;

namespace Calretro.Game.Gui
{
    class UIGrenadePoints
    {
        static readonly string GRENADE_POINTS = "_granade";
        static readonly string GRENADE_POINTS_SECOND_NAME = "_granades";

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
                // Null checks let the strip have fewer objects than slots; a count above 15 still
                // throws once i reaches the array length.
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
            Transform grenades = root.Find(GRENADE_POINTS);
            if (grenades == null) grenades = root.Find(GRENADE_POINTS_SECOND_NAME);
            if (grenades == null) return null;

            // At least ten children are required, and up to fifteen are read; with 12 children,
            // slots 0 to 11 may fill while 12 to 14 stay null.
            if (grenades.childCount < 10) return null;
            GameObject[] grenadePoints = new GameObject[15];

            Transform point;
            for (int i = 1, max = Mathf.Min(grenades.childCount, grenadePoints.Length); i <= max; i++)
            {
                point = grenades.Find("f" + i);

                // Each point is looked up as fN first and then by the bare number; a point found
                // under neither name leaves its slot null.
                if (point == null) point = grenades.Find("" + i);
                if (point != null) grenadePoints[i - 1] = point.gameObject;
            }
                

            return new UIGrenadePoints() { points = grenadePoints };
        }

        //=============================================================


    }
}
