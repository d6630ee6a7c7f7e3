/*
 * Keeps unlocked achievement names in an XML file under the persistent data path. Awake loads it
 * once for the kept instance. Adding a name saves only when the name is new, and removing saves
 * only when something was removed. A missing file leaves an empty list until the first save.
 */
using Calretro.Game.Singleton;

namespace Calretro.Game.SaveDatas.Achieve
{
    /// <summary>
    /// Zapisane lokalnie odblokowane osiagniecia
    /// </summary>
    public class AchieveLocal : SingleDontDestroy<AchieveLocal>
    {
        private static readonly string DATA_MAP = "/Data/achieve.xml";

        private SaveCode<Xml.Achieves> achieves;

        public override void Awake()
        {
            base.Awake();
            if (instance != this)
                return;
            achieves = new SaveCode<Xml.Achieves>(DATA_MAP);
            achieves.Load();
        }

        public bool IsAchievementExist(string name)
        {
            return achieves.document.names.Contains(name);
        }

        public void SetAchieveAdded(string name)
        {
            if (IsAchievementExist(name))
                return;
            achieves.document.names.Add(name);
            achieves.Save();
        }

        public void RemoveAchieve(string name)
        {
            if (achieves.document.names.Remove(name))
                achieves.Save();
        }
    }
}
