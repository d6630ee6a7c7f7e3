/*
 * Carries a hit to the unit it reaches. HitType names the kind of hit, and HitMessage holds its
 * speed, point, power and kind, plus the object credited with it; it is built by a constructor or
 * by chained setters that each return the same instance. HitDie bundles a death effect (object,
 * pose, duration) with the HitMessage that caused it, and Guy hands one to ShowDie when it dies.
 */
using UnityEngine;

namespace Calretro.Game.Hit
{
    public enum HitType { None, Fire, Deathtouch, Crush, Transform, Cut, Explosion }

    /// <summary>
    /// What a hit brings to the unit it reaches (sent as "OnHit" / "OnInstancKill").
    /// </summary>
    public class HitMessage
    {
        public Vector2 Speed { get; private set; }
        public Vector2 Point { get; private set; }
        public int Power { get; private set; }
        /// <summary>
        /// The object credited with the hit; Guy.Die takes its Guy component as the killer, so a
        /// message without it credits nobody.
        /// </summary>
        public GameObject ParentSender { get; private set; }
        public HitType Hit { get; private set; }
        public object unitObject { get; set; }

        public HitMessage()
        {
        }

        /// <summary>
        /// Keeps speed, point, power and kind; ParentSender is filled only by the overload below or
        /// by SetParentSender.
        /// </summary>
        public HitMessage(Vector2 speed, Vector2 point, int power, GameObject sender, float force, HitType hit)
        {
            Speed = speed;
            Point = point;
            Power = power;
            Hit = hit;
        }

        public HitMessage(Vector2 speed, Vector2 point, int power, GameObject sender, float force, HitType hit, GameObject whoShoot)
            : this(speed, point, power, sender, force, hit)
        {
            ParentSender = whoShoot;
        }

        /// <summary>
        /// Each setter returns this so calls chain, as in new
        /// HitMessage().SetHit(HitType.Crush).SetSpeed(Vector2.down).
        /// </summary>
        public HitMessage SetHit(HitType hit) { Hit = hit; return this; }
        public HitMessage SetSpeed(Vector2 speed) { Speed = speed; return this; }
        /// <summary>
        /// The Vector3 overload drops z through Unity's implicit Vector3-to-Vector2 conversion.
        /// </summary>
        public HitMessage SetSpeed(Vector3 speed) { Speed = speed; return this; }
        public HitMessage SetPower(int power) { Power = power; return this; }
        public HitMessage SetParentSender(GameObject parent) { ParentSender = parent; return this; }
    }

    /// <summary>
    /// The death effect of a unit: which object shows it, where, for how long, and the hit that killed.
    /// </summary>
    public class HitDie
    {
        public GameObject exploObject;
        public Vector3 position;
        public Quaternion rotation;
        public float time;
        public HitMessage msg;

        public HitDie(GameObject exploObject, Vector3 position, Quaternion rotation, float time, HitMessage msg)
        {
            this.exploObject = exploObject;
            this.position = position;
            this.rotation = rotation;
            this.time = time;
            this.msg = msg;
        }
    }
}
