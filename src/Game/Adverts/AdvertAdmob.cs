/*
 * Manages AdMob interstitial and rewarded video ads. LateUpdate keeps one request of each kind
 * alive and shows or hides a tagged object's "unit" child depending on whether a reward ad is
 * ready. Interstitials are shown only on every few calls, after a random number between
 * showCountMin and showCountMax. Failure, close or leaving events drop the current ad, so the next
 * LateUpdate requests a fresh one. When a reward is granted, the configured prefabs are spawned.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using Calretro.Game;
using Calretro.Game.Singleton;

namespace Calretro.Game.Adverts
{
    using GoogleMobileAds.Api;

    public class AdvertAdmob : SingleDontDestroy<AdvertAdmob>
    {
        /// <summary>
        /// A prefab spawned with this position and rotation when a rewarded video pays out.
        /// </summary>
        [Serializable]
        public class RewardedObject
        {
            public GameObject unit;
            public Vector3 position;
            public Quaternion rotation;
        }

        private static readonly string UnitIdInterstitial = "YOUR_ADMOB_INTERSTITIAL_UNIT_ID";
        private static readonly string UnitIdRewald = "unexpected_platform";
        private static readonly string appId = "YOUR_ADMOB_APP_ID";

        /// <summary>
        /// showCountMin and showCountMax bound how many ShowInterstitial calls pass between
        /// displays.
        /// </summary>
        public int showCountMin = 3;
        public int showCountMax = 4;

        public bool isDontShowInterstitial = false;
        public string rewardActivUntTag;

        public List<RewardedObject> rewardedObjects;

        private InterstitialAd interstitial;
        private RewardBasedVideoAd reward;

        private int countToShow;

        private GameObject rewardActivUnit;
        private GameObject rewardActivUnitChild;


        public bool isReward
        {
            get { return reward != null && reward.IsLoaded(); }
        }

        /// <summary>
        /// Random.value lies in [0,1], so with 3 and 4 the rounding gives 3 below 0.5 and 4 from
        /// 0.5 up.
        /// </summary>
        private int randomCountShow
        {
            get { return showCountMin + Mathf.RoundToInt(UnityEngine.Random.value * (showCountMax - showCountMin)); }
        }

        public void Start()
        {
            // Seeds Unity's random generator from the low bits of the clock ticks plus a small
            // random term, so the counts differ between runs.
            UnityEngine.Random.InitState((int)DateTime.Now.Ticks + (int)(UnityEngine.Random.value * 100f));
            MobileAds.Initialize(appId);
            countToShow = randomCountShow;

            interstitial = null;
            reward = null;
        }

        /// <summary>
        /// Requests are created only while their field is null, so at most one of each kind is in
        /// flight. The tagged object is searched for each frame until found. After that, its "unit"
        /// child is shown only while a reward ad is loaded. If that child is missing, it is not
        /// looked up again.
        /// </summary>
        public void LateUpdate()
        {
            RequestInterstitial();
            RequestReward();

            if(rewardActivUnit == null)
            {
                rewardActivUnit = GameObject.FindGameObjectWithTag(rewardActivUntTag);
                if (rewardActivUnit != null)
                {
                    Transform trans = rewardActivUnit.transform.Find("unit");
                    if (trans)
                    {
                        rewardActivUnitChild = trans.gameObject;
                    }
                }
            }
            else if(rewardActivUnitChild != null)
            {
                rewardActivUnitChild.SetActive(isReward);
            }
        }

        public void ShowInterstitial()
        {
            if (interstitial != null && interstitial.IsLoaded()) {
                // Only calls made while an ad is loaded count down. With countToShow 3, the third
                // such call shows the ad and draws a new count.
                if ((--countToShow) <= 0)
                {
                    countToShow = randomCountShow;
                    interstitial.Show();
                }
            }
        }

        private void RequestInterstitial()
        {
            // With this flag set, no interstitial is ever created, so ShowInterstitial never has
            // one to show.
            if (isDontShowInterstitial)
                return;

            if (interstitial == null)
            {
                interstitial = new InterstitialAd(UnitIdInterstitial);
                interstitial.OnAdLoaded += OnInterLoaded;
                interstitial.OnAdOpening += OnInterOpened;
                interstitial.OnAdFailedToLoad += OnInterFailedToLoad;
                interstitial.OnAdLeavingApplication += OnInterLeaving;
                interstitial.OnAdClosed += OnInterClosed;
                // Create an empty ad request.
                AdRequest request = new AdRequest.Builder().Build();
                // Load the interstitial with the request.
                interstitial.LoadAd(request);
            }
        }

        /// <summary>
        /// Detaches every handler and destroys the ad before clearing the field, so the next
        /// LateUpdate builds and loads a new one.
        /// </summary>
        private void DestroyInterstitial()
        {
            if (interstitial != null)
            {
                interstitial.OnAdLoaded -= OnInterLoaded;
                interstitial.OnAdOpening -= OnInterOpened;
                interstitial.OnAdFailedToLoad -= OnInterFailedToLoad;
                interstitial.OnAdLeavingApplication -= OnInterLeaving;
                interstitial.OnAdClosed -= OnInterClosed;

                interstitial.Destroy();
            }

            interstitial = null;
        }

        public void ShowReward()
        {
            if(isReward)
            {
                reward.Show();
            }
        }

        private void RequestReward()
        {
            if(reward == null)
            {
                // Uses the plugin's shared rewarded-video instance, so each request cycle
                // subscribes the handlers again on the same object.
                reward = RewardBasedVideoAd.Instance;
                reward.OnAdLoaded += OnRewardLoaded;
                reward.OnAdFailedToLoad += OnRewardFailedToLoad;
                reward.OnAdOpening += OnRewardOpened;
                reward.OnAdStarted += OnRewardStarted;
                reward.OnAdRewarded += OnRewardRewarded;
                reward.OnAdClosed += OnRewardClosed;
                reward.OnAdLeavingApplication += OnRewardLeaving;

                AdRequest request = new AdRequest.Builder().Build();
                this.reward.LoadAd(request, UnitIdRewald);
            }
        }

        /// <summary>
        /// Only unsubscribes and clears the field. The shared instance is not destroyed, and the
        /// next LateUpdate loads another ad on it.
        /// </summary>
        private void DestroyReward()
        {
            if(reward != null)
            {
                reward.OnAdLoaded -= OnRewardLoaded;
                reward.OnAdFailedToLoad -= OnRewardFailedToLoad;
                reward.OnAdOpening -= OnRewardOpened;
                reward.OnAdStarted -= OnRewardStarted;
                reward.OnAdRewarded -= OnRewardRewarded;
                reward.OnAdClosed -= OnRewardClosed;
                reward.OnAdLeavingApplication -= OnRewardLeaving;
            }

            reward = null;
        }

        private void OnInterLoaded(System.Object sender, EventArgs e)
        {

        }

        private void OnInterOpened(System.Object sender, EventArgs e)
        {

        }

        /// <summary>
        /// A failed load is dropped, so a new load is attempted on the next frame.
        /// </summary>
        private void OnInterFailedToLoad(System.Object sender, AdFailedToLoadEventArgs e)
        {
            DestroyInterstitial();
        }

        private void OnInterLeaving(System.Object sender, EventArgs e)
        {
            DestroyInterstitial();
        }

        private void OnInterClosed(System.Object sender, EventArgs e)
        {
            DestroyInterstitial();
        }

        public void OnRewardLoaded(System.Object sender, EventArgs args)
        {
        }

        public void OnRewardOpened(System.Object sender, EventArgs args)
        {
        }

        public void OnRewardStarted(System.Object sender, EventArgs args)
        {
        }

        public void OnRewardFailedToLoad(System.Object sender, AdFailedToLoadEventArgs args)
        {
            DestroyReward();
        }

        public void OnRewardClosed(System.Object sender, EventArgs args)
        {
            DestroyReward();
        }

        public void OnRewardLeaving(System.Object sender, EventArgs args)
        {
            DestroyReward();
        }

        /// <summary>
        /// Each configured prefab is cloned at its stored pose, and the clone is renamed after its
        /// source. The reward is then dropped so a new one gets loaded.
        /// </summary>
        public void OnRewardRewarded(System.Object sender, Reward args)
        {
            if(rewardedObjects != null)
            {
                foreach(RewardedObject it in rewardedObjects)
                {
                    GameObject clone = GameObject.Instantiate(it.unit, it.position, it.rotation);
                    clone.name = String.Format("[Admob Clone - {0}", it.unit.name);
                }
            }
            DestroyReward();
        }
    }
}
