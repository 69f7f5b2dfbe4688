namespace Delta.Utilities.Achievements
{
	/// <summary>
	/// An online achievement and leaderboard service of a platform. The game names achievements
	/// and leaderboards by its own keys; each service maps them to its own ids.
	/// </summary>
	public interface IAchievementAPI
	{
		/// <summary>
		/// True when the service lists the achievements on a page of its own, which
		/// ShowAchievementOverlay opens.
		/// </summary>
		bool NeedsAchievementPage { get; }

		bool HasLeaderboards { get; }

		void UnlockAchievement(string achievement);

		/// <summary>
		/// Reports progress towards an achievement, as a fraction from 0 to 1.
		/// </summary>
		void UpdateAchievement(string achievementId, float progressPercent);

		void UpdateLeaderboard(string leaderboardId, long score);

		void ShowAchievementOverlay();

		void ShowLeaderboardOverlay(string leaderboardId);
	}
}
