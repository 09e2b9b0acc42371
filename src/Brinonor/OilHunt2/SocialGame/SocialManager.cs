/*
 * Logs into Google Play Games through a coroutine wrapped as an observable that emits a single
 * bool and completes. After a successful login it loads the achievements and reports completion
 * for any won quest whose mapped achievement is not yet completed. ReportComplete retries through
 * its own callback up to settings.reportRetryLimit. IsAuthenticated becomes true only through the
 * full login path, which is also where the quest-to-achievement table and settings are filled.
 */
using UnityEngine;
using GooglePlayGames;
using UnityEngine.SocialPlatforms;

using UniRx;
using System.Collections;
using System.Collections.Generic;

namespace Brinonor.OilHunt2.SocialGame
{
	public class SocialManager
	{
		SocialSettings settings;

		IAchievement[] achievementData;

		Dictionary<string, string> questAchievementLookup; 

		bool loginAttempted;

		public bool IsAuthenticated { get; protected set; }

		public SocialManager()
		{
			loginAttempted = false;
			this.IsAuthenticated = false;
		}

		public IObservable<bool> Initialize()
		{
			return Observable.FromCoroutine<bool>(SocialLogin);
		}

		IEnumerator SocialLogin(IObserver<bool> observer)
		{
			Debug.Log("Trying to log into social game system");
			// With systems disabled, subscribers receive true while IsAuthenticated stays false,
			// so achievement reporting stays off.
			if (AppManager.Instance.DisableSystems)
			{
				this.loginAttempted = true;
				this.IsAuthenticated = false;
				observer.OnNext(true);
				observer.OnCompleted();
				yield break;
			}

			// A repeat call after a successful login returns true at once without logging in
			// again.
			if (Application.isEditor || IsAuthenticated)
			{
				if (Application.isEditor)
					this.IsAuthenticated = false;
				observer.OnNext(this.IsAuthenticated);
				observer.OnCompleted();
				yield break;
			}

			this.questAchievementLookup = AchievementSettings.Instance.GetQuestAchievementTable();

			// Both flags are reset before Authenticate so that the wait loop below waits for this
			// attempt's callback.
			loginAttempted = false;
			this.IsAuthenticated = false;

			PlayGamesPlatform.Activate();
			yield return null;
			while (PlayGamesPlatform.Instance == null)
				Debug.LogFormat("Waiting for GPG activation, {0}", Time.time);
			yield return null;

			Debug.LogFormat("Authenticating: {0}", Time.time);

			Social.localUser.Authenticate((bool success) =>
			{
				Debug.LogFormat("Social auth success: {0}, time: {1}", success, Time.time);
				this.loginAttempted = true;
				this.IsAuthenticated = success;
			});
			this.settings = SocialSettings.Instance;
			float timeout = this.settings.timeout;

			// The timeout counts down by frame time, e.g. 10 seconds is about 600 frames at 60
			// fps. On timeout loginAttempted stays false, and a late callback can still set
			// IsAuthenticated.
			while (!loginAttempted)
			{
				yield return null;
				timeout -= Time.deltaTime;
				if (timeout <= 0f)
				{
					Debug.LogFormat("Social auth timed out at {0}", Time.time);
					observer.OnNext(false);
					observer.OnCompleted();
					yield break;
				}
			}


			Debug.LogFormat("Login attempt at {0}, isAuth: {1}", Time.time, this.IsAuthenticated);
			if (this.IsAuthenticated)
			{
				// Achievements load in the background; the result below is emitted without waiting
				// for them.
				Social.LoadAchievements(this.ProcessAchievements);
			}
			observer.OnNext(this.IsAuthenticated);
			observer.OnCompleted();
		}

		private void ProcessAchievements(IAchievement[] achievements)
		{
			Debug.LogFormat("Recieved {0} achievements", achievements.Length);
			this.achievementData = achievements;
			VerifyAchievements();
		}

		public void VerifyAchievements()
		{
			// validate each achievement based off save data
			var quests = AppManager.Instance.Quests;
			foreach (var qid in quests.QuestIds)
			{
				if (!quests.IsQuestWon(qid))
					continue;

				string achievementId;
				if (!this.questAchievementLookup.TryGetValue(qid, out achievementId))
					continue;

				// Only achievements found in the loaded data are checked; ids missing from it are
				// skipped.
				int index = System.Array.FindIndex(achievementData, (achievement) => achievement.id.Equals(achievementId));
				if (index == -1)
					continue;

				if (!achievementData[index].completed)
				{
					// found a mismatch
					ReportComplete(achievementId);
				}
			}
		}

		public void ReportQuestComplete(string questId)
		{
			string achievementId;
			if (!this.questAchievementLookup.TryGetValue(questId, out achievementId))
			{
				Debug.LogErrorFormat("Could not report quest {0} complete, achievementId not found", questId);
				return;
			}

			ReportComplete(achievementId);
		}

		/// <summary>
		/// Each report's callback calls back in with its result and tryCount + 1. A false result
		/// retries, and a true result reloads the achievement data. With a limit of 2, tries 0 to 2
		/// are sent.
		/// </summary>
		public void ReportComplete(string achievementId, bool success = false, int tryCount = 0)
		{
			if (!IsAuthenticated)
			{
				Debug.LogWarning("Cannot report achievement, not authenticated");
				return;
			}
			// This runs before the success branch, so a success reported on try 3 returns here
			// without reloading the achievements.
			if (tryCount > this.settings.reportRetryLimit)
				return;

			if (success)
			{
				Debug.LogFormat("Report achievement succcess: {0}", achievementId);
				Social.LoadAchievements(achievements =>
				{
					this.achievementData = achievements;
				});
			}
			else
			{
				Debug.LogFormat("Report achievement. Try: {0}, Id: {1}", tryCount, achievementId);
				Social.ReportProgress(achievementId, 100.0, (result) =>
				{
					ReportComplete(achievementId, result, tryCount + 1);
				});
			}
		}

		public void Setup(AppManager app)
		{
			
		}
	}
}
