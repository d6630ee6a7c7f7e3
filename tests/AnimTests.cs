/*
 * Drives an AnimSprite on a thrower object through its "throw" clip. ShotCounter counts EventShoot
 * calls, and the tests expect the clip to cause exactly one. The first test checks timing: nothing
 * by 0.15 s, one shot by 0.35 s, the end flagged by 0.55 s, and the waiting end and a return to
 * "idle" by 1.05 s.
 */
using Calretro.Game.Anim;
using UnityEngine;
using Xunit;

namespace Calretro.Tests
{
    public class ShotCounter : MonoBehaviour
    {
        public int shots;
        public void EventShoot() { shots++; }
    }

    public class AnimTests
    {
        /// <summary>
        /// Builds a fresh world with one thrower, runs one frame so the AnimSprite has started on
        /// its idle clip, and returns it.
        /// </summary>
        static AnimSprite Thrower()
        {
            World.Fresh();
            AnimSprite anim = null;
            Engine.Build(() =>
            {
                var go = new GameObject("thrower", typeof(SpriteRenderer), typeof(ShotCounter));
                anim = go.AddComponent<AnimSprite>();
                anim.animationName = "Anim/enemy_throw";
            });
            Engine.Frame();
            return anim;
        }

        [Fact]
        public void AClipCellSendsItsActionOnceAndTheClipEndsOnItsLastCell()
        {
            var anim = Thrower();
            Assert.Equal("idle", anim.CurrentClipName);
            anim.SetAnimationClip("throw");
            Engine.RunSeconds(0.15f);
            Assert.Equal(0, anim.GetComponent<ShotCounter>().shots);
            Engine.RunSeconds(0.2f);
            Assert.Equal(1, anim.GetComponent<ShotCounter>().shots);
            Assert.False(anim.isEndAnimation);
            Engine.RunSeconds(0.2f);
            Assert.True(anim.isEndAnimation);
            Engine.RunSeconds(0.5f);
            Assert.True(anim.isEndAnimAndWait);
            Assert.Equal(1, anim.GetComponent<ShotCounter>().shots);
            Assert.Equal("idle", anim.LastClipName);
        }

        [Fact]
        public void SettingThePlayingClipAgainDoesNotRestartIt()
        {
            var anim = Thrower();
            anim.SetAnimationClip("throw");
            Engine.RunSeconds(0.25f);
            // The cell index reached after 0.25 s must survive setting the same clip again; only
            // after ResetAnimationFull does setting it start over at cell 0.
            int cell = anim.CurrentClipIndex;
            anim.SetAnimationClip("throw");
            Assert.Equal(cell, anim.CurrentClipIndex);
            anim.ResetAnimationFull();
            anim.SetAnimationClip("throw");
            Assert.Equal(0, anim.CurrentClipIndex);
        }
    }
}
