/*
 * Connects the game's achievement and leaderboard calls to Google Play Games on Android. Each
 * public call first turns the game's own name into a Play Games id through one of two switch
 * tables, and returns quietly when the table yields an empty string. It then acts only when
 * MonoDroidActivity.Current exists and its GoogleSession is open. Progress and scores go straight
 * to the achievements and leaderboards clients, while the overlay methods request an intent on the
 * UI thread and hand it to IntentStarter, which starts the screen once the task succeeds.
 */
using System;
using Android.App;
using Delta.Utilities.Achievements;
using Android.Gms.Games.Achievement;
using Android.Gms.Games;
using Android.Gms.Tasks;

namespace Delta.Platforms.MonoDroid.PlayServices
{
	/// <summary>
	/// Holds no instance fields, so every call reads the current activity afresh; calls made while
	/// no activity is current or the session is closed are dropped, not queued for later.
	/// </summary>
	public class GooglePlayService: IAchievementAPI
	{
		/// <summary>
		/// Passed to StartActivityForResult so that a result returning to the activity can be told
		/// apart by which screen was shown: the achievements list or a leaderboard.
		/// </summary>
		private const int AchievementRequestCode = 4063;
		private const int LeaderboardRequestCode = 4064;

		/// <summary>
		/// Starts the screen for the intent a service task delivers once it has succeeded.
		/// </summary>
		private class IntentStarter : Java.Lang.Object, IOnSuccessListener
		{
			private readonly Activity activity;
			private readonly int requestCode;

			public IntentStarter(Activity setActivity, int setRequestCode)
			{
				activity = setActivity;
				requestCode = setRequestCode;
			}

			/// <summary>
			/// The task's result arrives as a plain Java object and is cast to an Intent; the
			/// request code given at construction goes with it, so one listener class serves both
			/// overlays.
			/// </summary>
			public void OnSuccess(Java.Lang.Object result)
			{
				activity.StartActivityForResult((Android.Content.Intent)result, requestCode);
			}
		}

		/// <summary>
		/// Play Games leaderboard ids, returned by GetNativeLeaderboardId for the game's two
		/// leaderboard names.
		/// </summary>
		public const string LeaderboardMostSoulCollected = "CgkIoJ7JyKAFEAIQBg";
		public const string LeaderboardHighestCharacterLevel = "CgkIoJ7JyKAFEAIQBw";
	
		public bool NeedsAchievementPage
		{
			get{ return true; }
		}
	
		public bool HasLeaderboards
		{
			get{ return true; }
		}

		/// <summary>
		/// Passes -1 so the value falls into UpdateAchievement's zero-or-below branch and the
		/// achievement is unlocked outright, with no steps set.
		/// </summary>
		public void UnlockAchievement (string achievement)
		{
			UpdateAchievement (achievement, -1);
		}


		/// <summary>
		/// Progress of zero or below unlocks the achievement at once. Positive progress sets the
		/// achievement's steps to progressPercent * 100, truncated toward zero: 0.257 becomes 25. At
		/// 1 or above the achievement is unlocked and its steps are also set to 100 or more.
		/// </summary>
		public void UpdateAchievement (string achievementId, float progressPercent)
		{
			string nativeAchievementId = GetNativeAchievementId(achievementId);
			
			// An empty id means the name is unknown or has no Play Games achievement, so nothing
			// is sent; GetNativeAchievementId never returns null, so this Equals call cannot meet
			// a null.
			if (nativeAchievementId.Equals (""))
				return;
			
			// Zero, negative values and NaN all fail this test and lead to a plain unlock.
			bool hasProgress = progressPercent > 0;
			MonoDroidActivity activity = MonoDroidActivity.Current;
			
			if (activity != null && activity.GoogleSession.IsOpened) {
				if(hasProgress){
					// Example: 1.2 unlocks here and then sets the steps to 120; 0.5 skips the
					// unlock and only sets 50 steps.
					if(progressPercent >= 1)
					{
						GamesClass.GetAchievementsClient(activity, activity.ApiClient).Unlock(nativeAchievementId);
					}
					
					// call the GooglePlay API and set the achievement progress
					GamesClass.GetAchievementsClient(activity, activity.ApiClient).SetSteps(nativeAchievementId, (int)(progressPercent * 100));
				}else{
					// call the GooglePlay API and turn on the achievement
					GamesClass.GetAchievementsClient(activity, activity.ApiClient).Unlock(nativeAchievementId);
				}
			}
		}
		/// <summary>
		/// Sends the score unchanged to the board mapped from leaderboardId; an unmapped name
		/// yields an empty id, and the method returns before the activity or session is looked at.
		/// </summary>
		public void UpdateLeaderboard (string leaderboardId, long score)
		{
			String nativeLeaderboardId = GetNativeLeaderboardId(leaderboardId);
			
			if (nativeLeaderboardId == null || nativeLeaderboardId.Equals (""))
				return;
			
			MonoDroidActivity activity = MonoDroidActivity.Current;
			
			if (activity != null && activity.GoogleSession.IsOpened) {
				Android.Gms.Games.GamesClass.GetLeaderboardsClient(activity, activity.ApiClient).SubmitScore(nativeLeaderboardId, score);
			}
		}
		/// <summary>
		/// Shows the full achievements list, so no id is needed. If there is no current activity or
		/// the session is closed, nothing happens and no sign-in is started.
		/// </summary>
		public void ShowAchievementOverlay()
		{
		
			MonoDroidActivity activity = MonoDroidActivity.Current;
			if (activity != null && activity.GoogleSession.IsOpened)
			{
				// The screen is started on the UI thread, whatever thread calls this. The intent
				// is taken from the task once it has succeeded.
				activity.RunOnUiThread (delegate {
						GamesClass.GetAchievementsClient(activity, activity.GoogleSession.Client).GetAchievementsIntent().AddOnSuccessListener(new IntentStarter(activity, AchievementRequestCode));
					}
                        );
                    }
        }
        
        /// <summary>
        /// Looks up the id before checking the session and opens nothing for an unmapped name; the
        /// screen shows only the single board named by leaderboardId.
        /// </summary>
        public void ShowLeaderboardOverlay(string leaderboardId)
        {
            string nativeLeaderboardId = GetNativeLeaderboardId(leaderboardId);
            
            if(nativeLeaderboardId != null && !nativeLeaderboardId.Equals(""))
            {
                MonoDroidActivity activity = MonoDroidActivity.Current;
                if (activity != null && activity.GoogleSession.IsOpened)
                {
                    // Same flow as the achievement overlay: the intent is requested on the UI
                    // thread and started by IntentStarter with LeaderboardRequestCode once the
                    // task succeeds.
                    activity.RunOnUiThread (delegate {
                        Android.Gms.Games.GamesClass.GetLeaderboardsClient(activity, activity.GoogleSession.Client).GetLeaderboardIntent(nativeLeaderboardId).AddOnSuccessListener(new IntentStarter(activity, LeaderboardRequestCode));
                    }
                                                    );
                }
            }
        }
		
        /// <summary>
        /// Maps the game's achievement names to Play Games ids. A name listed with an empty string
        /// is treated like an unknown name: callers skip it and send nothing.
        /// </summary>
        private string GetNativeAchievementId(String achivement)
        {
            switch (achivement)
            {
            case "Progress_Butcher":
                return "CgkIoJ7JyKAFEAIQJA";
            case "Progress_Pyron":
                return "CgkIoJ7JyKAFEAIQBA";
            case "Progress_Shakkur":
                return "CgkIoJ7JyKAFEAIQJQ";
            case "Progress_BroodMother":
                return "CgkIoJ7JyKAFEAIQAw";
            case "Progress_Seavus":
                return "CgkIoJ7JyKAFEAIQBQ";
            case "Progress_Lyrruth":
                return "CgkIoJ7JyKAFEAIQJg";
            case "Progress_Shruthar":
                return "CgkIoJ7JyKAFEAIQJw";
            case "Progress_Toxurr":
                return "CgkIoJ7JyKAFEAIQKA";
            case "Progress_Shockwing":
                return "CgkIoJ7JyKAFEAIQAg";
            case "Progress_HardBoiled":
                return "CgkIoJ7JyKAFEAIQFw";
            case "Progress_HardHeroic":
                return "";
            case "Progress_VeryHard":
                return "CgkIoJ7JyKAFEAIQGA";
            case "Progress_VeryHardHeroic":
                return "";
            case "Progress_Insanity":
                return "";
            case "Progress_InsaneHeroic":
                return "";
            case "Progress_Level5":
                return "CgkIoJ7JyKAFEAIQCw";
            case "Progress_Level10":
                return "CgkIoJ7JyKAFEAIQDA";
            case "Progress_Level20":
                return "CgkIoJ7JyKAFEAIQDQ";
            case "Progress_Level35":
                return "CgkIoJ7JyKAFEAIQDg";
            case "Progress_Level50":
                return "CgkIoJ7JyKAFEAIQDw";
            case "Progress_FirstBlood":
                return "CgkIoJ7JyKAFEAIQAQ";
            case "Player_Souls":
                return "CgkIoJ7JyKAFEAIQEg";
            case "Player_Souls100K":
                return "CgkIoJ7JyKAFEAIQEA";
            case "Player_Souls500K":
                return "CgkIoJ7JyKAFEAIQEQ";
            case "Player_Essences":
                return "CgkIoJ7JyKAFEAIQFg";
            case "Player_PotionCount":
                return "";
            case "Player_Kills100":
                return "CgkIoJ7JyKAFEAIQEw";
            case "Player_Kills500":
                return "CgkIoJ7JyKAFEAIQFA";
            case "Player_Kills1000":
                return "CgkIoJ7JyKAFEAIQFQ";
            case "General_CraftItem":
                return "CgkIoJ7JyKAFEAIQCg";
            case "General_FullSlots":
                return "";
            case "General_ItemsBlue":
                return "";
            case "General_ItemsPurple":
                return "";
            case "General_ItemsYellow":
                return "";
            case "General_AdoptPet":
                return "CgkIoJ7JyKAFEAIQCQ";
            case "General_Skin":
                return "";
            case "General_Revive":
                return "CgkIoJ7JyKAFEAIQCA";
            case "General_MysteryChest":
                return "";
            case "General_TimeTraveler":
                return "";
            case "General_Targas":
                return "";
            case "General_3Skills":
                return "";
            case "General_5Skills":
                return "";
            case "General_10Skills":
                return "";
            case "General_20Skills":
                return "";
            case "Skill_ToxicPool":
                return "CgkIoJ7JyKAFEAIQGQ";
            case "Skill_Snapper":
                return "CgkIoJ7JyKAFEAIQGg";
            case "Multiplayer_OnFire":
                return "";
            case "Multiplayer_Natural":
                return "";
            case "Multiplayer_Enlightend":
                return "";
            case "Multiplayer_Guarded":
                return "";
            case "Multiplayer_Enchanted":
                return "";
            case "Multiplayer_Godlike":
                return "";
            case "Social_League_Bronze":
                return "CgkIoJ7JyKAFEAIQGw";
            case "Social_League_Silver":
                return "CgkIoJ7JyKAFEAIQIw";
            case "Social_League_Gold2":
                return "CgkIoJ7JyKAFEAIQHw";
            case "Social_League_Gold1":
                return "CgkIoJ7JyKAFEAIQHg";
            case "Social_League_Platinum3":
                return "CgkIoJ7JyKAFEAIQIg";
            case "Social_League_Platinum2":
                return "CgkIoJ7JyKAFEAIQIQ";
            case "Social_League_Platinum1":
                return "CgkIoJ7JyKAFEAIQIA";
            case "Social_League_Diamond_First":
                return "CgkIoJ7JyKAFEAIQHQ";
            case "Social_League_Diamond_2":
                return "CgkIoJ7JyKAFEAIQKQ";
            case "Social_League_Diamond_5":
                return "CgkIoJ7JyKAFEAIQKg";
            case "Social_League_Diamond_10":
                return "CgkIoJ7JyKAFEAIQKw";
            case "Social_League_Diamond_25":
                return "CgkIoJ7JyKAFEAIQLA";
            case "Social_League_Diamond_50":
                return "CgkIoJ7JyKAFEAIQLQ";
            case "Social_League_Diamond_100":
                return "CgkIoJ7JyKAFEAIQLg";
            case "Social_League_Diamond_200":
                return "CgkIoJ7JyKAFEAIQLw";
            case "Social_League_Diamond_500":
                return "CgkIoJ7JyKAFEAIQMA";
            case "Social_League_Diamond_1000":
                return "CgkIoJ7JyKAFEAIQMQ";
            }
            // Any name not listed above, null included, ends up here with an empty string.
            return "";
        }
        
        /// <summary>
        /// Only two names map to leaderboards; every other name, null included, yields an empty
        /// string, which both callers treat as "skip".
        /// </summary>
        private string GetNativeLeaderboardId(String leaderboardId)
        {
            switch (leaderboardId)
            {
            case "HighestCharacterLevel":
                return GooglePlayService.LeaderboardHighestCharacterLevel;
            case "MostSoulsCollected":
                return GooglePlayService.LeaderboardMostSoulCollected;
                
            default:
                return "";
            }
        }
    }
}
