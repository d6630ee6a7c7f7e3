/*
 * Works out who won a multiplayer match and tells each result card how to show. OnShow hands over
 * the player array, and the idle state waits for it. StShow then compares kills and deaths, finds
 * either one winner or a draw among tied leaders, and calls the matching show method on each
 * active player's GUIMPPlayerUnit. For a sole winner it also adds a win to the level's saved
 * statistics.
 */
namespace Calretro.Game.Gui.MultiScene.Winner
{
    using Multiplayer.PlayerData;
    using Multiplayer.PointsCount.XML;
    using State;
    using System.Collections;
    using System.Collections.Generic;
    using UnityEngine;
    
    public class GUIMPPlayers : MonoBehaviour
    {
        /// <summary>
        /// A leading candidate: its index in mPlayers plus its kill and death counts.
        /// </summary>
        public class WinnerData
        {
            public int id;
            public int countKills;
            public int countDie;

            public WinnerData(int id, int countKills, int countDie)
            {
                this.id = id;
                this.countKills = countKills;
                this.countDie = countDie;
            }
        }

        private GUIMPlayer[] mPlayers;

        /// <summary>
        /// Each direct child that has a GUIMPPlayerUnit, in child order; StShow pairs index i here
        /// with mPlayers[i].
        /// </summary>
        private List<GUIMPPlayerUnit> playersUnit = new List<GUIMPPlayerUnit>();
        private States state;

        public void OnShow(GUIMPlayer[] mPlayers)
        {
            this.mPlayers = mPlayers;
        }
        public void Awake()
        {
            GUIMPPlayerUnit unit = null;
            foreach (Transform t in transform)
            {
                unit = t.GetComponent<GUIMPPlayerUnit>();
                if (unit != null)
                {
                    playersUnit.Add(unit);                    
                }
            }
        }
        public void Start()
        {
            state = new States(StIdle, true);
        }
        public void Update()
        {
            if (state)
            {
                state.Update();
            }
        }

        /// <summary>
        /// Loads the saved points, adds one win for this player id on the current level, and saves
        /// the whole points data back.
        /// </summary>
        private void SaveStatisticsKillPoints(GUIMPlayer gp)
        {
            Points points = Points.Load();
            Level level = points.GetLevel(Fx.FxLoaderView.currentLevelName);
            level.AddPlayerWinners(gp.playerId, 1);            
            Points.Save(points);
        }

        private IEnumerator<bool> StIdle()
        {
            while (true)
            {
                // mPlayers is set only by OnShow, so nothing is shown before that call.
                if (mPlayers != null)
                {
                    state.SetState(StShow);
                    break;
                }
                yield return true;
            }
            yield break;
        }
        private IEnumerator<bool> StShow()
        {
            List<WinnerData> datas = new List<WinnerData>();
            WinnerData currentWinner = null;
            // datas holds the current leaders and starts with player 0. Example: kills 3, 5, 5 and
            // deaths 1, 2, 2 give player 0 first, then player 1 alone on more kills, then player 2
            // tied with player 1, so the result is a draw.
            datas.Add(new WinnerData(0, mPlayers[0].killsCounter, mPlayers[0].deathCounter));
            for (int cnt = 1, max = mPlayers.Length; cnt < max; cnt++)
            {
                // A null entry ends the scan, so players after it are not compared.
                if (mPlayers[cnt] == null)
                {
                    break;
                }
                // Looks for a leader with the same kill count as this player.
                currentWinner = datas.Find((x) => 
                {
                    return x.countKills == mPlayers[cnt].killsCounter;
                });
                if (currentWinner != null)
                {
                    // Same kills and same deaths: a tie, so the player becomes another leader;
                    // more deaths are ignored.
                    if (currentWinner.countDie == mPlayers[cnt].deathCounter)
                    {
                        datas.Add(new WinnerData(
                            cnt,
                            mPlayers[cnt].killsCounter,
                            mPlayers[cnt].deathCounter
                        ));
                    }
                    else if (mPlayers[cnt].deathCounter < currentWinner.countDie)
                    {
                        // Same kills but fewer deaths: this player alone leads.
                        datas.Clear();
                        datas.Add(new WinnerData(
                            cnt,
                            mPlayers[cnt].killsCounter,
                            mPlayers[cnt].deathCounter
                        ));
                    }
                }
                else if (mPlayers[cnt].killsCounter > datas[datas.Count - 1].countKills)
                {
                    // No leader has this kill count and the player beats the last leader's kills,
                    // so the player alone leads; fewer kills are ignored.
                    datas.Clear();
                    datas.Add(new WinnerData(
                        cnt,
                        mPlayers[cnt].killsCounter,
                        mPlayers[cnt].deathCounter
                    ));
                }
            }

            // More than one leader is a draw: tied leaders get the draw card, the rest the normal
            // one, and no win is saved.
            if (datas.Count > 1)
            {
                for (int cnt = 0, max = playersUnit.Count; cnt < max; cnt ++)
                {
                    // Only active players get a card; the loop runs over playersUnit.Count, so
                    // mPlayers must be at least that long.
                    if (mPlayers[cnt].gameObject.activeSelf)
                    {
                        if (datas.Exists((x) => x.id == cnt))
                        {
                            playersUnit[cnt].OnShowDraw(mPlayers[cnt]);
                        }
                        else
                        {
                            playersUnit[cnt].OnShowNormal(mPlayers[cnt]);
                        }
                    }
                }
            }
            else
            {
                for (int cnt = 0, max = playersUnit.Count; cnt < max; cnt++)
                {
                    if (mPlayers[cnt].gameObject.activeSelf)
                    {
                        if (cnt == datas[0].id)
                        {
                            playersUnit[cnt].OnShowWinner(mPlayers[cnt]);
                            SaveStatisticsKillPoints(mPlayers[cnt]);
                        }
                        else
                        {
                            playersUnit[cnt].OnShowNormal(mPlayers[cnt]);
                        }
                    }
                }
            }

            // Stays here so the results are decided only once.
            while (true)
            {
                yield return true;
            }
            yield break;
        }
    }
}
