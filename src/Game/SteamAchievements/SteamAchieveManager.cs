/*
 * Tracks game achievements against Steam user stats and a local save store, and applies the
 * Steam-side unlocks and resets in batches from Unity's frame loop. Start registers Steamworks
 * callbacks, but only once Steam is initialized. Update keeps requesting the current stats until a
 * request is accepted. When the stats arrive, OnUserStatsReceived builds one Achievement per enum
 * member into a dictionary keyed by the member's name. OnAchieve and OnReset write the local store
 * at once but only queue the Steam-side work, which Update flushes at most once per TIME_COUNT
 * seconds. IsAchieve reads the dictionary first and falls back to the local store only for names
 * the dictionary lacks.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

namespace Calretro.Game.SteamAchievements
{
    /// <summary>
    /// DisallowMultipleComponent makes Unity refuse a second copy of this component on the same
    /// GameObject.
    /// </summary>
    [DisallowMultipleComponent]
    public class SteamAchieveManager : Singleton.SingleDontDestroy<SteamAchieveManager>
    {
        /// <summary>
        /// Each member's ToString() name is the key into the achievements dictionary and into the
        /// local save store, so renaming a member changes which saved entry it reads and writes.
        /// The values run from 0 to 63 with no gaps. Unity serializes enum fields by their integer
        /// value, so renumbering existing members would remap any serialized field that holds one.
        /// New members therefore need new numbers rather than shifted ones.
        /// </summary>
        [System.Serializable]
        public enum AchieveNames
        {
            HGBadge1_1          =    0,
            HGBadge1_2          =    1,
            HGBadge1_3          =    2,
            HGBadge2_1          =    3,
            HGBadge2_2          =    4,
            HGBadge2_3          =    5,
            HGBadge2_4          =    6,
            HGBadge2_5          =    7,
            HGBadge3_1          =    8,
            HGUnboxing          =    9,
            HGNothingInteresting=   10,
            HGCashStash         =   11,
            HGWarez             =   12,
            HGMissingBarrel     =   13,
            HGEmptyBoxes        =   14,
            HGDirtyMoney        =   15,
            HGLunchBreak        =   16,
            HGWorstGunInStorage =   17,
            HGLetsBunny         =   18,
            HGAmmore            =   19,
            HGWallerExplorer    =   20,
            SimlJarNumber1      =   21,
            SimlJarNumber2      =   22,
            SimlJarNumber3      =   23,
            SimlJarNumber4      =   24,
            SimlJarNumber5      =   25,
            SimlJarNumber6      =   26,
            SimlJarNumber7      =   27,
            SimlJarNumber8      =   28,
            SimlJarNumber9      =   29,
            SimlJarNumber10     =   30,
            SimlJarNumber11     =   31,
            SimlJarNumber12     =   32,
            SimlNoJamInIt       =   33,
            SimlHotGuns         =   34,
            SimlMinigun         =   35,
            SimlAssaultRifle    =   36,
            SimlBlaster         =   37,
            SimlFlamethrower    =   38,
            SimlRepeater        =   39,
            SimlHotRifle        =   40,
            SimlPlasmaGun       =   41,
            SimlImpulser        =   42,
            SimlWtfish          =   43,
            HGBoxBasher         =   44,
            HGGetThatChoppa     =   45,
            HGBadge1            =   46,
            HGBadge2            =   47,
            HGBadge3            =   48,
            HGBadge4            =   49,
            HGBadge5            =   50,
            HGBadge6            =   51,
            HGBadge7            =   52,
            HGBadge8            =   53,
            /// <summary>
            /// Jar entries 13 to 20 take numbers after the badge group, so the Jar series is not
            /// one contiguous numeric range. Code that finds all Jar members by value range would
            /// miss them.
            /// </summary>
            SimlJarNumber13     =   54,
            SimlJarNumber14     =   55,
            SimlJarNumber15     =   56,
            SimlJarNumber16     =   57,
            SimlJarNumber17     =   58,
            SimlJarNumber18     =   59,
            SimlJarNumber19     =   60,
            SimlJarNumber20     =   61,
            MDTheAstronaut      =   62,
            MDWheresTheDummy    =   63,
        }

        /// <summary>
        /// Raised only by OnAchieve, with the unlocked name. It fires only when neither the
        /// Steam-side Achievement nor the local store had the name before that call, so repeat
        /// unlocks of the same name do not raise it again.
        /// </summary>
        public event System.Action<AchieveNames> evtSetAchievement;

        /// <summary>
        /// Queue entry that pairs an achievement with an optional callback. During its next flush,
        /// Update calls Achieve() on the achievement and then runs the callback if one is set.
        /// </summary>
        protected class UpdateAchieve
        {
            public Achievement achievement;
            public System.Action action;

            public UpdateAchieve(Achievement achievement, System.Action action)
            {
                this.achievement = achievement;
                this.action = action;
            }
        }

        /// <summary>
        /// Represents the Steam App which is utilizing the SteamworksUnity package.
        /// </summary>
        private Steamworks.CGameID gameId;
        /// <summary>
        /// Represents the callback for receiving the stats from the local user.
        /// </summary>
        protected Steamworks.Callback<Steamworks.UserStatsReceived_t> userStatsReceived;
        /// <summary>
        /// Represents the callback for storing the stats from the local user.
        /// </summary>
        protected Steamworks.Callback<Steamworks.UserStatsStored_t> userStatsStored;
        /// <summary>
        /// Represents the callback for storing an achievement from the local user.
        /// </summary>
        protected Steamworks.Callback<Steamworks.UserAchievementStored_t> userAchievementStored;

        /// <summary>
        /// Represents the username of the local user.
        /// </summary>
        protected string userName;
        /// <summary>
        /// Flags that we are in the process of requesting the
        /// stats from Steamworks.NET.
        /// </summary>
        protected bool requestStats;

        /// <summary>
        /// Achievements.
        /// </summary>
        protected Dictionary<string, Achievement> achievements = new Dictionary<string, Achievement>();

        /// <summary>
        /// Minimum number of seconds between two flushes of the pending queues in Update.
        /// </summary>
        protected static readonly float TIME_COUNT = 1f;
        /// <summary>
        /// Time.time at which the next flush may run. It starts at 0, so the first Update pass that
        /// gets past the stats request flushes at once.
        /// </summary>
        protected float timeCount = 0f;
        /// <summary>
        /// Pending unlocks added by OnAchieve. Update processes them in insertion order and then
        /// clears the whole list.
        /// </summary>
        protected LinkedList<UpdateAchieve> currentAchieve = new LinkedList<UpdateAchieve>();
        /// <summary>
        /// Pending resets added by OnReset. They are processed after all pending unlocks in the
        /// same flush.
        /// </summary>
        protected LinkedList<Achievement> resetAchieve = new LinkedList<Achievement>();


        /// <summary>
        /// Builds a new list on every access. Adding or removing items in it does not touch the
        /// dictionary, but the Achievement objects it holds are the same instances the manager
        /// queues and flushes. The list is empty until the stats callback has filled the
        /// dictionary.
        /// </summary>
        public List<Achievement> allAchievements { get { return new List<Achievement>(this.achievements.Values); } }

        /// <summary>
        /// Activa el logro indicado.
        /// </summary>
        /// <param name="name">Nombre del logro.</param>
        public void OnAchieve(AchieveNames name, System.Action actionEvent = null)
        {
            bool prevAchieved = false;
            bool prevLocalAchieved = false;

            Achievement a = null;
            // The dictionary is empty until OnUserStatsReceived gets an OK result, and a member
            // whose Build returned null is never added. In either case nothing is queued here, so
            // actionEvent is never invoked and only the local store records the unlock.
            if (achievements.TryGetValue(name.ToString(), out a) == true)
            {
                // Read before queueing, because the Achieve() call for this entry runs later in
                // Update. The value therefore reflects the state before this unlock.
                prevAchieved = a.isAchieved;

                // Queued even when the achievement is already achieved. A repeat call still runs
                // Achieve() and its actionEvent on the next flush; it just does not raise the
                // event.
                currentAchieve.AddLast(new UpdateAchieve(a, actionEvent));
            }

            // The local store is updated on every call, with no check on Steam. An unlock made
            // while Steam is unavailable is still recorded locally.
            if (Singleton.SingleDontDestroy<SaveDatas.Achieve.AchieveLocal>.instance != null)
            {
                // Checked before SetAchieveAdded so that the result reports the local state as it
                // was before this call.
                prevLocalAchieved = Singleton.SingleDontDestroy<SaveDatas.Achieve.AchieveLocal>.instance.IsAchievementExist(name.ToString());

                Singleton.SingleDontDestroy<SaveDatas.Achieve.AchieveLocal>.instance.SetAchieveAdded(name.ToString());
            }

            // Example: on the first unlock with stats loaded, prevAchieved and prevLocalAchieved
            // are both false, so listeners are notified. A second call finds the name in the local
            // store, sets prevLocalAchieved to true and skips the event. Before stats load,
            // prevAchieved stays false and the local store alone decides.
            if (evtSetAchievement != null && prevAchieved == false && prevLocalAchieved == false)
            {
                evtSetAchievement(name);
            }
        }

        /// <summary>
        /// Being an IEnumerator, this does nothing unless it is run with StartCoroutine. It then
        /// waits one second of scaled game time and unlocks with no callback. It does not resume
        /// while Time.timeScale is 0.
        /// </summary>
        public IEnumerator OnWaitForAdd(AchieveNames name)
        {
            yield return new WaitForSeconds(1);
            this.OnAchieve(name);
        }

        /// <summary>
        /// Resetea el logro indicado.
        /// </summary>
        /// <param name="achieve">Logro.</param>
        public void OnReset(Achievement achieve)
        {
            // achieve must not be null. It is dereferenced below through secondName when the local
            // store exists, and again by Reset() when Update flushes. The Steam-side reset waits
            // for the next flush, while the local entry is removed at once.
            resetAchieve.AddLast(achieve);


            if (Singleton.SingleDontDestroy<SaveDatas.Achieve.AchieveLocal>.instance != null)
            {
                // Removes the entry keyed by secondName, not by an enum name. OnAchieve writes
                // entries under the enum member's ToString() value, so the entry it wrote is
                // removed here only when secondName equals that string.
                Singleton.SingleDontDestroy<SaveDatas.Achieve.AchieveLocal>.instance.RemoveAchieve(achieve.secondName);
            }
        }

        /// <summary>
        /// The dictionary wins whenever it holds the name, so after stats have loaded the local
        /// store is not consulted for that name. Before the stats load, or for a member Build
        /// skipped, the local store decides. With no local store instance the result is false.
        /// </summary>
        public bool IsAchieve(AchieveNames name)
        {
            bool isAchieve = false;

            Achievement a = null;
            if (achievements.TryGetValue(name.ToString(), out a) == true)
            {
                isAchieve = a.isAchieved;
            }
            else 
            {
                if (Singleton.SingleDontDestroy<SaveDatas.Achieve.AchieveLocal>.instance != null)
                {
                    isAchieve = Singleton.SingleDontDestroy<SaveDatas.Achieve.AchieveLocal>.instance.IsAchievementExist(name.ToString());
                }
            }

            return isAchieve;
        }


        /// <summary>
        /// Occurs when the stats from the local user are received.
        /// Gets the achievements from Steamworks.NET.
        /// </summary>
        /// <param name="callback"></param>
        private void OnUserStatsReceived(Steamworks.UserStatsReceived_t callback)
        {
            if (SteamManager.Initialized == false)
            {
                return;
            }

            // Ignore if it's not for this app.
            if ((ulong)this.gameId != callback.m_nGameID)
            {
                return;
            }

            // On any result other than OK the dictionary stays empty. Every later OnAchieve call
            // then reaches only the local store, and IsAchieve answers from it.
            if (callback.m_eResult == Steamworks.EResult.k_EResultOK)
            {
                Achievement a = null;
                // Each block builds one Achievement and skips it when Build returns null. Every
                // AchieveNames member appears exactly once, though not in the enum's order.
                // Dictionary.Add throws ArgumentException for a key that is already present, so
                // this sequence expects an empty dictionary.
                a = Achievement.Build(AchieveNames.HGBadge1_1);
                if (a != null)
                    this.achievements.Add(AchieveNames.HGBadge1_1.ToString(), a);

                a = Achievement.Build(AchieveNames.HGBadge1_2);
                if (a != null)
                    this.achievements.Add(AchieveNames.HGBadge1_2.ToString(), a);

                a = Achievement.Build(AchieveNames.HGBadge2_1);
                if (a != null)
                    this.achievements.Add(AchieveNames.HGBadge2_1.ToString(), a);

                a = Achievement.Build(AchieveNames.HGBadge1_3);
                if (a != null)
                    this.achievements.Add(AchieveNames.HGBadge1_3.ToString(), a);

                a = Achievement.Build(AchieveNames.HGBadge2_4);
                if (a != null)
                    this.achievements.Add(AchieveNames.HGBadge2_4.ToString(), a);

                a = Achievement.Build(AchieveNames.HGBadge2_5);
                if (a != null)
                    this.achievements.Add(AchieveNames.HGBadge2_5.ToString(), a);

                a = Achievement.Build(AchieveNames.HGBadge2_3);
                if (a != null)
                    this.achievements.Add(AchieveNames.HGBadge2_3.ToString(), a);

                a = Achievement.Build(AchieveNames.HGBadge2_2);
                if (a != null)
                    this.achievements.Add(AchieveNames.HGBadge2_2.ToString(), a);

                a = Achievement.Build(AchieveNames.HGLunchBreak);
                if (a != null)
                    this.achievements.Add(AchieveNames.HGLunchBreak.ToString(), a);
                
                a = Achievement.Build(AchieveNames.HGWorstGunInStorage);
                if (a != null)
                    this.achievements.Add(AchieveNames.HGWorstGunInStorage.ToString(), a);

                a = Achievement.Build(AchieveNames.HGLetsBunny);
                if (a != null)
                    this.achievements.Add(AchieveNames.HGLetsBunny.ToString(), a);

                a = Achievement.Build(AchieveNames.HGAmmore);
                if (a != null)
                    this.achievements.Add(AchieveNames.HGAmmore.ToString(), a);

                a = Achievement.Build(AchieveNames.HGWallerExplorer);
                if (a != null)
                    this.achievements.Add(AchieveNames.HGWallerExplorer.ToString(), a);

                a = Achievement.Build(AchieveNames.HGBadge3_1);
                if (a != null)
                    this.achievements.Add(AchieveNames.HGBadge3_1.ToString(), a);

                a = Achievement.Build(AchieveNames.HGUnboxing);
                if (a != null)
                    this.achievements.Add(AchieveNames.HGUnboxing.ToString(), a);

                a = Achievement.Build(AchieveNames.HGNothingInteresting);
                if (a != null)
                    this.achievements.Add(AchieveNames.HGNothingInteresting.ToString(), a);

                a = Achievement.Build(AchieveNames.HGCashStash);
                if (a != null)
                    this.achievements.Add(AchieveNames.HGCashStash.ToString(), a);

                a = Achievement.Build(AchieveNames.HGWarez);
                if (a != null)
                    this.achievements.Add(AchieveNames.HGWarez.ToString(), a);

                a = Achievement.Build(AchieveNames.HGMissingBarrel);
                if (a != null)
                    this.achievements.Add(AchieveNames.HGMissingBarrel.ToString(), a);

                a = Achievement.Build(AchieveNames.HGEmptyBoxes);
                if (a != null)
                    this.achievements.Add(AchieveNames.HGEmptyBoxes.ToString(), a);

                a = Achievement.Build(AchieveNames.HGDirtyMoney);
                if (a != null)
                    this.achievements.Add(AchieveNames.HGDirtyMoney.ToString(), a);

                a = Achievement.Build(AchieveNames.HGBoxBasher);
                if (a != null)
                    this.achievements.Add(AchieveNames.HGBoxBasher.ToString(), a);

                a = Achievement.Build(AchieveNames.HGGetThatChoppa);
                if (a != null)
                    this.achievements.Add(AchieveNames.HGGetThatChoppa.ToString(), a);

                a = Achievement.Build(AchieveNames.MDTheAstronaut);
                if (a != null)
                    this.achievements.Add(AchieveNames.MDTheAstronaut.ToString(), a);

                a = Achievement.Build(AchieveNames.MDWheresTheDummy);
                if (a != null)
                    this.achievements.Add(AchieveNames.MDWheresTheDummy.ToString(), a);

                a = Achievement.Build(AchieveNames.HGBadge1);
                if (a != null)
                    this.achievements.Add(AchieveNames.HGBadge1.ToString(), a);

                a = Achievement.Build(AchieveNames.HGBadge2);
                if (a != null)
                    this.achievements.Add(AchieveNames.HGBadge2.ToString(), a);

                a = Achievement.Build(AchieveNames.HGBadge3);
                if (a != null)
                    this.achievements.Add(AchieveNames.HGBadge3.ToString(), a);

                a = Achievement.Build(AchieveNames.HGBadge4);
                if (a != null)
                    this.achievements.Add(AchieveNames.HGBadge4.ToString(), a);

                a = Achievement.Build(AchieveNames.HGBadge5);
                if (a != null)
                    this.achievements.Add(AchieveNames.HGBadge5.ToString(), a);

                a = Achievement.Build(AchieveNames.HGBadge6);
                if (a != null)
                    this.achievements.Add(AchieveNames.HGBadge6.ToString(), a);

                a = Achievement.Build(AchieveNames.HGBadge7);
                if (a != null)
                    this.achievements.Add(AchieveNames.HGBadge7.ToString(), a);

                a = Achievement.Build(AchieveNames.HGBadge8);
                if (a != null)
                    this.achievements.Add(AchieveNames.HGBadge8.ToString(), a);

                // Keys are enum names, not the GetId strings. For example, SimlJarNumber1 is
                // stored under "SimlJarNumber1", so lookups elsewhere must use name.ToString().
                a = Achievement.Build(AchieveNames.SimlJarNumber1);
                if (a != null)
                    this.achievements.Add(AchieveNames.SimlJarNumber1.ToString(), a);

                a = Achievement.Build(AchieveNames.SimlJarNumber2);
                if (a != null)
                    this.achievements.Add(AchieveNames.SimlJarNumber2.ToString(), a);

                a = Achievement.Build(AchieveNames.SimlJarNumber3);
                if (a != null)
                    this.achievements.Add(AchieveNames.SimlJarNumber3.ToString(), a);

                a = Achievement.Build(AchieveNames.SimlJarNumber4);
                if (a != null)
                    this.achievements.Add(AchieveNames.SimlJarNumber4.ToString(), a);

                a = Achievement.Build(AchieveNames.SimlJarNumber5);
                if (a != null)
                    this.achievements.Add(AchieveNames.SimlJarNumber5.ToString(), a);

                a = Achievement.Build(AchieveNames.SimlJarNumber6);
                if (a != null)
                    this.achievements.Add(AchieveNames.SimlJarNumber6.ToString(), a);

                a = Achievement.Build(AchieveNames.SimlJarNumber7);
                if (a != null)
                    this.achievements.Add(AchieveNames.SimlJarNumber7.ToString(), a);

                a = Achievement.Build(AchieveNames.SimlJarNumber8);
                if (a != null)
                    this.achievements.Add(AchieveNames.SimlJarNumber8.ToString(), a);

                a = Achievement.Build(AchieveNames.SimlJarNumber9);
                if (a != null)
                    this.achievements.Add(AchieveNames.SimlJarNumber9.ToString(), a);

                a = Achievement.Build(AchieveNames.SimlJarNumber10);
                if (a != null)
                    this.achievements.Add(AchieveNames.SimlJarNumber10.ToString(), a);

                a = Achievement.Build(AchieveNames.SimlJarNumber11);
                if (a != null)
                    this.achievements.Add(AchieveNames.SimlJarNumber11.ToString(), a);

                a = Achievement.Build(AchieveNames.SimlJarNumber12);
                if (a != null)
                    this.achievements.Add(AchieveNames.SimlJarNumber12.ToString(), a);

                a = Achievement.Build(AchieveNames.SimlJarNumber13);
                if (a != null)
                    this.achievements.Add(AchieveNames.SimlJarNumber13.ToString(), a);

                a = Achievement.Build(AchieveNames.SimlJarNumber14);
                if (a != null)
                    this.achievements.Add(AchieveNames.SimlJarNumber14.ToString(), a);

                a = Achievement.Build(AchieveNames.SimlJarNumber15);
                if (a != null)
                    this.achievements.Add(AchieveNames.SimlJarNumber15.ToString(), a);

                a = Achievement.Build(AchieveNames.SimlJarNumber16);
                if (a != null)
                    this.achievements.Add(AchieveNames.SimlJarNumber16.ToString(), a);

                a = Achievement.Build(AchieveNames.SimlJarNumber17);
                if (a != null)
                    this.achievements.Add(AchieveNames.SimlJarNumber17.ToString(), a);

                a = Achievement.Build(AchieveNames.SimlJarNumber18);
                if (a != null)
                    this.achievements.Add(AchieveNames.SimlJarNumber18.ToString(), a);

                a = Achievement.Build(AchieveNames.SimlJarNumber19);
                if (a != null)
                    this.achievements.Add(AchieveNames.SimlJarNumber19.ToString(), a);

                a = Achievement.Build(AchieveNames.SimlJarNumber20);
                if (a != null)
                    this.achievements.Add(AchieveNames.SimlJarNumber20.ToString(), a);
                
                a = Achievement.Build(AchieveNames.SimlNoJamInIt);
                if (a != null)
                    this.achievements.Add(AchieveNames.SimlNoJamInIt.ToString(), a);

                a = Achievement.Build(AchieveNames.SimlHotGuns);
                if (a != null)
                    this.achievements.Add(AchieveNames.SimlHotGuns.ToString(), a);

                a = Achievement.Build(AchieveNames.SimlMinigun);
                if (a != null)
                    this.achievements.Add(AchieveNames.SimlMinigun.ToString(), a);

                a = Achievement.Build(AchieveNames.SimlAssaultRifle);
                if (a != null)
                    this.achievements.Add(AchieveNames.SimlAssaultRifle.ToString(), a);

                a = Achievement.Build(AchieveNames.SimlBlaster);
                if (a != null)
                    this.achievements.Add(AchieveNames.SimlBlaster.ToString(), a);

                a = Achievement.Build(AchieveNames.SimlFlamethrower);
                if (a != null)
                    this.achievements.Add(AchieveNames.SimlFlamethrower.ToString(), a);

                a = Achievement.Build(AchieveNames.SimlRepeater);
                if (a != null)
                    this.achievements.Add(AchieveNames.SimlRepeater.ToString(), a);

                a = Achievement.Build(AchieveNames.SimlHotRifle);
                if (a != null)
                    this.achievements.Add(AchieveNames.SimlHotRifle.ToString(), a);

                a = Achievement.Build(AchieveNames.SimlPlasmaGun);
                if (a != null)
                    this.achievements.Add(AchieveNames.SimlPlasmaGun.ToString(), a);

                a = Achievement.Build(AchieveNames.SimlImpulser);
                if (a != null)
                    this.achievements.Add(AchieveNames.SimlImpulser.ToString(), a);

                a = Achievement.Build(AchieveNames.SimlWtfish);
                if (a != null)
                    this.achievements.Add(AchieveNames.SimlWtfish.ToString(), a);
            }
        }

        /// <summary>
        /// Occurs when the stats from the local user are stored.
        /// </summary>
        /// <param name="pCallback"></param>
        private void OnUserStatsStored(Steamworks.UserStatsStored_t pCallback)
        {
        }
        /// <summary>
        /// Occurs when an achievement is stored for the local user.
        /// </summary>
        /// <param name="pCallback"></param>
        private void OnAchievementStored(Steamworks.UserAchievementStored_t pCallback)
        {
            // Only filters callbacks down to this app's id; the matching branch does no further
            // work.
            if ((ulong)this.gameId == pCallback.m_nGameID)
            {
            }
        }

        /// <summary>
        /// Maps each member to its id string through one case per member, for all 64 members. The
        /// id prefix does not always match the enum prefix: HGAmmore gives ACHI_MD_AMMORE and
        /// HGBoxBasher gives ACHI_MD_BOXBASHER. Find an id by its member, not by its prefix. The
        /// Siml ids use the mixed-case "SiML", and these strings are returned exactly as written.
        /// </summary>
        public static string GetId(AchieveNames name)
        {
            switch (name)
            {
                case AchieveNames.HGBadge1_1:
                    return "ACHI_HG_BADGE1_1";
                case AchieveNames.HGBadge1_2:
                    return "ACHI_HG_BADGE1_2";
                case AchieveNames.HGBadge1_3:
                    return "ACHI_HG_BADGE1_3";
                case AchieveNames.HGBadge2_1:
                    return "ACHI_HG_BADGE2_1";
                case AchieveNames.HGBadge2_2:
                    return "ACHI_HG_BADGE2_2";
                case AchieveNames.HGBadge2_3:
                    return "ACHI_HG_BADGE2_3";
                case AchieveNames.HGBadge2_4:
                    return "ACHI_HG_BADGE2_4";
                case AchieveNames.HGBadge2_5:
                    return "ACHI_HG_BADGE2_5";

                case AchieveNames.HGBadge3_1:
                    return "ACHI_HG_BADGE3_1";

                case AchieveNames.HGUnboxing:
                    return "ACHI_HG_UNBOXING";
                case AchieveNames.HGNothingInteresting:
                    return "ACHI_HG_NOTHINGINTERESTING";
                case AchieveNames.HGCashStash:
                    return "ACHI_HG_CASHSTASH";
                case AchieveNames.HGWarez:
                    return "ACHI_HG_WAREZ";
                case AchieveNames.HGMissingBarrel:
                    return "ACHI_HG_MISSINGBARREL";
                case AchieveNames.HGEmptyBoxes:
                    return "ACHI_HG_EMPTYBOXES";
                case AchieveNames.HGDirtyMoney:
                    return "ACHI_HG_DIRTYMONEY";
                case AchieveNames.HGLunchBreak:
                    return "ACHI_HG_LUNCHBREAK";
                case AchieveNames.HGWorstGunInStorage:
                    return "ACHI_HG_WORSTGUN";
                case AchieveNames.HGLetsBunny:
                    return "ACHI_HG_LETSBUNNY";
                case AchieveNames.HGAmmore:
                    return "ACHI_MD_AMMORE";
                case AchieveNames.HGWallerExplorer:
                    return "ACHI_MD_WALLEREXPLORER";
                case AchieveNames.HGBoxBasher:
                    return "ACHI_MD_BOXBASHER";
                case AchieveNames.HGGetThatChoppa:
                    return "ACHI_MD_GETTHATCHOPPA";

                case AchieveNames.MDTheAstronaut:
                    return "ACHI_MD_ASTRONAUT";
                case AchieveNames.MDWheresTheDummy:
                    return "ACHI_MD_THEDUMMY";

                case AchieveNames.HGBadge1:
                    return "ACHI_HG_BADGE1";
                case AchieveNames.HGBadge2:
                    return "ACHI_HG_BADGE2";
                case AchieveNames.HGBadge3:
                    return "ACHI_HG_BADGE3";
                case AchieveNames.HGBadge4:
                    return "ACHI_HG_BADGE4";
                case AchieveNames.HGBadge5:
                    return "ACHI_HG_BADGE5";
                case AchieveNames.HGBadge6:
                    return "ACHI_HG_BADGE6";
                case AchieveNames.HGBadge7:
                    return "ACHI_HG_BADGE7";
                case AchieveNames.HGBadge8:
                    return "ACHI_HG_BADGE8";

                case AchieveNames.SimlJarNumber1:
                    return "ACHI_SiML_JAR1";
                case AchieveNames.SimlJarNumber2:
                    return "ACHI_SiML_JAR2";
                case AchieveNames.SimlJarNumber3:
                    return "ACHI_SiML_JAR3";
                case AchieveNames.SimlJarNumber4:
                    return "ACHI_SiML_JAR4";
                case AchieveNames.SimlJarNumber5:
                    return "ACHI_SiML_JAR5";
                case AchieveNames.SimlJarNumber6:
                    return "ACHI_SiML_JAR6";
                case AchieveNames.SimlJarNumber7:
                    return "ACHI_SiML_JAR7";
                case AchieveNames.SimlJarNumber8:
                    return "ACHI_SiML_JAR8";
                case AchieveNames.SimlJarNumber9:
                    return "ACHI_SiML_JAR9";
                case AchieveNames.SimlJarNumber10:
                    return "ACHI_SiML_JAR10";
                case AchieveNames.SimlJarNumber11:
                    return "ACHI_SiML_JAR11";
                case AchieveNames.SimlJarNumber12:
                    return "ACHI_SiML_JAR12";
                case AchieveNames.SimlJarNumber13:
                    return "ACHI_SiML_JAR13";
                case AchieveNames.SimlJarNumber14:
                    return "ACHI_SiML_JAR14";
                case AchieveNames.SimlJarNumber15:
                    return "ACHI_SiML_JAR15";
                case AchieveNames.SimlJarNumber16:
                    return "ACHI_SiML_JAR16";
                case AchieveNames.SimlJarNumber17:
                    return "ACHI_SiML_JAR17";
                case AchieveNames.SimlJarNumber18:
                    return "ACHI_SiML_JAR18";
                case AchieveNames.SimlJarNumber19:
                    return "ACHI_SiML_JAR19";
                case AchieveNames.SimlJarNumber20:
                    return "ACHI_SiML_JAR20";

                case AchieveNames.SimlNoJamInIt:
                    return "ACHI_SiML_NOJAM";
                case AchieveNames.SimlHotGuns:
                    return "ACHI_SiML_HOTGUNS";

                case AchieveNames.SimlMinigun:
                    return "ACHI_SiML_MINIGUN";
                case AchieveNames.SimlAssaultRifle:
                    return "ACHI_SiML_ASSAULTRIFLE";
                case AchieveNames.SimlBlaster:
                    return "ACHI_SiML_BLASTER";
                case AchieveNames.SimlFlamethrower:
                    return "ACHI_SiML_FLAMETHROWER";
                case AchieveNames.SimlRepeater:
                    return "ACHI_SiML_REPEATER";
                case AchieveNames.SimlHotRifle:
                    return "ACHI_SiML_HOTRIFLE";
                case AchieveNames.SimlPlasmaGun:
                    return "ACHI_SiML_PLASMAGUN";
                case AchieveNames.SimlImpulser:
                    return "ACHI_SiML_IMPULSER";
                case AchieveNames.SimlWtfish:
                    return "ACHI_SiML_WTFISH";

                // Reached only for an integer cast to AchieveNames that matches no member, for
                // example (AchieveNames)64. Callers get null in that case.
                default:
                    return null;
            }
        }

        public void Start()
        {
            // When Steam is not initialized, no game id, user name or callbacks are set up. Update
            // also returns early in that case, so the manager stays idle apart from the
            // local-store writes in OnAchieve and OnReset.
            if (SteamManager.Initialized == false)
            {
                return;
            }

            // Stored so the stats callback can discard results that carry another app's id.
            this.gameId = new Steamworks.CGameID(Steamworks.SteamUtils.GetAppID());
            this.userName = Steamworks.SteamFriends.GetPersonaName();

            // False makes the next Update pass call RequestCurrentStats.
            this.requestStats = false;


            // The callback objects are kept in fields so they stay referenced while the manager
            // lives. OnUserStatsReceived is the handler that fills the dictionary once the stats
            // request made in Update completes.
            this.userStatsReceived = Steamworks.Callback<Steamworks.UserStatsReceived_t>.Create(OnUserStatsReceived);
            // Creates a callback which is executed when the stats from the local user are stored.
            this.userStatsStored = Steamworks.Callback<Steamworks.UserStatsStored_t>.Create(OnUserStatsStored);
            this.userAchievementStored = Steamworks.Callback<Steamworks.UserAchievementStored_t>.Create(OnAchievementStored);
        }

        public void Update()
        {
            // While Steam is not initialized, the queues are never flushed. Entries added by
            // OnAchieve and OnReset wait until a later pass gets past this check.
            if (SteamManager.Initialized == false)
            {
                return;
            }


            if (this.requestStats == false)
            {
                // Is Steam loaded? If not, we can't get stats.
                if (SteamManager.Initialized == false)
                {
                    this.requestStats = true;
                    return;
                }

                // The bool result of RequestCurrentStats is stored. A false result leaves the flag
                // false and retries on the next frame; once the result is true, no further request
                // is made.
                this.requestStats = Steamworks.SteamUserStats.RequestCurrentStats();
            }

            // Throttle example with TIME_COUNT at 1: a pass at Time.time 2.3 sets timeCount to
            // 3.3, and every frame before 3.3 returns here. Queued work therefore waits at most
            // about one second before it runs.
            if (Time.time < timeCount)
                return;
            timeCount = Time.time + TIME_COUNT;

            // Each queued unlock runs Achieve() and then its callback. A callback must not call
            // OnAchieve synchronously, because adding to currentAchieve while this loop enumerates
            // it throws InvalidOperationException. Any exception stops the loop before Clear, so
            // every entry, including ones already run, stays queued for the next flush.
            foreach(UpdateAchieve ua in currentAchieve)
            {
                ua.achievement.Achieve();
                if (ua.action != null)
                    ua.action();
            }

            // Cleared once after the loop rather than per entry, so the batch is dropped only
            // after every entry in it has run.
            currentAchieve.Clear();

            // Resets run after the unlocks in the same flush. If an unlock and a reset of the same
            // achievement are queued within one window, the reset is applied last.
            foreach (Achievement achievement in resetAchieve)
            {
                achievement.Reset();
            }

            // Cleared after the loop for the same reason as currentAchieve. An exception in
            // Reset() leaves all pending resets queued for the next flush.
            resetAchieve.Clear();
        }
    }
}
