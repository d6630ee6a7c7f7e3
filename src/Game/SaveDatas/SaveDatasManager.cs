/*
 * Continues the game from the stored save point. Awake writes a default save point when none
 * loads. isSavePoint and OnLoadContinue read the file again on each call, and a default save point
 * counts as no save.
 */
using Calretro.Game.Fx;
using Calretro.Game.Singleton;

namespace Calretro.Game.SaveDatas
{
    /// <summary>
    /// Kontynuacja gry z zapisanego save point-a
    /// </summary>
    public class SaveDatasManager : SingleDontDestroy<SaveDatasManager>
    {
        /// <summary>
        /// Czy jest zapisany save point
        /// </summary>
        public bool isSavePoint
        {
            get
            {
                SavePoint.Xml.SavePoint savePoint = SavePoint.Xml.SavePoint.Load();
                return savePoint != null && !savePoint.isDefault;
            }
        }

        public override void Awake()
        {
            base.Awake();
            if (instance == this && SavePoint.Xml.SavePoint.Load() == null)
                SavePoint.Xml.SavePoint.SavePointDefault();
        }

        public void OnLoadContinue()
        {
            SavePoint.Xml.SavePoint savePoint = SavePoint.Xml.SavePoint.Load();
            if (savePoint == null || savePoint.isDefault)
                return;
            // With isOnlyLoadLevel set, only the level is loaded; otherwise the checkpoint is
            // restored before the scene load.
            if (!savePoint.isOnlyLoadLevel)
                SavePoint.SavePointData.MakeCheckpoint(savePoint);
            FxLoaderView.LoadScene(savePoint.levelName);
        }
    }
}
