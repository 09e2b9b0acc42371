/*
 * Schedules one repeating local reminder through UTNotifications that points the player at their
 * next quest. Setup subscribes to the player's notifications flag, sets the first fire time one
 * interval ahead, and tries to initialize the UTNotifications manager. After that, each change of
 * the flag either reschedules or cancels the reminder. NotificationUpdate picks a random localized
 * message and fills its placeholders from QuestManager's info for the next quest. It then replaces
 * the single notification with id notifId. The isInitialized flag gates cancelling and badge
 * updates; in the editor the manager is never initialized and nothing is cancelled.
 */
using System;
using UnityEngine;
using UniRx;
using UTNotifications;
using UnityToolbag.TextSource;
using UnityToolbag;

namespace Brinonor.OilHunt2.Notifications
{
    public class NotificationSystem : MonoBehaviour
    {
        [SerializeField] protected bool test;
        [SerializeField] protected float hours = 24f;
        [SerializeField] protected int notifyFromLevel = 2;
        [SerializeField, TextSourceId]
        protected string title;
        [SerializeField, TextSourceId]
        protected string messageGeneric;
        [SerializeField, TextSourceId, Reorderable]
        protected string[] messages;
        private bool isInitialized;
        private DateTime scheduledTime;
        private const int notifId = 2;

        /// <summary>
        /// Test mode skips both the level threshold and the player's opt-out. For example, with
        /// notifyFromLevel 2 and levelsWon 1, this returns false.
        /// </summary>
        private bool CanNotifyPlayer(AppManager appMgr)
        {
            if (appMgr == null)
                return false;
            if (test)
                return true;
            if (appMgr.PlayerData.levelsWon.Value < this.notifyFromLevel)
                return false;
            if (!appMgr.PlayerData.notifications.Value)
                return false;
            return true;
        }

        private bool InitializeSystem(AppManager appMgr)
        {
            // Returns false for an already initialized system too, so callers must check
            // isInitialized themselves rather than rely on this result.
            if (this.isInitialized || Application.isEditor)
                return false;
            isInitialized = false;
            if (!this.CanNotifyPlayer(appMgr))
                return false;
            Manager instance = Manager.Instance;
            if (instance == null)
                return false;
            instance.Initialize(false, 0, false);
            instance.SetBadge(0);
            instance.SetNotificationsEnabled(true);
            instance.SetPushNotificationsEnabled(false);
            // Clears anything scheduled in an earlier session, so the reminder is rebuilt from
            // scratch.
            instance.CancelAllNotifications();
            Debug.LogFormat("Notification System Initialized: {0}", instance.NotificationsEnabled());
            this.isInitialized = true;
            return true;
        }

        /// <summary>
        /// The subscription is made before scheduledTime is set. If the property emits its current
        /// value on subscribe, NotificationUpdate runs with the default scheduledTime, which it
        /// moves to now plus the interval.
        /// </summary>
        public void Setup(AppManager app)
        {
            app.PlayerData.notifications.TakeUntilDestroy(app)
                .Subscribe(this.HandleNotificationChange);
            this.scheduledTime = DateTime.Now + this.GetInterval();
            this.InitializeSystem(app);
        }

        private void HandleNotificationChange(bool doNotifications)
        {
            if (doNotifications)
                this.NotificationUpdate();
            else
                this.CancelNotifications();
        }

        /// <summary>
        /// Turns notifications off in the manager as well. NotificationUpdate switches them back on
        /// before scheduling.
        /// </summary>
        private void CancelNotifications()
        {
            if (Application.isEditor || !this.isInitialized)
                return;
            Debug.Log("Notifications disabled and cancelled");
            Manager instance = Manager.Instance;
            if (instance == null)
                return;
            instance.CancelNotification(notifId);
            instance.SetBadge(0);
            instance.SetNotificationsEnabled(false);
        }

        /// <summary>
        /// Ignored until initialization and whenever the player does not qualify, so badges only
        /// show for players who get reminders.
        /// </summary>
        public void SetBadge(int number)
        {
            if (!this.isInitialized)
                return;
            AppManager instance = AppManager.Instance;
            if (!this.CanNotifyPlayer(instance))
                return;
            Manager utNotifMgr = Manager.Instance;
            if (utNotifMgr != null)
                utNotifMgr.SetBadge(number);
        }

        public void NotificationUpdate()
        {
            Manager instance = Manager.Instance;
            if (instance == null)
            {
                Debug.LogError("UTNotifications not found");
            }
            else
            {
                Debug.Log("Setting up notifications");
                AppManager appMgr = AppManager.Instance;
                if (!this.CanNotifyPlayer(appMgr))
                    return;
                // With no quest left to point at, the reminder is removed instead of scheduled.
                if (appMgr.Quests.NextQuest == null)
                {
                    this.CancelNotifications();
                }
                else
                {
                    // Initializes lazily, so a player who reaches notifyFromLevel after Setup
                    // still gets set up here.
                    if (!this.isInitialized && !this.InitializeSystem(appMgr))
                        return;
                    TimeSpan interval = this.GetInterval();
                    // A fire time still in the future is kept, so rescheduling does not push the
                    // reminder back. Only a time that has passed moves forward, e.g. to now plus
                    // 24 hours.
                    if (this.scheduledTime <= DateTime.Now)
                        this.scheduledTime = DateTime.Now + interval;
                    // The integer overload's upper bound is exclusive, so the index falls in 0 to
                    // Length minus 1.
                    int index = UnityEngine.Random.Range(0, this.messages.Length);
                    string message = this.messages[index];
                    message = TextSource.Instance.GetText(message, string.Empty);
                    QuestManager.QuestInfo nextQuestInfo = appMgr.Quests.GetQuestInfo(appMgr.Quests.NextQuest.id);
                    
                    string txtKeyMissionLabel = string.Format("Mission_{0}", nextQuestInfo.data.id);
                    string txtKeyWorldLabel = string.Format("Location_{0}", nextQuestInfo.worldId);
                    // When no localized text exists for the key, the raw mission or world id is
                    // shown instead.
                    string missionLabel = TextSource.Instance.GetText(txtKeyMissionLabel, nextQuestInfo.data.id);
                    string locationLabel = TextSource.Instance.GetText(txtKeyWorldLabel, nextQuestInfo.worldId);
                    // "{levels}" cannot match inside "{levels_count}" because of the closing
                    // brace. With levelCount 5 and playerCount 2, "{levels_count}" becomes 3, the
                    // levels still to win.
                    message = message.Replace("{unlock}", missionLabel).Replace("{world}", locationLabel)
                        .Replace("{current}", nextQuestInfo.playerCount.ToString())
                        .Replace("{levels}", nextQuestInfo.levelCount.ToString())
                        .Replace("{levels_count}", (nextQuestInfo.levelCount - nextQuestInfo.playerCount).ToString())
                        .Replace("{quest_number}", nextQuestInfo.questNumber.ToString());

                    message = TextSource.ParseLocalize(message);
                    string title = TextSource.Instance.GetText(this.title, this.title);
                    instance.SetNotificationsEnabled(true);
                    // Cancelling the same id first keeps exactly one copy of the reminder
                    // scheduled.
                    instance.CancelNotification(notifId);
                    // The interval is truncated to whole seconds: 24 hours gives 86400, and test
                    // mode gives 120.
                    int totalSeconds = (int)interval.TotalSeconds;
                    instance.ScheduleNotificationRepeating(this.scheduledTime, totalSeconds, title, message, notifId);
                    Debug.LogFormat("Updating notification - time now: {3}, time: {1}, interval: {2}, message: {0}", message, this.scheduledTime, totalSeconds, DateTime.Now);
                }
            }
        }

        /// <summary>
        /// Test mode shortens the repeat to two minutes so the reminder can be seen quickly;
        /// otherwise hours sets the interval.
        /// </summary>
        private TimeSpan GetInterval()
        {
            if (this.test)
                return TimeSpan.FromMinutes(2.0);
            return TimeSpan.FromHours(this.hours);
        }
    }
}
