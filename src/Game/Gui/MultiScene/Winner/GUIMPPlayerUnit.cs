/*
 * One player's result card on the winner screen. OnShowWinner, OnShowNormal or OnShowDraw stores
 * the player data and sets an animator flag. The idle state watches those flags, picks the winner,
 * draw or normal state, and fills in the player graphic and the kill and death counts. The chosen
 * state sets the frame and badges, then holds once the animator reaches its stop state.
 */
namespace Calretro.Game.Gui.MultiScene.Winner
{
    using Multiplayer.PlayerData;
    using State;
    using System.Collections;
    using System.Collections.Generic;
    using UnityEngine;
    using UnityEngine.UI;
    
    public class GUIMPPlayerUnit : MonoBehaviour
    {
        private Animator anim;
        private Text txtKills, txtDeaths;
        private GameObject winFrame, winBadge, drawBadge;
        private List<GameObject> gfxs = new List<GameObject>();
        private States state;
        private GUIMPlayer mPlayer;

        /// <summary>
        /// Tells a draw apart from a win, since both set the same isWinner flag.
        /// </summary>
        private bool isDraw;

        public void OnShowWinner(GUIMPlayer mp)
        {
            mPlayer = mp;
            isDraw = false;
            anim.SetBool("isWinner", true);
        }
        public void OnShowNormal(GUIMPlayer mp)
        {
            mPlayer = mp;
            isDraw = false;
            anim.SetBool("isNormal", true);
        }
        public void OnShowDraw(GUIMPlayer mp)
        {
            mPlayer = mp;
            isDraw = true;
            anim.SetBool("isWinner", true);
        }
        public void Awake()
        {
            anim = GetComponent<Animator>();

            txtKills = transform.Find("counter_left/stat_kill").GetComponent<Text>();
            txtDeaths = transform.Find("counter_right/stat_death").GetComponent<Text>();
            winFrame = transform.Find("frame_win").gameObject;
            winBadge = transform.Find("badge_win").gameObject;
            drawBadge = transform.Find("badge_draw").gameObject;
            
            Transform gfxs = transform.Find("gfx");
            Transform gfx = null;
            // Collects the gfx children named "1", "2" and so on, stopping at the first missing
            // number, so gfxs[i] is the child named i+1.
            for (int cnt = 1, max = gfxs.childCount + 1; cnt < max; cnt++)
            {
                gfx = gfxs.Find(cnt.ToString());
                if (gfx == null)
                {
                    break;
                }
                this.gfxs.Add(gfx.gameObject);
            }
        }
        public void Start()
        {
            state = new States(StIdle, true);
        }
        public void Update()
        {
            state.Update();
        }
        private IEnumerator<bool> StIdle()
        {
            while (true)
            {
                // isWinner is checked before isNormal, so if both were set the card shows as
                // winner or draw.
                if (anim.GetBool("isWinner"))
                {
                    if (isDraw)
                    {
                        state.SetState(StShowDraw);
                    }
                    else
                    {
                        state.SetState(StShowWinner);
                    }
                    break;
                }
                else if (anim.GetBool("isNormal"))
                {
                    state.SetState(StShowNormal);
                    break;
                }
                yield return true;
            }

            // Runs after the loop breaks, once the next state has been chosen; playerId indexes
            // gfxs directly, so player 0 shows the child named "1".
            gfxs[mPlayer.playerId].SetActive(true);
            txtKills.text = mPlayer.killsCounter.ToString();
            txtDeaths.text = mPlayer.deathCounter.ToString();

            yield break;
        }
        /// <summary>
        /// Shows the win frame and badge and hides the draw badge, then waits for
        /// Multi_DM_Stats_win_stop and stays in this state.
        /// </summary>
        private IEnumerator<bool> StShowWinner()
        {
            winFrame.SetActive(true);
            winBadge.SetActive(true);
            drawBadge.SetActive(false);
            while (!anim.GetCurrentAnimatorStateInfo(0).IsName("Multi_DM_Stats_win_stop"))
            {
                yield return true;
            }
            while (true)
            {
                yield return true;
            }
            yield break;
        }
        /// <summary>
        /// Like the winner state but with the draw badge; it waits on the same win stop animation
        /// state.
        /// </summary>
        private IEnumerator<bool> StShowDraw()
        {
            winFrame.SetActive(true);
            drawBadge.SetActive(true);
            winBadge.SetActive(false);
            while (!anim.GetCurrentAnimatorStateInfo(0).IsName("Multi_DM_Stats_win_stop"))
            {
                yield return true;
            }
            while (true)
            {
                yield return true;
            }
            yield break;
        }
        /// <summary>
        /// Changes no frame or badge; it only waits for Multi_DM_Stats_normal_stop and then stays.
        /// </summary>
        private IEnumerator<bool> StShowNormal()
        {            
            while (!anim.GetCurrentAnimatorStateInfo(0).IsName("Multi_DM_Stats_normal_stop"))
            {
                yield return true;
            }
            while (true)
            {
                yield return true;
            }
            yield break;
        }
    }
}
