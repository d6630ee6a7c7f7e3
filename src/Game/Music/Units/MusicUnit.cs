/*
 * Plays one music clip on its own persistent GameObject and steps a state machine every frame to
 * drive its volume. The unit fades in and plays, then either fades out and destroys itself, or
 * fades down to a pause and later fades back up. Callers never switch states directly: the pause
 * setter and OnMusicEnd set named markers, which the play and pause states read and clear. Each
 * fade step closes a fraction of the remaining gap to the target volume.
 */
using System.Collections.Generic;
using UnityEngine;

using Calretro.Game.Inputs.MusicSound;
using Calretro.Game.Singleton;
using Calretro.Game.State;

namespace Calretro.Game.Music.Units
{
	public class MusicUnit : MonoBehaviour
	{
		protected static readonly string STATE_MSG_PAUSE_ON = "pause on";

		protected static readonly string STATE_MSG_PAUSE_OFF = "pause off";

		protected static readonly string STATE_MSG_END_MUSIC = "end music";

		/// <summary>
		/// Fade-in counts as done once the volume is within this distance of the preference volume;
		/// fade-out and pause-down stop at or below VOLUME_LIMIT_LOW.
		/// </summary>
		protected static readonly float VOLUME_LIMIT_HIGHT = 0.05f;

		protected static readonly float VOLUME_LIMIT_LOW = 0.01f;

		protected MusicManager.Unit unit;

		protected Calretro.Game.State.States state;

		protected AudioSource audioSource;


		public string unitName
		{
			get
			{
				return this.unit.name;
			}
		}


		public MusicManager.Type type
		{
			get
			{
				return this.unit.type;
			}
		}


		/// <summary>
		/// Reads true only in StPause, after the fade-down has finished, and not while StPauseOn is
		/// still fading.
		/// </summary>
		public bool pause
		{
			get
			{
				return this.state == StPause;
			}
			set
			{
				if(value == true)
				{
					this.state.SetMarkerBool(MusicUnit.STATE_MSG_PAUSE_ON, true);
				}
				else
				{
					this.state.SetMarkerBool(MusicUnit.STATE_MSG_PAUSE_OFF, true);
				}
			}
		}


		public virtual bool isPlaying
		{
			get
			{
				return state == StPlay;
			}
		}


		protected virtual bool isHightVolumeLimit
		{
			get
			{
				return SingleDontDestroy<Preferency>.instance.volumeMusic - this.audioSource.volume <= VOLUME_LIMIT_HIGHT;
			}
		}


		/// <summary>
		/// Lerp clamps its factor: with fadeTime 2 and a 0.02 s frame, each frame closes 1% of the
		/// gap, and a fadeTime of 0 jumps straight to the target.
		/// </summary>
		protected virtual float volumeHight
		{
			get
			{
				return Mathf.Lerp(this.audioSource.volume, SingleDontDestroy<Preferency>.instance.volumeMusic, Time.deltaTime / this.unit.fadeTime);
			}
		}


		protected virtual float volumeLow
		{
			get
			{
				return Mathf.Lerp(this.audioSource.volume, 0f, Time.deltaTime / this.unit.fadeTime);
			}
		}


		public virtual void OnMusicEnd()
		{
			this.state.SetMarkerBool(MusicUnit.STATE_MSG_END_MUSIC, true);
		}


		/// <summary>
		/// The clip is set to loop but is not played yet; Start, which Unity runs before the first
		/// Update, creates the state machine, and its first state calls Play.
		/// </summary>
		public static MusicUnit Build(MusicManager.Unit unit)
		{
			GameObject obj = new GameObject(string.Format("[Music Unit: {0}]", unit.name));
			MusicUnit result = obj.AddComponent<MusicUnit>();
			result.audioSource = obj.AddComponent<AudioSource>();
			result.audioSource.clip = unit.music;
			result.audioSource.playOnAwake = false;
			result.audioSource.loop = true;
			result.unit = unit;
			DontDestroyOnLoad(obj);

			return result;
		}


		public void Start()
		{
			this.state = new Calretro.Game.State.States(StFadeIn, true);
		}


		public void Update()
		{
			if(this.state)
			{
				this.state.Update();
			}
		}


		protected virtual IEnumerator<bool> StFadeIn()
		{
			this.audioSource.volume = 0f;
			this.audioSource.Play();
			while(true)
			{
				// With a preference volume of 0.8, this exits once the volume reaches 0.75.
				if(isHightVolumeLimit == true)
				{
					this.state.SetState(StPlay);
					break;
				}
				this.audioSource.volume = this.volumeHight;
				yield return true;
			}
			yield break;
		}


		protected virtual IEnumerator<bool> StPlay()
		{
			// Every 0.3 s the volume is reset to the preference value, so a change to the volume
			// setting reaches a track that is playing.
			float time = Time.time + 0.3f;
			while(true)
			{
				// An end request is checked before a pause request, so when both are pending the
				// track fades out.
				if(this.state.GetMarkerBoolAndClean(MusicUnit.STATE_MSG_END_MUSIC) == true)
				{
					this.state.SetState(StFadeOut);
					break;
				}
				else if(this.state.GetMarkerBoolAndClean(MusicUnit.STATE_MSG_PAUSE_ON) == true)
				{
					this.state.SetState(StPauseOn);
					break;
				}
				else if(Time.time > time)
				{
					time = Time.time + 0.3f;
					this.audioSource.volume = SingleDontDestroy<Preferency>.instance.volumeMusic;
				}
				yield return true;
			}
			yield break;
		}


		protected virtual IEnumerator<bool> StFadeOut()
		{
			while(true)
			{
				if(this.audioSource.volume <= VOLUME_LIMIT_LOW)
				{
					this.state.SetState(StEnd);
					break;
				}
				this.audioSource.volume = this.volumeLow;
				yield return true;
			}
			yield break;
		}


		protected virtual IEnumerator<bool> StPauseOn()
		{
			do
			{
				this.audioSource.volume = this.volumeLow;
				yield return true;
			}
			while(this.audioSource.volume > VOLUME_LIMIT_LOW);
			this.state.SetState(StPause);
			yield break;
		}


		protected virtual IEnumerator<bool> StPause()
		{
			this.audioSource.Pause();
			do
			{
				// An end request while paused goes straight to StEnd, because the track is already
				// silent.
				yield return true;
				if(this.state.GetMarkerBoolAndClean(MusicUnit.STATE_MSG_END_MUSIC) == true)
				{
					this.state.SetState(StEnd);
					yield break;
				}
			}
			while(this.state.GetMarkerBoolAndClean(MusicUnit.STATE_MSG_PAUSE_OFF) == false);
			this.state.SetState(StPauseOff);
			yield break;
		}


		protected virtual IEnumerator<bool> StPauseOff()
		{
			this.audioSource.volume = 0f;
			this.audioSource.UnPause();
			// Waits until the source reports playing again before fading up.
			do
			{
				yield return true;
			}
			while(this.audioSource.isPlaying == false);
			do
			{
				this.audioSource.volume = this.volumeHight;
				yield return true;
			}
			while(this.isHightVolumeLimit == false);
			this.state.SetState(StPlay);
			yield break;
		}


		protected virtual IEnumerator<bool> StEnd()
		{
			this.audioSource.Stop();
			Destroy(this.gameObject);
			while(true)
			{
				yield return true;
			}
		}
	}
}
