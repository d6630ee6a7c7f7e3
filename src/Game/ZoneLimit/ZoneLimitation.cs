using System.Collections.Generic;
using UnityEngine;
using Calretro.Game.Unit;

namespace Calretro.Game.ZoneLimit
{
    /// <summary>
    /// Obsługa limitów i strefy przesunięcia kamery.
    /// </summary>
    public class ZoneLimitation : MonoBehaviour
    {
        /// <summary>
        /// Odpowiednia nazwa strefy w której zaczynasz lvl.
        /// </summary>
        public string startLimit;
        
        private List<LimitUnit> units;
        private DisplacementZone[] displacements;
        private DisplacementZone lastDisplacement;
        //sterowanie kamerą
        private Camera.CameraLookPlayer camLook;
        //strefa w której gracz bedzie "uwięziony"
        private LimitUnit currentLimitUnit;

        /// <summary>
        /// Ustaw pozycję strefy.
        /// </summary>
        public Vector2 positionLockZone
        {
            // Does nothing until Start or OnTeleport has chosen a current unit. Once one is set,
            // Clamp runs with a zero move against the new lock position.
            set
            {
                if (currentLimitUnit != null)
                {
                    currentLimitUnit.positionCameraLockZone = value;
                    currentLimitUnit.Clamp(Vector2.zero);
                }
            }
        }

        /// <summary>
        /// Rysowanie w edytorze.
        /// </summary>
        public void OnDrawGizmos()
        {
            // displacements is filled in Awake, so nothing is drawn in edit mode.
            if (Application.isPlaying && displacements != null)
            {
                Gizmos.color = new Color(0, 0.4f, 1 ,0.1f);

                foreach(DisplacementZone d in displacements)
                {
                    Gizmos.DrawCube(d.position, d.size);
                }
            }
        }

        /// <summary>
        /// wykonuje kiedy Guy przechodzi do innej strefy i zmienia ograniczenia.
        /// </summary>
        /// <param name="position">Pozycja na ktorej Guy ma sie pojawic po teleportacji.</param>
        /// <param name="limitName">Nazwa strefy.</param>
        public void OnTeleport(Vector2 position, string limitName)
        {
            // The first unit whose name equals limitName is used. If none matches, findLimit stays
            // null, the assignment below throws, and currentLimitUnit stays null, so Clamp passes
            // moves through unchanged.
            currentLimitUnit = null;
            LimitUnit findLimit = null;
            foreach (LimitUnit unit in units)
            {
                if (limitName == unit.name)
                {
                    findLimit = unit;
                    break;
                }
            }
            currentLimitUnit = findLimit;
            findLimit.positionCameraLockZone = position;

            PutCameraToUnitZone();
        }

        /// <summary>
        /// Wykorzystuje funkcję Awake()
        /// </summary>
        public void Awake()
        {
            units = GetUnits();
            displacements = GetDisplacements(units);
        }

        /// <summary>
        /// Wykorzystuje funkcję Start()
        /// </summary>
        public void Start()
        {
            // SetCameraLook must run before this, and Awake must already have filled units.
            SetLimitUnitToCameraMove();
        }

        /// <summary>
        /// Przypisz skrypt sterowania kameram
        /// </summary>
        /// <param name="cameraLook"></param>
        public void SetCameraLook(Camera.CameraLookPlayer cameraLook)
        {
            camLook = cameraLook;
        }

        /// <summary>
        /// Ustaw strefe gracza odpowiednio do pozycji.
        /// </summary>
        public void SetLimitUnitToCameraMove()
        {
            // 99999 is the starting best distance, so a unit farther than that is never chosen. If
            // none is chosen, PutCameraToUnitZone throws. Example: camera at (0,0) and a unit at
            // (10,0) with clampObiectFirstPosition (0,5) give a distance of about 11.18.
            float min = 99999, mag = 99999;
            LimitUnit limitUnit = null;
            foreach (LimitUnit lu in units)
            {
                 //blisko?? do startowego elementu
                mag = ((Vector2)camLook.transform.position - ((Vector2)lu.transform.position + lu.clampObiectFirstPosition)).magnitude;
                // Strict comparison, so on equal distances the earlier child wins.
                if(mag < min)
                {
                    min = mag;
                    limitUnit = lu;
                }
            }
            currentLimitUnit = limitUnit;
            PutCameraToUnitZone();
        }

        /// <summary>
        /// Przesuń kamerę do góry strefy.
        /// </summary>
        public void PutCameraToUnitZone()
        {
            Vector3 newZ = camLook.transform.position;
            Vector2 vec = currentLimitUnit.positionCameraLockZone;
            camLook.transform.position = new Vector3(vec.x,vec.y,newZ.z);
        }

        /// <summary>
        /// Przelicza przesunięcie tak aby kamera nie wysła ze strefy.
        /// </summary>
        /// <param name="move">Przesunięcie.</param>
        /// <returns></returns>
        public Vector2 Clamp(Vector2 move)
        {
            if (currentLimitUnit != null)
                return currentLimitUnit.Clamp(move);
            else return move;
        }

        /// <summary>
        /// Zwraca wartość przesunięcia odpowiednio do pozycji.
        /// </summary>
        /// <param name="position">Pozycja do sprawdzenia</param>
        /// <returns></returns>
        public Vector3 DisplacementCamera(Vector2 position)
        {        
            // czy dalej znajduje się w tej samej strefie
            if (lastDisplacement != null && lastDisplacement.IsInside(position))
            {
                // The cached zone is tested first, so where zones overlap, the one entered earlier
                // keeps winning.
                return lastDisplacement.displacement;
            }
            else
            {
                // znajdz w strefie
                for (int i = 0, length = displacements.Length; i < length; i++)
                {
                    // The first zone in child order that contains the position wins.
                    if (displacements[i].IsInside(position))
                    {
                        lastDisplacement = displacements[i];
                        return lastDisplacement.displacement;
                    }
                }
                // nie znaleziono
                lastDisplacement = null;
                // The cache is cleared so the next call scans all zones.
                return Vector3.zero;
            }
        }

        private List<LimitUnit> GetUnits()
        {
            List<LimitUnit> allUnits = new List<LimitUnit>();

            LimitUnit limit = null;
            // Only direct children are read, in sibling order, and that order decides ties in
            // SetLimitUnitToCameraMove.
            foreach (Transform child in transform)
            {
                limit = child.GetComponent<LimitUnit>();
                if (limit != null)
                {
                    allUnits.Add(limit);
                }
            }
            return allUnits;
        }

        private DisplacementZone[] GetDisplacements(List<LimitUnit> allUnits)
        {
            List<DisplacementZone> tmpList = new List<DisplacementZone>();
            DisplacementZone dz;
            foreach (LimitUnit unit in allUnits)
            {
                dz = unit.displacementZone;
                // Units without a zone are skipped, so this array can be shorter than units.
                if (dz != null)
                {
                    tmpList.Add(dz);
                }
            }
            return tmpList.ToArray();
        }

        public delegate void DelBlinkEvent();
    }
}
