// Stand-in for the maker's BRIRARA_Lib plug-in (ads, Google Play sign-in and leaderboards, store
// page, analytics events): no service is reached; each call is printed with Debug.Log.
using System.Collections.Generic;
using GoogleMobileAds.Api;
using UnityEngine;

namespace BRIRARA_Lib
{
    public static class brirara_Lib
    {
        public static GoogleMobileAdsController googleMobileAdsController = new GoogleMobileAdsController();
        public static FbEvent fbEvent = new FbEvent();
        public static bool isConnectedToGooglePlayService;
        static readonly Dictionary<string, int> bestScores = new Dictionary<string, int>();

        public static void LoginGooglePlayService()
        {
            isConnectedToGooglePlayService = true;
            Debug.Log("Google Play: signed in");
        }

        public static void ReportScore(string leaderboardId, int score)
        {
            if (!bestScores.TryGetValue(leaderboardId, out int best) || score > best) bestScores[leaderboardId] = score;
            Debug.Log("Google Play: score " + score + " reported to " + leaderboardId);
        }

        public static void ShowLeaderBoard(string leaderboardId)
        {
            bestScores.TryGetValue(leaderboardId, out int best);
            Debug.Log("Google Play: leaderboard " + leaderboardId + ", best score " + best);
        }

        public static void Rate()
        {
            Debug.Log("Store: the game's page opens to rate it");
        }
    }

    public class GoogleMobileAdsController
    {
        public RewardBasedVideoAd rewardBasedVideo = new RewardBasedVideoAd();

        public GoogleMobileAdsController()
        {
            RequestRewardVideo();
        }

        public void ShowBanner() => Debug.Log("Ads: banner shown");

        public void HideBanner() => Debug.Log("Ads: banner hidden");

        public void ShowInterstitialAd() => Debug.Log("Ads: interstitial shown");

        public void RequestRewardVideo()
        {
            rewardBasedVideo.loaded = true;
            Debug.Log("Ads: reward video loaded");
        }

        /// <summary>Plays a loaded video, which is then used up, and hands its reward to the game.</summary>
        public void ShowRewardVideo()
        {
            if (!rewardBasedVideo.IsLoaded())
            {
                Debug.Log("Ads: no reward video loaded");
                return;
            }
            rewardBasedVideo.loaded = false;
            Debug.Log("Ads: reward video played, reward given");
            PopupController.popupGame.RewardGame();
        }
    }

    public class FbEvent
    {
        public void LogEventGame(string eventName) => Debug.Log("Event: " + eventName);
    }
}
