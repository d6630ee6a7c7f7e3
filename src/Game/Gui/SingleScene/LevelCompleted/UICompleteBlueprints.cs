/*
 * Shows the collected blueprint parts for the current level over a fixed total, such as 3 / 5.
 */
using Calretro.Game.Fx;
using Calretro.Game.SaveDatas.Map;
using Calretro.Game.SaveDatas.Map.Xml;
using Calretro.Game.Singleton;
using Calretro.Game.State;
using UnityEngine;
using UnityEngine.UI;

namespace Calretro.Game.Gui.SingleScene.LevelCompleted
{
    public class UICompleteBlueprints : IUIComplete
    {

        public int blueprintAllParts = 5;

        //=======================================================

        public override void Start()
        {
            base.Start();
        }

        public override void ShowResult()
        {
            Level lv = MapManager.instance.GetLevel(FxLoaderView.currentLevelName);
            // A missing level record, or one without blueprint data, shows 0 collected; with the
            // default total this reads 0 / 5.
            if (lv != null&& lv.blueprint != null )
            {
                txt.text = string.Format("{0} / {1}", lv.blueprint.collected, blueprintAllParts);
            }
            else txt.text = string.Format("0 / {0}", blueprintAllParts);
        }

        public override void HideResult() { }
    }
}
