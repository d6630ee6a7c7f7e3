/*
 * Wraps one helmet child object. That object has a "left" and a "right" child, and the first child
 * of each carries a Renderer and an AnimSprite. Direction chooses which single side is visible,
 * while OnAnimationAbsolutely gives both sides the same clip, frame and time.
 */
using UnityEngine;
using Calretro.Game.Unit;
using Calretro.Game.Anim;
using Calretro.Game.Units.Enemys.Box;

namespace Calretro.Game.Units.Player.Helmet
{
    public class HelmetItem
    {
        private GameObject sprite;
        private Renderer spriteLeft, spriteRight;
        private AnimSprite animLeft;
        private AnimSprite animRight;

        public HelmetItem(Transform child)
        {
            this.sprite = child.gameObject;
            this.spriteLeft = child.Find("left").GetChild(0).GetComponent<Renderer>();
            this.spriteRight = child.Find("right").GetChild(0).GetComponent<Renderer>();
            this.animLeft = spriteLeft.GetComponent<AnimSprite>();
            this.animRight = spriteRight.GetComponent<AnimSprite>();

            // Both renderers start hidden while their objects stay active, so nothing is drawn
            // until the Direction setter enables one side.
            this.spriteLeft.enabled = false;
            this.spriteRight.enabled = false;

            this.spriteLeft.gameObject.SetActive(true);
            this.spriteRight.gameObject.SetActive(true);

            this.animLeft.isDefoultIdle = false;
            this.animRight.isDefoultIdle = false;

            this.animLeft.Awake();
            this.animRight.Awake(); 
        }

        public bool Enabled
        {
            get { return sprite.activeSelf; }
            set { sprite.SetActive(value); }
        }

        public Vector3 Direction { set {
                // Negative x shows the left sprite; zero or positive x shows the right one.
                if (value.x < 0) 
                {
                    spriteRight.enabled = false;
                    spriteLeft.enabled = true;
                }
                else
                {
                    spriteRight.enabled = true;
                    spriteLeft.enabled = false;
                }
            } }

        public string Name { get { return sprite.name; } }

        /// <summary>
        /// The frame index comes before time in this method's parameters but after time in
        /// SetAnimationClipAndTime.
        /// </summary>
        public void OnAnimationAbsolutely(string name, int clipIndex, float time)
        {
            animLeft.SetAnimationClipAndTime(name, time, clipIndex);
            animRight.SetAnimationClipAndTime(name, time, clipIndex);
        }
    }
}
