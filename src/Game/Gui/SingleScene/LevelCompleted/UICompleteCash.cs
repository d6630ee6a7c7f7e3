/*
 * Shows the map manager's collected coin count as the result text once the completion animation
 * reaches its result state.
 */
using Calretro.Game.SaveDatas.Map;
using Calretro.Game.Singleton;
using UnityEngine;

namespace Calretro.Game.Gui.SingleScene.LevelCompleted
{
    public class UICompleteCash : IUIComplete
    {
        public override void Start()
        {
            base.Start();
        }

        public override void ShowResult()
        {
            txt.text = MapManager.instance.coinsCollect.ToString();
        }

        public override void HideResult() { }
    }
}
