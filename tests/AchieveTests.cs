/*
 * Checks that reaching an achievement twice on the menu raises the achievement event once and
 * stores once on Steam. It also checks that the achievement is kept in the local achievement data
 * and is still set on Steam after a restart, while one never reached stays unset.
 */
using Calretro.Game.SaveDatas.Achieve;
using Calretro.Game.SteamAchievements;
using Steamworks;
using UnityEngine;
using Xunit;

namespace Calretro.Tests
{
    public class AchieveTests
    {
        /// <summary>
        /// Returns the achieved flag that SteamUserStats.GetAchievement writes for the Steam id
        /// mapped from the name.
        /// </summary>
        static bool OnSteam(SteamAchieveManager.AchieveNames name)
        {
            bool achieved;
            SteamUserStats.GetAchievement(SteamAchieveManager.GetId(name), out achieved);
            return achieved;
        }

        [Fact]
        public void AnAchievementReachedTwiceUnlocksOnceIsKeptLocallyAndStored()
        {
            World.Menu();
            int shown = 0, stored = 0;
            // The two counters are hooked up only after the menu world is built, so only the
            // OnAchieve calls below are counted.
            SteamAchieveManager.instance.evtSetAchievement += n => shown++;
            Callback<UserAchievementStored_t>.Create(c => stored++);
            Engine.RunSeconds(2);
            SteamAchieveManager.instance.OnAchieve(SteamAchieveManager.AchieveNames.HGBadge1_1);
            SteamAchieveManager.instance.OnAchieve(SteamAchieveManager.AchieveNames.HGBadge1_1);
            Engine.RunSeconds(2);
            Assert.Equal(1, shown);
            Assert.Equal(1, stored);
            Assert.True(OnSteam(SteamAchieveManager.AchieveNames.HGBadge1_1));
            Assert.True(AchieveLocal.instance.IsAchievementExist("HGBadge1_1"));

            // Only the unlocked badge must still read as set after restarting; the neighbouring
            // badge shows that a restart unlocks nothing.
            World.Restart();
            Engine.RunSeconds(3);
            Assert.True(OnSteam(SteamAchieveManager.AchieveNames.HGBadge1_1));
            Assert.False(OnSteam(SteamAchieveManager.AchieveNames.HGBadge1_2));
        }
    }
}
