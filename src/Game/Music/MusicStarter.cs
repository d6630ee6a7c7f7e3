/*
 * Starts music when its scene object starts, after an optional delay. It plays either the track
 * named after the current level, through the one-argument MusicManager call, or a named track with
 * a play time, through the two-argument call.
 */
using UnityEngine;
using System.Collections;

using Calretro.Game.Fx;
using Calretro.Game.Singleton;

namespace Calretro.Game.Music
{
	public class MusicStarter : MonoBehaviour
	{
		[Tooltip("true - nie uruchamia się gdy gra muzyka typu same like level")]
		public bool whenPlaySameLikeLevelDontStart;

		[Tooltip("czas zanim wystartuje")]
		public float timeWaitToStart;

		[Tooltip("true - gdy chcesz automatynie muzykę z nazwą levela")]
		public bool isPlayMusicLevelName = true;

		public string musicName = string.Empty;

		[Tooltip("to tylko dla muzyki z time to play")]
		public float timeToPlay = 1f;


		public IEnumerator Start()
		{
			if(whenPlaySameLikeLevelDontStart)
			{
				// FindObjectsOfType also returns timed units; isPlaying is true only in the steady
				// play state, so a same-like-level track that is still fading in does not stop
				// this starter.
				Units.MusicUnit[] units = FindObjectsOfType<Units.MusicUnit>();
				for(int i = 0; i < units.Length; i++)
				{
					if(units[i].type == MusicManager.Type.sameLikeLevel && units[i].isPlaying)
					{
						yield break;
					}
				}
			}

			yield return new WaitForSeconds(timeWaitToStart);

			if(isPlayMusicLevelName)
			{
				if(MusicManager.instance != null)
				{
					Music.MusicManager.instance.OnMusicPlay(FxLoaderView.currentLevelName);
				}
			}
			else
			{
				if(MusicManager.instance != null)
				{
					Music.MusicManager.instance.OnMusicPlay(musicName, timeToPlay);
				}
			}
			
			yield break;
		}
	}
}
