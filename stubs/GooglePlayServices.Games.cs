// Stand-in for Xamarin.GooglePlayServices.Games (Android.Gms.Games, the v1 client API): the
// achievements and leaderboards clients of a signed-in player. The Play Games server is kept
// here, per player id: unlocked achievements, the steps of incremental ones and the best score
// of each leaderboard.
//
// Host side: AchievementsClient.IsUnlocked(playerId, id) and StepsOf(playerId, id), and
// LeaderboardsClient.ScoreOf(playerId, leaderboardId), read what the server holds.
using System;
using System.Collections.Generic;
using Android.App;
using Android.Content;
using Android.Gms.Auth.Api.SignIn;
using Android.Gms.Tasks;
using Android.Runtime;

namespace Android.Gms.Games
{
	public class GamesClass : Java.Lang.Object
	{
		public static AchievementsClient GetAchievementsClient(Activity activity, GoogleSignInAccount account)
		{
			return new AchievementsClient(PlayerId(account));
		}

		public static LeaderboardsClient GetLeaderboardsClient(Activity activity, GoogleSignInAccount account)
		{
			return new LeaderboardsClient(PlayerId(account));
		}

		static string PlayerId(GoogleSignInAccount account)
		{
			if (account == null)
			{
				throw new Java.Lang.IllegalArgumentException("GoogleSignInAccount must not be null");
			}
			return account.Id;
		}
	}

	public class AchievementsClient : Java.Lang.Object
	{
		public const string ViewAchievementsAction = "com.google.android.gms.games.VIEW_ACHIEVEMENTS";

		static readonly HashSet<string> unlocked = new HashSet<string>();
		static readonly Dictionary<string, int> steps = new Dictionary<string, int>();

		readonly string playerId;

		internal AchievementsClient(string playerId)
		{
			this.playerId = playerId;
		}

		public void Unlock(string id)
		{
			lock (unlocked)
			{
				unlocked.Add(playerId + "/" + id);
			}
		}

		/// <summary>
		/// Sets the steps to at least numSteps; fewer steps than already reached are ignored.
		/// </summary>
		public void SetSteps(string id, int numSteps)
		{
			lock (unlocked)
			{
				int current;
				steps.TryGetValue(playerId + "/" + id, out current);
				steps[playerId + "/" + id] = Math.Max(current, numSteps);
			}
		}

		/// <summary>
		/// The intent of the Play Games screen that lists the achievements.
		/// </summary>
		public Task GetAchievementsIntent()
		{
			return Task.FromResult(new Intent(ViewAchievementsAction));
		}

		public static bool IsUnlocked(string playerId, string id)
		{
			lock (unlocked)
			{
				return unlocked.Contains(playerId + "/" + id);
			}
		}

		public static int StepsOf(string playerId, string id)
		{
			lock (unlocked)
			{
				int current;
				steps.TryGetValue(playerId + "/" + id, out current);
				return current;
			}
		}
	}

	public class LeaderboardsClient : Java.Lang.Object
	{
		public const string ViewLeaderboardAction = "com.google.android.gms.games.VIEW_LEADERBOARD_SCORES";

		static readonly Dictionary<string, long> bestScores = new Dictionary<string, long>();

		readonly string playerId;

		internal LeaderboardsClient(string playerId)
		{
			this.playerId = playerId;
		}

		/// <summary>
		/// Keeps the score when it beats the player's best on that leaderboard.
		/// </summary>
		public void SubmitScore(string leaderboardId, long score)
		{
			lock (bestScores)
			{
				long best;
				if (!bestScores.TryGetValue(playerId + "/" + leaderboardId, out best) || score > best)
				{
					bestScores[playerId + "/" + leaderboardId] = score;
				}
			}
		}

		public Task GetLeaderboardIntent(string leaderboardId)
		{
			Intent intent = new Intent(ViewLeaderboardAction);
			intent.PutExtra("com.google.android.gms.games.LEADERBOARD_ID", leaderboardId);
			return Task.FromResult(intent);
		}

		/// <summary>
		/// The player's best score on the leaderboard, null when none was submitted.
		/// </summary>
		public static long? ScoreOf(string playerId, string leaderboardId)
		{
			lock (bestScores)
			{
				long best;
				return bestScores.TryGetValue(playerId + "/" + leaderboardId, out best) ? best : (long?)null;
			}
		}
	}
}

namespace Android.Gms.Games.Achievement
{
	/// <summary>
	/// An achievement as the Play Games server describes it.
	/// </summary>
	public interface IAchievement : IJavaObject
	{
	}
}
