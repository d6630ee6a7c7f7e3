/*
 * Wraps one Steam achievement. Build maps a SteamAchieveManager name to its Steam id, reads the
 * achieved flag, display name and description from SteamUserStats, and reconciles them with the
 * AchieveLocal record. Achieve and Reset then write the flag back to Steam. Build returns null for
 * a name without an id and for an id that Steam does not report.
 */
using Calretro.Game.Singleton;
using UnityEngine;
using Calretro.Game.SaveDatas.Achieve;
using Steamworks;

namespace Calretro.Game.SteamAchievements
{
    public class Achievement
    {
        public virtual string id { get; protected set; }
        public virtual bool isAchieved { get; protected set; }
        public virtual string name { get; protected set; }
        public virtual string desc { get; protected set; }		
        public virtual string secondName { get; protected set; }

        public static Achievement Build(SteamAchieveManager.AchieveNames name)
        {
            Achievement ach = null;

            string id = SteamAchieveManager.GetId(name);
            bool achieved = false;
            if (id == null)
            {
                Debug.LogWarningFormat("Wrong Achieve name!! [{0}]", name.ToString());
                return null;
            }
            // SteamUserStats.GetAchievement returns false for an id that the Steam app does not
            // define. Build turns that case into a null result.
            bool found = SteamUserStats.GetAchievement(id, out achieved);

            if (found) {
                ach = new Achievement();
                ach.name = SteamUserStats.GetAchievementDisplayAttribute(id, "name");
                ach.desc = SteamUserStats.GetAchievementDisplayAttribute(id, "desc");
                ach.isAchieved = achieved;
                ach.id = id;
                ach.secondName = name.ToString();

                if (SingleDontDestroy<AchieveLocal>.instance != null) {

                    // Runs only when AchieveLocal exists. If the local record already has this
                    // name, OnWaitForAdd is started as a coroutine on SteamAchieveManager, so that
                    // singleton must exist as well. Otherwise, an achievement Steam already
                    // reports as achieved is marked as added locally.
                    if (SingleDontDestroy<AchieveLocal>.instance.IsAchievementExist(ach.secondName))
                        SingleDontDestroy<SteamAchieveManager>.instance.StartCoroutine(SingleDontDestroy<SteamAchieveManager>.instance.OnWaitForAdd(name));
                    else if (ach.isAchieved)
                        SingleDontDestroy<AchieveLocal>.instance.SetAchieveAdded(ach.secondName);
                }
            }
            else {
                return null;
            }

            return ach;
        }
		
        public virtual void Achieve()
        {
            // Returning early stops repeated calls from sending the same achievement and upload
            // again.
            if (isAchieved) return;
			
            isAchieved = true;
            // SetAchievement changes the value held in the Steam client, and StoreStats uploads it
            // to the Steam servers.
            SteamUserStats.SetAchievement(id);
            SteamUserStats.StoreStats();
        }

        public virtual void Reset()
        {
            // Clears the achievement on Steam and the local flag whatever their current state.
            SteamUserStats.ClearAchievement(id);
            isAchieved = false;
        }
    }
}
