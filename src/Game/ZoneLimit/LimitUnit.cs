/*
 * Builds a camera limit from child transforms named 1, 2, 3 and so on, and filters camera moves
 * through it with Clamp. With three or more numbered points, Awake rings the polygon with box
 * colliders and adds a gravity-free Rigidbody2D with a small circle collider. Clamp drives that
 * body by velocity and returns how far physics actually let it move. With two points the limit is
 * a segment: Clamp projects each move onto it and moves a plain transform. The points' bounding
 * box also gives centerUnit, sizeUnit and the optional DisplacementZone.
 */
using System.Collections.Generic;
using Calretro.Game.Unit;
using UnityEngine;

namespace Calretro.Game.ZoneLimit
{
    /// <summary>
    /// Klasa przechowująca dane strefy.
    /// </summary>
    public class LimitUnit : MonoBehaviour
    {
        private static readonly RigidbodyInterpolation2D INTERPOLATION = RigidbodyInterpolation2D.Interpolate;
        private static readonly CollisionDetectionMode2D DETECTION = CollisionDetectionMode2D.Continuous;

        /// <summary>
        /// Dodatkowe przesunięcie.
        /// </summary>
        public Vector2 displacementCamera;
        /// <summary>
        /// Obiekt kolizji.
        /// </summary>
        public bool cameraBoxView;
        /// <summary>
        /// Shared by the edge boxes and the circle collider, so it sets how the body slides along
        /// the walls.
        /// </summary>
        public PhysicsMaterial2D boxMaterial;
        /// <summary>
        /// Przesunięcie pozycji obiektu do obliczeń.
        /// </summary>
        public Vector2 clampObiectFirstPosition = new Vector2(1, -1);

        private Rigidbody2D camLockZone;
        private Transform camLockZoneTm;
        /// <summary>
        /// Position of the body at the previous Clamp call in zone mode. The difference to the
        /// current position is the move that Clamp returns.
        /// </summary>
        private Vector2 lastMoveOffset;
        private Vector2[] lineZonePoints;

        /// <summary>
        /// Punkty tworzące strefę.
        /// </summary>
        public List<Vector2> points
        {
            get
            {
                List<Vector2> ret = new List<Vector2>();
                Transform child = null;
                // Numbering must run from 1 without gaps up to the child count. For example, with
                // children named 1, 2 and 5, the 5 is never looked up. Children with other names
                // are skipped.
                for (int i = 1; i <= transform.childCount;i++)
                {
                    child = transform.Find(i.ToString());
                    if (child != null)
                    {
                        ret.Add(child.position);
                    }
                }
                return ret;
            }
        }

        /// <summary>
        /// Punkty tworzące strefę.
        /// </summary>
        public List<Vector2> pointsLocal
        {
            get
            {
                List<Vector2> ret = new List<Vector2>();
                Transform child = null;
                for (int i = 1; i <= transform.childCount; i++)
                {
                    child = transform.Find(i.ToString());
                    if (child != null)
                    {
                        ret.Add(child.localPosition);
                    }
                }
                // Repeats point 1 to close the loop, so n numbered children give n + 1 entries. A
                // child named 1 is required.
                ret.Add(transform.Find("1").localPosition);
                return ret;
            }
        }
        /// <summary>
        /// Pozycja obiektu sterującego limitem.
        /// </summary>
        public Vector2 positionCameraLockZone
        {
            get
            {
                // Zone mode reads the body's position and line mode reads the transform. Awake
                // must have created the controlled object first.
                if (camLockZone != null)
                { return camLockZone.position; }
                else return camLockZoneTm.position;
            }
            set
            {
                if (camLockZone != null)
                { camLockZone.position = value; }
                else camLockZoneTm.position = value;
            }
        }
        /// <summary>
        /// Pozycja centralna strefy.
        /// </summary>
        public Vector2 centerUnit
        {
            get
            {
                List<Vector2> posBox = points;
                // This is the centre of the world points' bounding box, not the polygon's
                // centroid: points (0,0), (4,0) and (4,2) give centre (2,1). At least one point is
                // required.
                Vector2 min = posBox[0], max = posBox[0];
                foreach (Vector2 point in posBox)
                {
                    max = Vector2.Max(max, point);
                    min = Vector2.Min(min, point);
                }
                return Vector2.Lerp(min, max, 0.5f);
            }
        }
        /// <summary>
        /// Rozmiar strefy.
        /// </summary>
        public Vector2 sizeUnit
        {
            get
            {
                List<Vector2> posBox = points;
                Vector2 min = posBox[0], max = posBox[0];
                foreach (Vector2 point in posBox)
                {
                    max = Vector2.Max(max, point);
                    min = Vector2.Min(min, point);
                }
                return max - min;
            }
        }
        /// <summary>
        /// Pozycja i rozmiar strefy do przesunięcia kamery względem Guy
        /// </summary>
        public DisplacementZone displacementZone
        {
            get
            {
                // A zone exists only when either displacement component exceeds 0.01 in size, and
                // it covers the bounding box of the points.
                if(Mathf.Abs(displacementCamera.x) > 0.01f || Mathf.Abs(displacementCamera.y) > 0.01f)
                    return new DisplacementZone(centerUnit, sizeUnit,displacementCamera);
                return null;
            }
        }

        /// <summary>
        /// Rysowanie w edytorze.
        /// </summary>
        public void OnDrawGizmos()
        {
            Vector2 first = transform.Find("1").position;
            Gizmos.color = Color.green;
            for (int i = 2; i <= transform.childCount; i++)
            {
                Transform child = transform.Find(i.ToString());
                if (child != null)
                {
                    Vector2 second = child.position;
                    // The tick at each edge's midpoint is the edge direction turned 90 degrees
                    // clockwise. That is the side opposite to where CreateBoxsColliders shifts
                    // that edge's box.
                    Gizmos.DrawRay(Vector2.Lerp(first, second, 0.5f), Quaternion.AngleAxis(90, Vector3.back) * ((second - first).normalized * 0.2f));
                    Gizmos.DrawLine(first, second);
                    first = second;
                }
            }
            // The closing edge back to point 1 is drawn only when there are more than two
            // children.
            if (transform.childCount > 2)
            {
                Vector2 second = transform.Find("1").position;
                Gizmos.DrawRay(Vector2.Lerp(first, second, 0.5f), Quaternion.AngleAxis(90, Vector3.back) * ((second - first).normalized * 0.2f));
                Gizmos.DrawLine(first, second);
            }
        }

        /// <summary>
        /// Resetuje pozycję obiektu sterującego limitami se strefie.
        /// </summary>
        public void OnResetUnitLock()
        {
            if (camLockZoneTm != null)
            {
                // Places the controlled object at point 1, offset by clampObiectFirstPosition in
                // this object's local space. In zone mode the ClamOnLine call returns at once
                // because lineZonePoints is null.
                camLockZoneTm.localPosition = transform.Find("1").localPosition + (Vector3)clampObiectFirstPosition;
                ClamOnLine(camLockZoneTm.position);
            }
        }

        /// <summary>
        /// Wykorzystuje funkcję Awake()
        /// </summary>
        public void Awake()
        {
            List<Vector2> posBox = pointsLocal;

            // pointsLocal includes the repeated first point. A Count above 3 therefore means at
            // least three numbered children (a polygon), and exactly 3 means two (a segment). With
            // fewer, no controlled object is made and Clamp returns moves unchanged.
            if (posBox.Count > 3)
            {
                CreateBoxsColliders(posBox.ToArray());

                // utwórz obiekt sterujący limitami w obrębie tej zony
                GameObject lockZoneSteringOBJ = new GameObject("camera [zone limit] move");
                lockZoneSteringOBJ.transform.parent = transform;
                lockZoneSteringOBJ.layer = LayersManager.LAYER_INDEX_CAM_ZONE;

                gameObject.layer = LayersManager.LAYER_INDEX_CAM_ZONE;

                // Gravity is zero and rotation is frozen, so the body moves only by the velocity
                // Clamp sets. Continuous detection keeps it from passing through the walls at
                // speed.
                camLockZone = lockZoneSteringOBJ.AddComponent<Rigidbody2D>();
                camLockZone.gravityScale = 0;
                camLockZone.interpolation = INTERPOLATION;
                camLockZone.collisionDetectionMode = DETECTION;
                camLockZone.freezeRotation = true;
                CircleCollider2D colli = lockZoneSteringOBJ.AddComponent<CircleCollider2D>();
                colli.radius = 0.25f;
                colli.sharedMaterial = boxMaterial;

                camLockZoneTm = lockZoneSteringOBJ.transform;

                OnResetUnitLock();
                
                // Seeding the last position here stops the first Clamp from returning the whole
                // distance from the origin.
                lastMoveOffset = camLockZoneTm.position;
            }
            else if (posBox.Count == 3)
            {
                // utwórz obiekt sterujący limitami w obrębie tej linii
                GameObject lockZoneSteringOBJ = new GameObject("camera [line limit] move");
                lockZoneSteringOBJ.transform.parent = transform;
                lockZoneSteringOBJ.layer = LayersManager.LAYER_INDEX_CAM_ZONE;
                lineZonePoints = points.ToArray();
                camLockZoneTm = lockZoneSteringOBJ.transform;
                
                OnResetUnitLock();
                
                lastMoveOffset = camLockZoneTm.position;
            }
        }
        /// <summary>
        /// Ogranicz ruch kamery i zwróć jaki mógłby być ruch ale swobodny, łatwiejszy do wykorzystania.
        /// </summary>
        /// <param name="move"></param>
        /// <returns></returns>
        public Vector2 Clamp(Vector2 move)
        {
            if (camLockZone != null)
            {
                // pomin kolizje
                camLockZone.velocity = UnitBase.ConvertTransformToVelosity(move);
                // pobierz dane pozycji
                Vector2 clampPosition = camLockZone.position;
                // wylicz dystans nowej pozycji do starej
                Vector3 moveClamp = clampPosition - lastMoveOffset;
                // zapamietaj ostatni ruch
                lastMoveOffset = clampPosition;
                // Setting velocity does not move the body until physics runs. So this returns the
                // movement since the previous call, already stopped by any wall.
                return moveClamp;
            }
            else if(camLockZoneTm != null)
            {
                // pobierz pozycje
                Vector2 prevPosition = camLockZoneTm.position;
                //przelicz pozycje na lini
                Vector2 clampPosition = ClamOnLine(prevPosition + move);
                // zapamietaj ostatni ruch
                lastMoveOffset = prevPosition;
                // wylicz przerobiony ruch
                Vector3 moveClamp = clampPosition - prevPosition;
                // Example: on the segment (0,0) to (10,0) with the object at (9,0), a projection
                // landing at (12,0) clamps to (10,0), and (1,0) is returned.
                return moveClamp;
            }
            else return move;
        }

        private Vector2 ClamOnLine(Vector2 nextPosition)
        {
            if (lineZonePoints == null)
                return Vector2.zero;
            Vector2 clampPosition = Utils.ProjectPointOnLine(lineZonePoints[0], (lineZonePoints[1] - lineZonePoints[0]).normalized, nextPosition);
           
            Vector2 min = Vector2.Min(lineZonePoints[0], lineZonePoints[1]);
            Vector2 max = Vector2.Max(lineZonePoints[0], lineZonePoints[1]);

            // Clamping each axis to the segment's bounding box keeps the point between the two
            // ends.
            clampPosition.x = Mathf.Clamp(clampPosition.x, min.x, max.x);
            clampPosition.y = Mathf.Clamp(clampPosition.y, min.y, max.y);

            // Moves the controlled transform as a side effect, which both OnResetUnitLock and
            // Clamp rely on.
            camLockZoneTm.position = clampPosition;
            return clampPosition;
        }

        // stworz boxy kolizji stref
        private void CreateBoxsColliders(Vector2[] ps)
        {
            int next = 1;
            for (int i = 0; i < ps.Length-1 ; i++)
            {
                // Each box is pushed 0.5 to the left of its edge direction, that is,
                // counterclockwise.
                Vector2 offsetY = (ps[next] - ps[i]).normalized * 0.5f;
                offsetY = Quaternion.Euler(0, 0, 90) * offsetY;

                BoxCollider2D box = gameObject.AddComponent<BoxCollider2D>();
                // Offsets use local points because collider offsets are in this object's local
                // space.
                box.offset = Vector2.Lerp(ps[i], ps[next], 0.5f) + offsetY;
                box.sharedMaterial = boxMaterial;
                
                Vector2 size = ps[next] - ps[i];
                size.x = Mathf.Abs(size.x);
                size.y = Mathf.Abs(size.y);

                // Boxes stay axis-aligned, so a diagonal edge from (0,0) to (3,4) gets a 3 by 4
                // box. A width below 1.5 is widened to 1.5; otherwise a height below 1.5 is raised
                // to 1.5. A horizontal edge of length 10 therefore becomes 10 by 1.5.
                if (size.x < 1.5f) size.x = 1.5f;
                else if (size.y < 1.5f) size.y = 1.5f;
                box.size = size;
                next = (next + 1) % ps.Length;
            }
        }
    }
}
