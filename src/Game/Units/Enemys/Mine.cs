/*
 * A stationary mine that arms on enable and triggers when a player collider comes within
 * rayObserv. On trigger it blinks its sprite, then destroys itself and spawns a pooled explosion.
 * Update polls the circle only while isIdle is true, and each trigger starts Blink once. DestroyMe
 * starts a coroutine on PoolManager that pulls the explosion prefab and pushes it back after
 * liveDestroyPref seconds.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Calretro.Game.Units.Enemys
{
    /// <summary>
    /// this is a static enemy killing guy when he is near it
    /// </summary>
    public class Mine : Enemy
    {
        [Tooltip("prefab in poolmanager of explosion")]
        public GameObject destroyPrefab;
        [Tooltip("it is ray of view")]
        public float rayObserv = 2.5f;
        [Tooltip("time before the explosion")]
        public float timeBlink = 0.15f;
        [Tooltip("numbers of blinks before explosion")]
        public int blinkCount = 40;
        [Tooltip("time live of explosion")]
        public float liveDestroyPref = 5f;

        GameObject sprite;
        bool isIdle;

        public void OnDrawGizmosSelected()
        {
            Gizmos.color = Color.blue;
            Gizmos.DrawWireSphere(transform.position, rayObserv);
        }

        public override void Start()
        {
            base.Start();
            sprite = tform.Find("sprite").gameObject;
        }

        public override void OnEnable()
        {
            base.OnEnable();
            // Re-enabling a pooled mine arms it again.
            isIdle = true;
        }

        public void Update()
        {
            if (isIdle)
            {
                // Returns one overlapping collider on the player layer mask, or null.
                var col = Physics2D.OverlapCircle(tform.position, rayObserv, LayersManager.LAYER_MASK_PLAYER);
                if (col != null)
                {
                    // Disarming first stops later frames from starting a second Blink.
                    isIdle = false;
                    StartCoroutine(Blink());
                }
            }
        }

        public override void DestroyMe()
        {
            // Started on PoolManager so the explosion is still returned to the pool after this
            // mine is gone.
            PoolManager.Instance.StartCoroutine(LiveDestroyPref());
            base.DestroyMe();
        }

        protected IEnumerator Blink()
        {
            sprite.SetActive(true);
            // The total delay is blinkCount × timeBlink, which is 40 × 0.15 = 6 seconds with the
            // defaults.
            for (int i = 0; i < blinkCount; ++i)
            {
                sprite.SetActive(!sprite.activeSelf);
                yield return new WaitForSeconds(timeBlink);
            }
            sprite.SetActive(false);
            DestroyMe();
        }

        IEnumerator LiveDestroyPref()
        {
            var g = PoolManager.Instance.Pull(destroyPrefab, tform.position, Quaternion.identity);
            yield return new WaitForSeconds(liveDestroyPref);
            PoolManager.Instance.Push(g);
        }
    }
}
