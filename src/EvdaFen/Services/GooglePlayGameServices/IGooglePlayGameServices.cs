/*
 * Declares a contract over Google Play Game Services using Prime31 GPG types, covering sign-in,
 * player data, achievements, leaderboards, events, quests and saved games. Most operations return
 * void and have matching Succeeded and Failed events. A few, such as IsSignedIn,
 * GetLocalPlayerInfo and the metadata lists, return values directly. SignIn and SilentSignIn also
 * take their own success and failure callbacks, each of which receives a string.
 */
namespace EvdaFen.Services.GooglePlayGameServices
{
	using System;
	using System.Collections.Generic;
	using Prime31;

	public interface IGooglePlayGameServices
	{
		/// <summary>
		/// The authentication events carry one string each, while UserSignedOut carries nothing.
		/// </summary>
		event Action<string>                                AuthenticationSucceeded;
		event Action<string>                                AuthenticationFailed;
		event Action                                        UserSignedOut;
		event Action<string>                                ReloadDataForKeyFailed;
		event Action<string>                                ReloadDataForKeySucceeded;
		event Action										LicenseCheckFailed;
		event Action<string>								ProfileImageLoadedAtPath;
		event Action<string>								FinishedSharing;

		// Player start
		event Action<GPGPlayerInfo, string>					LoadPlayerCompleted;
		// Player end

		// Achievement start
		event Action<string, string>						UnlockAchievementFailed;
		/// <summary>
		/// Achievement failure events carry two strings and success events carry a string plus a
		/// bool. RevealAchievementSucceeded is the exception and carries a single string.
		/// </summary>
		event Action<string, bool>							UnlockAchievementSucceeded;
		event Action<string, string>						IncrementAchievementFailed;
		event Action<string, bool>							IncrementAchievementSucceeded;
		event Action<string, string>						RevealAchievementFailed;
		event Action<string>								RevealAchievementSucceeded;
		// Achievement end

		// Leaderboard / Scores start
		event Action<string, string>						SubmitScoreFailed;
		/// <summary>
		/// A successful score submission reports a string and a dictionary of values rather than a
		/// typed score.
		/// </summary>
		event Action<string, Dictionary<string, object>>	SubmitScoreSucceeded;
		event Action<string, string>						LoadScoresFailed;
		event Action<List<GPGScore>>						LoadScoresSucceeded;
		/// <summary>
		/// Loading the current player's score has its own success and failure events, separate from
		/// the list that LoadScoresSucceeded delivers.
		/// </summary>
		event Action<GPGScore>								LoadCurrentPlayerLeaderboardScoreSucceeded;
		event Action<string, string>						LoadCurrentPlayerLeaderboardScoreFailed;
		// Leaderboard / Scores end

		// Events start
		event Action<List<GPGEvent>>						AllEventsLoaded;
		// Events end

		// Quests start
		event Action<GPGQuest>								QuestListLauncherAcceptedQuest;
		event Action<GPGQuestMilestone>						QuestClaimedRewardsForQuestMilestone;
		event Action<GPGQuest>								QuestCompleted;
		event Action<List<GPGQuest>>						AllQuestsLoaded;
		// Quests end

		// Saved Games start
		event Action<GPGSnapshotMetadata>					SnapshotListUserSelectedSnapshot;
		event Action										SnapshotListUserRequestedNewSnapshot;
		event Action										SnapshotListCanceled;
		event Action										SaveSnapshotSucceeded;
		event Action<string>								SaveSnapshotFailed;
		event Action<GPGSnapshot>							LoadSnapshotSucceeded;
		event Action<string>								LoadSnapshotFailed;
		// Saved Games end

		void												SignIn(Action<string> succeededCallback, Action<string> failedCallback);
		void												SilentSignIn(Action<string> succeededCallback, Action<string> failedCallback);
		/// <summary>
		/// Returns the token for the given scope directly rather than through an event.
		/// </summary>
		string												GetAuthToken(string scope);

		/// <summary>
		/// The achievement and welcome-back toasts each take a placement and an int offset, while
		/// SetToastSettings takes only a placement.
		/// </summary>
		void SetAchievementToastSettings(GPGToastPlacement placement, int offset);
		void SetWelcomeBackToastSettings(GPGToastPlacement placement, int offset);
		void EnableDebugLog(bool shouldEnable);
		void SetToastSettings(GPGToastPlacement placement);
		string GetLaunchInvitation();

		// Auth
		void AttemptSilentAuthentication();
		/// <summary>
		/// These calls return nothing, so the interface offers only the authentication events and
		/// IsSignedIn for learning the result.
		/// </summary>
		void Authenticate();
		void SignOut();
		bool IsSignedIn();

		// Player
		GPGPlayerInfo GetLocalPlayerInfo();
		void LoadPlayer(string playerId);

		// Misc
		void ReloadAchievementAndLeaderboardData();
		void LoadProfileImageForUri(string uri);
		void ShowShareDialog(string prefillText = null, string urlToShare = null);

		// Achievements
		void ShowAchievements();
		void RevealAchievement(string achievementId);
		void UnlockAchievement(string achievementId, bool showsCompletionNotification = true);
		void IncrementAchievement(string achievementId, int numSteps);
		List<GPGAchievementMetadata> GetAllAchievementMetadata();

		// Leaderboards
		void ShowLeaderboard(string leaderboardId);
		void ShowLeaderboards();
		/// <summary>
		/// scoreTag defaults to an empty string, and the score itself is a long.
		/// </summary>
		void SubmitScore(string leaderboardId, long score, string scoreTag = "");
		/// <summary>
		/// isSocial and personalWindow are separate flags. The matching success event is
		/// LoadScoresSucceeded, which carries a List of GPGScore.
		/// </summary>
		void LoadScoresForLeaderboard(string leaderboardId, GPGLeaderboardTimeScope timeScope, bool isSocial, bool personalWindow);
		void LoadCurrentPlayerLeaderboardScore(string leaderboardId, GPGLeaderboardTimeScope timeScope, bool isSocial);
		List<GPGLeaderboardMetadata> GetAllLeaderboardMetadata();

		// Events
		void LoadAllEvents();
		void IncrementEvent(string eventId, int steps);

		// Quests
		void LoadAllQuests();
		void ShowStateChangedPopup(string questId);
		void ShowQuestList();
		void ClaimQuestMilestone(string questId, string questMilestoneId);

		// Saved Games
		void ShowSnapshotList(int maxSavedGamesToShow, string title, bool allowAddButton, bool allowDelete);
		/// <summary>
		/// conflictPolicy defaults to the value 3 cast to GPGSnapshotConflictPolicy, so the default
		/// depends on how that library enum is numbered.
		/// </summary>
		void SaveSnapshot(string snapshotName, bool createIfMissing, byte[] data, string description, GPGSnapshotConflictPolicy conflictPolicy = (GPGSnapshotConflictPolicy)3);
		void LoadSnapshot(string snapshotName);
		void DeleteSnapshot(string snapshotName);
	}
}
