/*
 * Takes over the main camera while a unit on the given layers is inside a rectangle around this
 * object, pulling the camera toward this object's position plus cameraMovePosition. Two routines
 * run through a States object. StIdle polls the rectangle and, on a hit, sets
 * CameraLookPlayer.lockUpdateMove and switches to StMoveToPosition. StMoveToPosition moves the
 * camera each step until the area is empty and no tracked Guy stands in it, then switches back,
 * and StIdle clears the lock. Guys found by the overlap test are kept in a list, so they still
 * count when the physics query misses them.
 */
using System.Collections.Generic;
using Calretro.Game.State;
using Calretro.Game.Unit;
using Calretro.Game.Units.Player;
using UnityEngine;
using System.Collections;

namespace Calretro.Game.Camera
{
    /// <summary>
    /// Wywołuje trigger do poruszania kamerą.
    /// </summary>
    public class TriggerMoveCamera : MonoBehaviour
    {
        /// <summary>
        /// Warstwy akceptujące wywoływanie trigger.
        /// </summary>
        public string[] layers;
        /// <summary>
        /// Szybkość poruszania kamery.
        /// </summary>
        public float moveSpeed = 1;
        /// <summary>
        /// Pozycja przesunięcia kamery.
        /// </summary>
        public Vector2 cameraMovePosition;
        /// <summary>
        /// Rozmiar zarcia triggera.
        /// </summary>
        public Vector2 collideSize = Vector2.one;

        // lista Guyów w triggerze
        private List<Guy> guys = new List<Guy>();
        // numer warstwy do kolizji
        private int unitsLayer;
        // uchwyt do kamery gracza
        private GameObject mainCamera;
        // uchwyt do skryptu kamery
        private CameraLookPlayer camLook;
        // uchwyt stanów
        private State.States state;
        
        /// <summary>
        /// Czy znaleziono Guya w triggerze.
        /// </summary>
        private bool IsUnitInside
        {
            get
            {
                Vector2 pos = transform.position;
                Vector2 start = pos - collideSize * 0.5f;
                Vector2 end = pos + collideSize * 0.5f;
                // OverlapArea returns a single collider, so at most one Guy is added per call. A
                // collider without a Guy still makes the result true.
                Collider2D colli = Physics2D.OverlapArea(start, end, unitsLayer);

                if (colli != null)
                {
                    CheckGuy(colli);
                    return true;
                }
                else return false;
            }
        }

        /// <summary>
        /// Czy Guy objęty wywołaniem cały czas istnieje na scenie.
        /// </summary>
        private bool isGuyStillThere
        {
            get
            {
                Vector2 pos = transform.position;
                Vector2 start = pos - collideSize * 0.5f;
                Vector2 end = pos + collideSize * 0.5f;
                Guy deleted = null;
                bool isIN = false;

                // Tests each Guy's transform position, not its collider, and removes at most one
                // Guy per call: the last one found outside.
                foreach (Guy guy in guys)
                {
                    if (Utils.IsPointInRectangle(start, end, guy.transform.position))
                        isIN = true;
                    else
                        deleted = guy;
                }

                if (deleted != null)
                    guys.Remove(deleted);

                return isIN;
            }
        }

        /// <summary>
        /// Rysowanie w edytorze.
        /// </summary>
        public void OnDrawGizmos()
        {
            Gizmos.color = Color.cyan;
            Gizmos.DrawWireCube(transform.position, collideSize);
        }

        /// <summary>
        /// Rysowanie w edytorze.
        /// </summary>
        public void OnDrawGizmosSelected()
        {
            Gizmos.color = Color.red;
            Gizmos.DrawSphere((cameraMovePosition + (Vector2)transform.position), 0.25f);
        }

        /// <summary>
        /// Wykorzystuje funkcję Start()
        /// </summary>
        public void Start()
        {
            state = new State.States(StIdle, true);
            mainCamera = GameObject.FindWithTag("MainCamera");
            camLook = mainCamera.GetComponent<CameraLookPlayer>();
            // Requires an object tagged MainCamera that has a CameraLookPlayer. unitsLayer is a
            // layer mask built from the names in layers.
            unitsLayer = LayersManager.GetLayerMask(layers);
        }

        /// <summary>
        /// Wykorzystuje funkcję FixedUpdate()
        /// </summary>
        public void FixedUpdate()
        {
            if (state)
                state.Update();
        }

        private void CheckGuy(Collider2D colli)
        {
            Guy newGuy = colli.GetComponent<Guy>();
            // Reference comparison keeps each Guy in the list only once.
            if (newGuy != null && !guys.Exists(x => x == newGuy))
                guys.Add(newGuy);
        }

        protected IEnumerator<bool> StIdle()
        {
            camLook.lockUpdateMove = false;

            while (true)
            {
                if (IsUnitInside)
                {
                    state.SetState(StMoveToPosition);
                    break;
                }
                yield return true;
            }

            // Runs after the break, so the lock is set just as control passes to StMoveToPosition.
            camLook.lockUpdateMove = true;
        }

        protected IEnumerator<bool> StMoveToPosition()
        {
            while (true)
            {
                // Because of short-circuiting, isGuyStillThere is evaluated, and the list pruned,
                // only when the physics overlap finds nothing.
                if (!IsUnitInside && !isGuyStillThere)
                {
                    state.SetState(StIdle);
                    break;
                }

                Vector2 cameraCurrentPosition = mainCamera.transform.position;
                Vector2 move = cameraMovePosition + (Vector2)transform.position - cameraCurrentPosition;
                // Moves a fraction of the remaining gap each step: gap 4, step 0.02 and moveSpeed
                // 1 give 0.08, so the camera slows as it closes in. Translate with one argument
                // moves in the camera's local space.
                mainCamera.transform.Translate(move * (Time.deltaTime * moveSpeed));

                yield return true;
            }
        }
    }
}
