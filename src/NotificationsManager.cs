/*KitchenKids :: NotificationsManager */

using System.Collections.Generic;
using UnityEngine;

public static class NotificationsManager
{
    /// <summary>
    /// Builds the notification list only on the first call, then always runs Remake. Calling it
    /// again re-syncs the schedule without duplicating entries.
    /// </summary>
    public static void Initialize()
    {
        if (notifs == null)
        {
            notifs = new List<NotificationInstance>(32);
            // These are five fixed reminders at 1, 3, 7, 14 and 28 days after scheduling. All use
            // texts 2 and 3 of the notifications section, and all only reschedule once their
            // target drifts by more than 3600 seconds.
            notifs.Add(new NotificationFixed(100, 10, 24*60*60, "notifications", 2, 3, 3600));
            notifs.Add(new NotificationFixed(101, 10, 3*24*60*60, "notifications", 2, 3, 3600));
            notifs.Add(new NotificationFixed(102, 10, 7*24*60*60, "notifications", 2, 3, 3600));
            notifs.Add(new NotificationFixed(103, 10, 14*24*60*60, "notifications", 2, 3, 3600));
            notifs.Add(new NotificationFixed(104, 10, 28*24*60*60, "notifications", 2, 3, 3600));
            // This twice-daily reminder (id 5) fires at the next noon or midnight.
            notifs.Add(new ResetNotification(5, 10));
        }
        Remake();
    }


    #region Notifications
    public static List<NotificationInstance> notifs = null;

    /// <summary>
    /// ClearAll marks every entry unscheduled, so each Schedule(true) passes TrySchedule's
    /// not-scheduled test and schedules afresh, provided the notifications option is on.
    /// </summary>
    public static void Remake()
    {
        ClearAll();
        CancelAll();
        foreach (NotificationInstance notif in notifs)
        {
            notif.Schedule(true);
        }
    }

    /// <summary>
    /// The timer starts at 0, so the first Update call reschedules immediately.
    /// </summary>
    static float timer;
    public static void Update(float deltaTime)
    {
        // Rechecks all notifications about once a second instead of every frame; while the option
        // is off, pending ones are cancelled.
        timer -= deltaTime;
        if (timer < 0)
        {
            // The loop runs backwards because NotificationDate.Schedule can remove its own entry
            // from notifs during the loop.
            for (int i = notifs.Count - 1; i >= 0; i--)
            {
                notifs[i].Schedule(Options.notificationsEnabled.content);
            }
            timer = 1;
        }
    }
    #endregion




    /// <summary>
    /// The delay is built from whole seconds, so the 28-day delay of 2,419,200 s fits in the int
    /// used for it. The same id is passed to both the builder constructor and setId, so scheduling
    /// an id again targets the same notification.
    /// </summary>
    public static void BuildCustomNotification(int _id, string _title, string _body, System.TimeSpan _delay)
    {

        Velnotia.Notifications.NotificationBuilder nb = new Velnotia.Notifications.NotificationBuilder(_id, _title, _body);

        nb.setVibrate(new long[] {})
            .setAlertOnlyOnce(true)
            .setDelay(_delay)
            .setSmallIcon("ic_stat_fastfood")
            .setLargeIcon("ic_launcher")
            .setAutoCancel(true)
            .setGroup("com.fendalor.kawaiikitchen.DEFAULT")
            .setColor("#FFA4B4")
            .setId(_id)
            .setTitle(_title)
            .setBody(_body);


        Velnotia.Notifications.AndroidNotifications.scheduleNotification(nb.build());

    }

    /// <summary>
    /// Schedules a fixed test notification with id 1 and a 3-second delay.
    /// </summary>
    public static void CustomizedNotification()
    {

        int id = 1;
        string title = "New notification";
        string content = "You have some unfinished business!";
        System.TimeSpan delay = new System.TimeSpan(0,0,3);

        Velnotia.Notifications.NotificationBuilder nb = new Velnotia.Notifications.NotificationBuilder(id, title, content);

        nb.setVibrate(new long[] { })
            .setTicker("New notification from your app!")
            .setDefaults(-1)
            .setAlertOnlyOnce(true)
            .setDelay(delay)
            .setAutoCancel(true)
            .setGroup("Group 1")
            .setColor("#B30000");


        Velnotia.Notifications.AndroidNotifications.scheduleNotification(nb.build());

    }

    /// <summary>
    /// Schedules a repeating notification with id 1 that first fires after 5 minutes and then every
    /// 10 minutes.
    /// </summary>
    public static void RepetitiveNotification()
    {


        int id = 1;
        string title = "New repeating notification";
        string content = "You have some unfinished business!";
        System.TimeSpan delay = new System.TimeSpan(0, 5, 00);
        System.TimeSpan interval = new System.TimeSpan(0, 10, 00);

        Velnotia.Notifications.NotificationBuilder nb = new Velnotia.Notifications.NotificationBuilder(id, title, content);

        nb.setVibrate(new long[] { })
        .setDelay(delay)
        .setRepeating(true)
        .setInterval(interval);

        Velnotia.Notifications.AndroidNotifications.scheduleNotification(nb.build());



    }

    /// <summary>
    /// Schedules a notification with id 1 after 5 minutes, using the named icon and sound
    /// resources.
    /// </summary>
    public static void CustomIconsAndSound()
    {
        int id = 1;
        string title = "Custom icon and sound";
        string content = "You have some unfinished business!";
        System.TimeSpan delay = new System.TimeSpan(0, 5, 00);

        Velnotia.Notifications.NotificationBuilder nb = new Velnotia.Notifications.NotificationBuilder(id, title, content);

        nb.setVibrate(new long[] { })
            .setDelay(delay)
            .setSmallIcon("mySmallIcon")
            .setLargeIcon("myLargeIcon")
            .setSound("mySound");

        Velnotia.Notifications.AndroidNotifications.scheduleNotification(nb.build());

    }

    /// <summary>
    /// Looks up a builder that was defined by name in the editor. If the name is unknown it logs an
    /// error and schedules nothing.
    /// </summary>
    public static void ScheduleCreatedInEditor( string notificationName )
    {
        Velnotia.Notifications.NotificationBuilder mynotif = Velnotia.Notifications.AndroidNotifications.GetNotificationBuilderByName( notificationName );

        Debug.Log("#### BUILDER CREATED");
        if (mynotif != null)
        {
            Velnotia.Notifications.Notification notif = mynotif.build();

            Velnotia.Notifications.AndroidNotifications.scheduleNotification( notif );
            Debug.Log("#### NOTIFICATION SCHEDULED ");
        }
        else
        {
            Debug.LogError("Notification with name " + notificationName + " wasn't found");
        }
    }

    #region Cancelar / Limpiar
    /// <summary>
    /// Cancels everything at the platform level first, so each entry is then descheduled with _done
    /// = true to avoid a second cancel per id.
    /// </summary>
    public static void CancelAll()
    {
        Velnotia.Notifications.AndroidNotifications.cancelAll();
        DebugErase();
        foreach (NotificationInstance notif in notifs)
        {
            notif.DeSchedule(true);
        }

    }

    /// <summary>
    /// Clears every notification from the platform and marks each entry unscheduled, without the
    /// per-entry bookkeeping that DeSchedule does.
    /// </summary>
    public static void ClearAll()
    {
        Velnotia.Notifications.AndroidNotifications.clearAll();
        foreach (NotificationInstance notif in notifs)
        {
            notif.scheduled = false;
        }
        DebugErase();
    }

    public static void CancelOne(int _id)
    {
        Velnotia.Notifications.AndroidNotifications.cancelNotification(_id);
        DebugAdd("DESCHEDULE " + _id);
    }
    #endregion


    #region Debug
    public static void DebugAdd(string _string)
    {
    }

    public static void DebugErase()
    {
    }
    #endregion
}

/// <summary>
/// Base for one managed notification. Subclasses supply the delay in seconds, the texts and the
/// minimum delay, and the base decides whether to schedule, reschedule or cancel.
/// </summary>
public class NotificationInstance
{
    public bool scheduled;

    public int id;
    /// <summary>
    /// This is the smallest delay in seconds that still gets scheduled. A shorter delay deschedules
    /// the notification instead.
    /// </summary>
    public int minimumTime;
    /// <summary>
    /// A pending notification is rebuilt only when its absolute fire time moves by more than this
    /// many seconds. The default is 0, so any drift of a second or more triggers a rebuild.
    /// </summary>
    public int thresholdSecondsChange;

    public float lastChange;
    /// <summary>
    /// lastChange is set to this value on every schedule or deschedule, and GUIDebug divides by it
    /// to blend colours.
    /// </summary>
    const float maxLastChange = 1;
    
    public NotificationInstance(int _id, int _minimumTime)
    {
        id = _id;
        minimumTime = _minimumTime;
    }

    public virtual long GetTime()
    {
        return 0;
    }

    public virtual int GetMinimumTime()
    {
        return minimumTime;
    }

    public virtual string GetTitle()
    {
        return string.Empty;
    }

    public virtual string GetDescription()
    {
        return string.Empty;
    }

    /// <summary>
    /// Schedules when the condition holds and the delay meets the minimum. Otherwise it cancels the
    /// notification only if it was scheduled. For example, ResetNotification has a minimum of 10,
    /// so within the last 10 seconds before noon it gets cancelled.
    /// </summary>
    public virtual void Schedule(bool condition = true)
    {
        long time = GetTime();
        if (condition && time >= GetMinimumTime())
        {
            TrySchedule(id, GetTitle(), GetDescription(), time);
        }
        else
        {
            if (scheduled)
            {
                DeSchedule();
            }
            scheduled = false;
        }
    }

    /// <summary>
    /// Pass true when the caller has already cancelled at the platform level. Only the local state
    /// is reset then.
    /// </summary>
    public virtual void DeSchedule(bool _done = false)
    {
        if (!_done)
            NotificationsManager.CancelOne(id);
        lastChange = maxLastChange;
        scheduled = false;
    }

    public virtual void TrySchedule(int _id, string _title, string _description, long _time)
    {
        if (Options.notificationsEnabled.content)
        {
            // Fire times are compared as absolute times: delay plus now. A fixed 24-hour reminder
            // scheduled at time T keeps target T+86400, while each check computes now+86400. Once
            // more than 3600 s have passed, it is rebuilt, so the reminder stays within an hour of
            // 24 hours from the latest check.
            if (!scheduled || _id != prevId || _title != prevTitle || _description != prevDescription || Mathf.Abs((int)(prevTime - (_time + Belnoren.Tools.NowSeconds()))) > thresholdSecondsChange)
            {
                prevId = _id;
                prevTitle = _title;
                prevDescription = _description;
                prevTime = _time + Belnoren.Tools.NowSeconds();

                // The delay is truncated to int seconds for the TimeSpan.
                NotificationsManager.BuildCustomNotification(_id, _title, _description, new System.TimeSpan(0, 0, (int)_time));

                lastChange = maxLastChange;
                scheduled = true;
                NotificationsManager.DebugAdd(_id + " " + _title + " " + _description + " " + Belnoren.Tools.SecondsToText((int)_time));
            }
        }
    }

    public virtual void GUIDebug(ref float _x, ref float _y, float _width, float _height)
    {
        // Green or cyan marks a scheduled entry and red or magenta an unscheduled one, blended by
        // lastChange.
        GUI.color = Color.Lerp(scheduled ? Color.green : Color.red, scheduled? Color.cyan : Color.magenta, lastChange / maxLastChange);
        // The three buttons take 0.1, 0.34 and 0.56 of the width, which sums to the full row.
        Belnoren.DebugSection.Button(ref _x, ref _y, _width * 0.1f, _height, id.ToString());
        Belnoren.DebugSection.Button(ref _x, ref _y, _width * 0.34f, _height, GetType() + "\n" + QuestController.TimeLeftToString(prevTime - Belnoren.Tools.NowSeconds()));
        Belnoren.DebugSection.Button(ref _x, ref _y, _width * 0.56f, _height, prevTitle + "\n" + prevDescription);

        GUI.color = Color.white;
    }

    // Debug
    int prevId;
    /// <summary>
    /// These fields hold the last values actually sent. They feed the change test in TrySchedule
    /// and the debug display.
    /// </summary>
    string prevTitle;
    string prevDescription;
    long prevTime;
}

public class NotificationFixed : NotificationInstance{
    /// <summary>
    /// This is a fixed delay in seconds counted from each scheduling, not an absolute time.
    /// </summary>
    int delay;

    string localizationSection;
    int localizationTitle;
    int localizationDescription;

    /// <summary>
    /// Title and description are indexes into the localization section, resolved each time the
    /// notification is scheduled.
    /// </summary>
    public NotificationFixed(int _id, int _minimumTime, int _delay, string _section, int _title, int _description, int _threshold = 0) : base(_id, _minimumTime)
    {
        delay = _delay;
        localizationSection = _section;
        localizationTitle = _title;
        localizationDescription = _description;
        thresholdSecondsChange = _threshold;
    }

    public override long GetTime()
    {
        return delay;
    }

    public override string GetTitle()
    {
        return Localization.GetText(localizationSection, localizationTitle);
    }

    public override string GetDescription()
    {
        return Localization.GetText(localizationSection, localizationDescription);
    }
}

public class NotificationDate : NotificationInstance
{
    /// <summary>
    /// An absolute fire time in seconds on the same clock as NowSeconds, so GetTime returns the
    /// seconds remaining.
    /// </summary>
    long date;

    public NotificationDate(int _id, int _minimumTime, long _date, int _threshold = 0): base(_id, _minimumTime)
    {
        date = _date;
        thresholdSecondsChange = _threshold;
    }

    public override long GetTime()
    {
        return date - Belnoren.Tools.NowSeconds();
    }
    
    public override string GetTitle()
    {
        return "TITLE TEST";
    }

    public override string GetDescription()
    {
        return "Body test.";
    }

    /// <summary>
    /// Once the date has passed, the entry removes itself from the manager's list instead of being
    /// scheduled.
    /// </summary>
    public override void Schedule(bool condition = true)
    {
        if (GetTime() > 0)
        {
            base.Schedule(condition);
        }
        else
        {
            NotificationsManager.notifs.Remove(this);
        }
    }
}

public class ResetNotification : NotificationInstance{
    public ResetNotification(int _id, int _minimumTime) : base(_id, _minimumTime)
    {
    }

    public override string GetTitle(){
        return Localization.GetText("notifications", 0);
    }

    public override string GetDescription(){
        return Localization.GetText("notifications", 1);
    }

    /// <summary>
    /// Counts the seconds to the next noon or midnight. At 10:30:15 this gives (11-10)*3600 +
    /// (59-30)*60 + (60-15) = 3600 + 1740 + 45 = 5385, which lands exactly at 12:00:00. At 12:00:00
    /// it gives 11*3600 + 59*60 + 60 = 43200, which is midnight.
    /// </summary>
    public override long GetTime(){
        long sec = 0;
        if (System.DateTime.Now.Hour < 12) {
            sec = (11 - System.DateTime.Now.Hour) * 60 * 60 + (59 - System.DateTime.Now.Minute) * 60 + (60 - System.DateTime.Now.Second);
        } else {
            sec = (23 - System.DateTime.Now.Hour) * 60 * 60 + (59 - System.DateTime.Now.Minute) * 60 + (60 - System.DateTime.Now.Second);
        }
        return sec;
    }

}
