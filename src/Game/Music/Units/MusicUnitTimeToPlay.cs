/*
 * A music unit that plays for a set time and then fades out on its own, reporting its end to
 * MusicManager so that a track it paused can resume. Normal end requests are ignored; only the
 * time running out or OnFasterEnd stops it.
 */
using System.Collections.Generic;
using UnityEngine;
using Calretro.Game.Inputs.MusicSound;
using Calretro.Game.Singleton;
using Calretro.Game.State;

namespace Calretro.Game.Music.Units
{
	public class MusicUnitTimeToPlay : MusicUnit
    {
        protected static readonly string STATE_MSG_FASTER_END = "faster end";

        protected float timeToPlay;

        public override void OnMusicEnd()
        {
        }

        public virtual void OnFasterEnd()
        {
            this.state.SetMarkerBool(STATE_MSG_FASTER_END, true);
        }

        public static MusicUnitTimeToPlay Build(MusicManager.Unit unit, float timeToPlay)
        {
            GameObject obj = new GameObject(string.Format("[Music Unit Time To Play: {0}]", unit.name));
            MusicUnitTimeToPlay result = obj.AddComponent<MusicUnitTimeToPlay>();
            result.audioSource = obj.AddComponent<AudioSource>();
            result.audioSource.clip = unit.music;
            result.audioSource.playOnAwake = false;
            result.audioSource.loop = true;
            result.unit = unit;
            result.timeToPlay = timeToPlay;
            DontDestroyOnLoad(obj);
            return result;
        }

        protected override IEnumerator<bool> StPlay()
        {
            float time = Time.time + 0.3f;
            // The deadline is set each time StPlay is entered, so fade-in time is not counted and
            // resuming after a pause restarts it: with timeToPlay 5, pausing after 3 s and then
            // resuming gives another full 5 s.
            float playTime = Time.time + this.timeToPlay;
            while (true)
            {
                // Among the unit's states, only this one reads the faster-end marker.
                if (Time.time > playTime || this.state.GetMarkerBoolAndClean(STATE_MSG_FASTER_END))
                {
                    this.state.SetState(StFadeOut);
                    break;
                }
                if (this.state.GetMarkerBoolAndClean(MusicUnit.STATE_MSG_PAUSE_ON))
                {
                    this.state.SetState(StPauseOn);
                    break;
                }
                if (Time.time > time)
                {
                    time = Time.time + 0.3f;
                    this.audioSource.volume = SingleDontDestroy<Preferency>.instance.volumeMusic;
                }
                yield return true;
            }
            yield break;
        }

        /// <summary>
        /// Notifies the manager before destroying itself; the manager ignores the call if this unit
        /// is no longer its current timed track.
        /// </summary>
        protected override IEnumerator<bool> StEnd()
        {
            if (MusicManager.instance != null)
            {
                MusicManager.instance.OnTimePlayEnd(this);
            }
            this.audioSource.Stop();
            Destroy(this.gameObject);
            while (true)
            {
                yield return true;
            }
        }
    }
}
