/*
 * A stationary enemy that switches between idle and attack as a player enters or leaves its
 * detection area. Start finds the "anim" sprite child and the "hit" child by name and starts a
 * two-state machine. StIdle hides the hit object and StAction shows it. Each transition also sets
 * the matching animation clip.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Calretro.Game.Anim;
using Calretro.Game.State;

namespace Calretro.Game.Units.Enemys
{
   /// <summary>
   /// It static eneny, its just watch player, when see is doing stuff
   /// </summary>
   public class EnemyWatcher : EnemyTargets
   {
       public static readonly string OBJ_NAME_ANIM = "anim";
       public static readonly string OBJ_NAME_HIT = "hit";
       public static readonly string ANIM_CLIP_IDLE = "idle";
       public static readonly string ANIM_CLIP_ATTACK = "attack";

       protected AnimSprite anim;
       /// <summary>
       /// StIdle and StAction toggle this object directly, so the prefab needs a "hit" child.
       /// </summary>
       protected GameObject hitUnit;
       protected States states;

       public override void Start()
       {
           base.Start();
           Transform tr;
           tr = tform.Find(OBJ_NAME_ANIM);
           if (tr != null)
               anim = tr.GetComponent<AnimSprite>();

           tr = tform.Find(OBJ_NAME_HIT);
           if (tr != null)
               hitUnit = tr.gameObject;

           states = new States(StIdle, true);
       }

       public void Update()
       {
           if (states)
               states.Update();
       }

       protected IEnumerator<bool> StIdle()
       {
           hitUnit.SetActive(false);

           while (true)
           {
               // The clip is set at the transition, not on entering a state, so the first idle
               // keeps the sprite's starting clip.
               if (isGuyOnDetectionArea) { anim.SetAnimationClip(ANIM_CLIP_ATTACK); states.SetState(StAction); break; }
               yield return true;
           }
       }

       protected IEnumerator<bool> StAction()
       {
           hitUnit.SetActive(true);

           while (true)
           {
               if (!isGuyOnDetectionArea) { anim.SetAnimationClip(ANIM_CLIP_IDLE); states.SetState(StIdle); break; }
               yield return true;
           }
       }
   }
}
