/*
 * One side of a gun. It holds the sprite, the shell-ejection point and a list of shoot points made
 * of the point_shoot child and its direct children. Shoot spawns pooled bullets from every point,
 * from one random point or from one named point, then ejects a pooled shell. OnDrawLaser casts a
 * 2D ray from the same points to draw a beam and place the owning laser gun's effects, and for
 * random guns it reuses the point picked by the last shot. Each shot direction is that point's
 * local right axis turned into world space.
 */
using System.Collections.Generic;
using Calretro.Game.Singleton;
using UnityEngine;

namespace Calretro.Game.Guns
{
    public class GunDirectionPart : MonoBehaviour {

        public static readonly string GUN_SPRITE = "sprite_gun";
        public static readonly string GUN_FIRE_POINT = "point_shoot";
        public static readonly string GUN_SHELL_OUT = "point_out";

        /// <summary>
        /// Reads false when no sprite was found.
        /// </summary>
        public bool Visible {
            get {
                return sprite == null ? false : sprite.Visible;
            }

            set {
                if (sprite != null) {
                    sprite.Visible = value;
                }
            }
        }

        #region point

        protected Transform pointBulletShells;
        /// <summary>
        /// Index 0 is the point_shoot transform itself, followed by its children in hierarchy
        /// order.
        /// </summary>
        protected List<Transform> pointsShoot = new List<Transform>();

        public Vector2 shotPointFirst {
            get { 
                var pointFire = transform.Find(GUN_FIRE_POINT);
                // Looks the child up on every call and returns the world origin if it is missing.
                return pointFire != null ? (Vector2)pointFire.position : Vector2.zero;
            }
        }
            
        #endregion

        #region guns
        /// <summary>
        /// Index chosen by the last random shot; while it is null the random laser uses index 0.
        /// </summary>
        protected int? lastRandomNumber;
        public GunSprite sprite { get; private set; }
        /// <summary>
        /// Set by OnShootCurrentPointName for one shot and cleared in Shot once a bullet spawns.
        /// </summary>
        protected string currentShotPointName;

        public bool isShootsPointCount {
            get {
                return pointsShoot != null && pointsShoot.Count > 0;
            }
        }

        public virtual void OnDrawLaser(GunLaser gunLaser)
        {
            // Non-random lasers raycast from every shoot point separately; because each hit or
            // miss calls OnFxPosition, the last point's call decides where the shared effects end
            // up.
            if (gunLaser.randomlyShoot == false) {
                for(int i = 0, len = pointsShoot.Count; i < len; ++i)
                {
                    {
                        var dirDraw = (Vector2)GetChildShotPointDirection(i);
                        // In co-op the gun's mask is intersected with LAYER_MASK_PLAYER_FRIENDLY,
                        // otherwise with LAYER_MASK_NO_PLAYER_FRIENDLY; a missing Respawn instance
                        // counts as not co-op.
                        var isCoOp = SingleTemp<Respawn.Respawn>.instance == null ? false 
                            : SingleTemp<Respawn.Respawn>.instance.isCoOp;
                        var mask = gunLaser.layerMask & (isCoOp ? LayersManager.LAYER_MASK_PLAYER_FRIENDLY 
                            : LayersManager.LAYER_MASK_NO_PLAYER_FRIENDLY);
                        var laser = Physics2D.Raycast(pointsShoot[i].position, dirDraw, gunLaser.distanceRay, mask);
                        if (laser.collider != null) {
                            sprite.OnDrawLaser(pointsShoot[i].position, laser.point);
                            // On a hit, the start and stop effects sit at the muzzle and the hit
                            // point, and the no-hit end effect is hidden.
                            gunLaser.OnFxPosition(pointsShoot[i].position, laser.point, laser.point, true, true, false );

                        } else {
                            // Without a hit the beam ends distanceRay along the direction; for
                            // example, muzzle (1,0), direction (1,0) and distance 2 give an end of
                            // (3,0), and only the start and end effects show.
                            dirDraw = dirDraw * gunLaser.distanceRay + (Vector2)pointsShoot[i].position;
                            sprite.OnDrawLaser(pointsShoot[i].position, dirDraw);
                            gunLaser.OnFxPosition(pointsShoot[i].position, pointsShoot[i].position, dirDraw, true, false, true );
                        }
                    }
                }

            } else {
                var pointPosition = (Vector2)pointsShoot[0].position;
                var pointDirection = (Vector2)GetChildShotPointDirection(0);

                if (lastRandomNumber != null) {
                    pointPosition = pointsShoot[lastRandomNumber.Value].position;
                    pointDirection = GetChildShotPointDirection(lastRandomNumber.Value);
                }
                var isCoOp = SingleTemp<Respawn.Respawn>.instance == null ? false : SingleTemp<Respawn.Respawn>.instance.isCoOp;
                var laser = Physics2D.Raycast(pointPosition, pointDirection, gunLaser.distanceRay,
                    gunLaser.layerMask & (isCoOp ? LayersManager.LAYER_MASK_PLAYER_FRIENDLY : LayersManager.LAYER_MASK_NO_PLAYER_FRIENDLY));
                if (laser.collider != null) {
                    sprite.OnDrawLaser(pointPosition, laser.point);
                    gunLaser.OnFxPosition(pointPosition, laser.point, laser.point, true, true, false );
                } else {
                    pointDirection = pointDirection * gunLaser.distanceRay + pointPosition;
                    sprite.OnDrawLaser(pointPosition, pointDirection);
                    gunLaser.OnFxPosition(pointPosition, pointPosition, pointDirection, true, false, true );
                }
            }
        }

        public void OnHideLaser(GunLaser gunLaser)
        {
            if (sprite != null) {
                sprite.OnHideLaser();
            }
            if (pointsShoot != null && pointsShoot.Count > 0) {
                // Hiding moves all three effects to the first shoot point and deactivates them.
                gunLaser.OnFxPosition(pointsShoot[0].position, pointsShoot[0].position, pointsShoot[0].position, false, false, false);
            }
        }

        public void OnShootCurrentPointName(string namePoint, GameObject bullet, GameObject shell, bool randomShoot, bool isRotate, Gun gun)
        {
            currentShotPointName = namePoint;
            Shoot(bullet, shell, randomShoot, isRotate, gun);
        }

        public void Awake()
        {
            pointBulletShells = transform.Find(GUN_SHELL_OUT);
            sprite = transform.Find(GUN_SPRITE).GetComponent<GunSprite>();
            FindAllShootPoints();
        }

        public virtual void Shoot(GameObject bullet, GameObject shell, bool randomShoot, bool isRotate, Gun gun)
        {
            // An inactive or disabled sprite means this side is not in use, so nothing fires and
            // no shell is ejected.
            if (!sprite.isActiveAndEnabled) {
                return;
            } else {
                sprite.OnSwich();
            }
            if (!randomShoot) {
                if (currentShotPointName != null) {
                    // If the named point is not in the list, a warning is logged, nothing fires
                    // and the name stays set for the next call.
                    var currentPoint = pointsShoot.Find(x => x.name == currentShotPointName);
                    if (currentPoint != null) {
                        Shot(currentPoint.position, GetChildShotPointDirection(currentPoint), bullet, isRotate, gun);
                    } else {
                        Debug.LogWarningFormat("Nie znalazłem shtot point: {0}", currentShotPointName);
                    }
                } else {
                    for(int i = 0, len = pointsShoot.Count; i < len; ++i)
                    {
                        Shot(pointsShoot[i].position, GetChildShotPointDirection(i), bullet, isRotate, gun);
                    }
                }
            } else {
                // One random point fires, and its index is stored so the laser drawing lines up
                // with it.
                var randomRangeNumber = Utils.RandomRange(0, pointsShoot.Count - 1);
                Shot(pointsShoot[randomRangeNumber].position, GetChildShotPointDirection(randomRangeNumber), bullet, isRotate, gun);
                lastRandomNumber = randomRangeNumber;
            }

            // The shell is pulled after every path above, including the warning case, and thrown
            // along the shell point's local up direction; a null pull or a missing BulletShell
            // component skips the throw.
            var shellGO = PoolManager.Instance.Pull(shell, pointBulletShells.position, Quaternion.identity);
            if (shellGO != null) {
                var bulletShell = shellGO.GetComponent<Bullets.Helper.BulletShell>();
                if (bulletShell != null) {
                    bulletShell.Throw(pointBulletShells.position, pointBulletShells.localRotation * Vector2.up);
                }
            }
        }

        #endregion

        #region helpers

        protected void FindAllShootPoints()
        {
            var firePoint = transform.Find(GUN_FIRE_POINT);
            pointsShoot.Clear();
            pointsShoot.Add(firePoint);
            if (firePoint.childCount > 0) {
                for(int i = 0, len = firePoint.childCount; i < len; ++i)
                {
                    pointsShoot.Add(firePoint.GetChild(i));
                }
            }
        }

        /// <summary>
        /// Needs gun.unitArms to be set, since its gObject is recorded as the shooter. The pooled
        /// bullet spawns with identity rotation, is marked player-friendly in co-op, and is then
        /// either rotated toward the direction or only given it.
        /// </summary>
        protected virtual void Shot(Vector3 position, Vector3 direction, GameObject bullet, bool isRotate, Gun gun)
        {
            var go = PoolManager.Instance.Pull(bullet, position, Quaternion.identity);
            var bulletBase = go.GetComponent<Bullets.BulletBase>();
            bulletBase.WhoShoot = gun.unitArms.gObject;
            bulletBase.GunShoot = gun;
            bulletBase.isPlayersFriendly = SingleTemp<Respawn.Respawn>.instance == null ? false : SingleTemp<Respawn.Respawn>.instance.isCoOp;
            if (isRotate) {
                bulletBase.RotateToDirectionMove = direction;
            } else {
                bulletBase.Direction = direction;
            }
            currentShotPointName = null;
        }

        protected Vector3 GetChildShotPointDirection(int index)
        {
            // Turns the point's local +X into world space; a point rotated 90 degrees about Z
            // gives (0,1,0).
            return pointsShoot[index].rotation * Vector3.right;
        }

        protected Vector3 GetChildShotPointDirection(Transform t)
        {
            return t.rotation * Vector3.right;
        }
            
        #endregion
    }
}
