/*
 * Keeps at most one track in each of three slots, level, player death and timed, where each track
 * is a self-fading MusicUnit object. Requests pick a configured Unit by name. Death music ends all
 * other tracks. Timed music first pauses the level and death tracks and waits until they have
 * faded out; when it ends, it reports back through OnTimePlayEnd so that one paused track resumes.
 * The slots hold Unity objects, so a unit that has destroyed itself compares equal to null.
 */
using System;
using System.Collections;
using UnityEngine;

using Calretro.Game.Singleton;
using Calretro.Game.Inputs.MusicSound;
using Calretro.Game.Music.Units;

namespace Calretro.Game.Music
{
	public class MusicManager : SingleDontDestroy<MusicManager>
	{
		[Serializable]
		public enum Type
		{
			level,
			toPlayerDie,
			timeToPlay,
			sameLikeLevel
		}

		[Serializable]
		public class Unit
		{
			public string name;
			public float fadeTime;
			public AudioClip music;
			public MusicManager.Type type;
		}

		public MusicManager.Unit[] units;

		private MusicUnit currentMusicLevel;
		private MusicUnit currentMusicToPlayerDie;
		private MusicUnitTimeToPlay currentMusicTimeToPlay;

		/// <summary>
		/// Starts the first level-type unit with this name after ending the current level and death
		/// tracks; asking again for the level track already in the slot changes nothing, and an
		/// unknown name just stops the music.
		/// </summary>
		public void OnMusicPlay(string name)
		{
			if(currentMusicLevel != null && currentMusicLevel.unitName == name)
			{
				return;
			}
			
			this.OnLevelMusicEnd();
			for(int i = 0; i < this.units.Length; i++)
			{
				if(units[i].name == name && units[i].type == Type.level)
				{
					this.currentMusicLevel = MusicUnit.Build(this.units[i]);
					break;
				}
			}
		}


		/// <summary>
		/// Finds the first unit with this name, of any type, and routes it by type; level and
		/// sameLikeLevel units both replace the level slot, without the same-name check that the
		/// one-argument overload makes.
		/// </summary>
		public void OnMusicPlay(string musicName, float time)
		{
			MusicManager.Unit unit = null;
			for(int i = 0; i < this.units.Length; i++)
			{
				if(this.units[i].name == musicName)
				{
					unit = this.units[i];
					break;
				}
			}

			if(unit != null)
			{
				if(unit.type == Type.timeToPlay)
				{
					if(this.currentMusicTimeToPlay == null || this.currentMusicTimeToPlay.unitName != unit.name)
					{
						base.StartCoroutine(TryPlayTime(unit, time));
					}
				}
				else if(unit.type == Type.toPlayerDie)
				{
					if(this.currentMusicToPlayerDie == null || this.currentMusicToPlayerDie.unitName != unit.name)
					{
						PlayOnDeath(unit);
					}
				}
				else
				{
					this.OnLevelMusicEnd();
					this.currentMusicLevel = MusicUnit.Build(unit);
				}
			}
		}


		public void OnLevelMusicEnd()
		{
			if(this.currentMusicToPlayerDie != null)
			{
				this.currentMusicToPlayerDie.OnMusicEnd();
				this.currentMusicToPlayerDie = null;
			}
			if(this.currentMusicLevel != null)
			{
				this.currentMusicLevel.OnMusicEnd();
				this.currentMusicLevel = null;
			}
		}


		/// <summary>
		/// Ignores a report from a timed unit that is no longer the current one; otherwise resumes
		/// the death track if it is paused, or else the level track, never both.
		/// </summary>
		public void OnTimePlayEnd(MusicUnitTimeToPlay unit)
		{
			if(unit != this.currentMusicTimeToPlay)
			{
				return;
			}
			if(this.currentMusicToPlayerDie != null && this.currentMusicToPlayerDie.pause == true)
			{
				this.currentMusicToPlayerDie.pause = false;
			}
			else if(this.currentMusicLevel != null && this.currentMusicLevel.pause == true)
			{
				this.currentMusicLevel.pause = false;
			}
		}


		/// <summary>
		/// The pause getter turns true only once a unit has faded down and reached its paused
		/// state, so each wait lasts through that fade, or until the slot is emptied.
		/// </summary>
		protected IEnumerator TryPlayTime(MusicManager.Unit unit, float time)
		{
			if(this.currentMusicTimeToPlay != null)
			{
				this.currentMusicTimeToPlay.OnFasterEnd();
				this.currentMusicTimeToPlay = null;
			}
			if(this.currentMusicLevel != null && this.currentMusicLevel.pause == false)
			{
				this.currentMusicLevel.pause = true;
				yield return new WaitUntil(() => this.currentMusicLevel == null || this.currentMusicLevel.pause);
			}
			if(this.currentMusicToPlayerDie != null && this.currentMusicToPlayerDie.pause == false)
			{
				this.currentMusicToPlayerDie.pause = true;
				yield return new WaitUntil(() => this.currentMusicToPlayerDie == null || this.currentMusicToPlayerDie.pause);
			}
			this.currentMusicTimeToPlay = MusicUnitTimeToPlay.Build(unit, time);
			yield break;
		}


		/// <summary>
		/// The timed track is ended through OnFasterEnd because its OnMusicEnd does nothing.
		/// </summary>
		protected void PlayOnDeath(MusicManager.Unit unit)
		{
			if(this.currentMusicToPlayerDie != null)
			{
				this.currentMusicToPlayerDie.OnMusicEnd();
				this.currentMusicToPlayerDie = null;
			}
			if(this.currentMusicTimeToPlay != null)
			{
				this.currentMusicTimeToPlay.OnFasterEnd();
				this.currentMusicTimeToPlay = null;
			}
			if(this.currentMusicLevel != null)
			{
				this.currentMusicLevel.OnMusicEnd();
				this.currentMusicLevel = null;
			}
			this.currentMusicToPlayerDie = MusicUnit.Build(unit);
		}
	}
}
