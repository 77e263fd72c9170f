/*
 * Records timestamped player-facing messages and keeps them in the game state. Log and
 * Notification are serializable records stamped with the current game time when created.
 * NotificationCenter holds both lists, and its static helpers always route to
 * GameState.Instance.notifications. Logs are capped at 100 entries and raise changeListeners on
 * each change. Notifications build up in their own list, and the Pop variants also open a panel
 * through the PanelManager and return it so callers can react when it closes.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

[Serializable]
public class Log
{
    /// <summary>
    /// Game time at creation; the display strings truncate it to whole units.
    /// </summary>
    float time;
    string message;
    /// <summary>
    /// The color is stored as separate components and alpha is dropped; Color rebuilds it through
    /// the three-argument constructor, which sets alpha to 1.
    /// </summary>
    float r, g, b;
    MapPosition position;

    /// <summary>
    /// Private, so logs are only made through the static factories below.
    /// </summary>
    Log (string message, Color color, MapPosition position)
    {
        this.time = GameManager.Instance.TimeManager.GameTime;
        this.message = message;
        this.position = position;
        this.r = color.r;
        this.g = color.g;
        this.b = color.b;
    }

    public Color Color
    {
        get { return new Color (this.r, this.g, this.b); }
    }

    public string DisplayText
    {
        // The cast truncates, so a log made at game time 125.7 is shown with the time string for
        // 125.
        get { return Utils.GetTimeString ((long)this.time) + ": " + this.message; }
    }

    public MapPosition Position
    {
        get { return this.position; }
    }

    public static Log InfoLog (string message, MapPosition position)
    {
        return new Log (message, Color.black, position);
    }

    public static Log ErrorLog (string message, MapPosition position)
    {
        return new Log (message, Color.red, position);
    }

    public static Log WarningLog (string message, MapPosition position)
    {
        return new Log (message, Color.black, position);
    }
}

[Serializable]
public class Notification
{
    float time;
    string message;
    string title;
    MapPosition position;
    string image;

    public Notification (string title, string message, MapPosition position, string image)
    {
        this.time = GameManager.Instance.TimeManager.GameTime;
        this.title = title;
        this.message = message;
        this.position = position;
        this.image = image;
    }

    public string DisplayTime { get { return Utils.GetTimeString ((long)this.time); } }

    public string Message { get { return this.message; } }

    public string Title { get { return this.title; } }

    public MapPosition Position { get { return this.position; } }

    public string Image { get { return this.image; } }
}

[Serializable]
public class NotificationCenter
{
    /// <summary>
    /// The field target keeps subscribers out of the save, so after a load the event stays null
    /// until listeners subscribe again.
    /// </summary>
    [field: NonSerialized]
    public event Action changeListeners;

    List<Log> logMessages = new List<Log> ();
    List<Notification> notifications = new List<Notification> ();

    public List<Log> Logs
    {
        get { return this.logMessages; }
    }

    public List<Notification> Notifications
    {
        get { return this.notifications; }
    }

    public static void InfoLog (string message)
    {
        // A null position marks a message that has no map location.
        NotificationCenter.InfoLog (message, null);
    }

    public static void InfoLog (string message, MapPosition position)
    {
        GameState.Instance.notifications.AddLog (Log.InfoLog (message, position));
    }

    public static void ErrorLog(string message)
    {
        ErrorLog(message, null);
    }

    public static void ErrorLog(string message, MapPosition position)
    {
        GameState.Instance.notifications.AddLog(Log.ErrorLog(message, position));
    }

    public static void WarningLog(string message)
    {
        WarningLog(message, null);
    }

    public static void WarningLog (string message, MapPosition position)
    {
        GameState.Instance.notifications.AddLog (Log.WarningLog (message, position));
    }

    public static void Notification (string title, string message, MapPosition position)
    {
        GameState.Instance.notifications.AddNotification (title, message, position, false);
    }

    /// <summary>
    /// The notification is stored before its panel is shown, and onClose is attached to the
    /// returned panel afterwards.
    /// </summary>
    public static NotificationDisplayPanelScript PopNotification (string title, string message, MapPosition position, bool pause = false, Action onClose = null)
    {
        var notification = GameState.Instance.notifications.AddNotification (title, message, position, pause);
        var panel = GameManager.Instance.PanelManager.DisplayNotification (notification, pause);
        panel.onClose = onClose;

        return panel;
    }

    public static RandomEventPanelScript PopRandomEvent (string title, string message, MapPosition position, bool pause, string imageName, RandomEvent randomEvent,
                                               Action onClose = null,
                                               List<EventBranchChoice> options = null,
                                               Action<EventBranchChoice> callback = null
    )
    {
        // The image name is kept on the stored notification, so the history can show it again
        // later.
        var notification = GameState.Instance.notifications.AddNotification (title, message, position, pause, imageName);
        var panel = GameManager.Instance.PanelManager.DisplayRandomEvent (notification, randomEvent, pause, options, callback);
        panel.onClose = onClose;

        return panel;
    }

    public static void ClearLogs ()
    {
        GameState.Instance.notifications.logMessages.Clear ();

        // Checked for null because the event has no subscribers until a listener attaches, and is
        // reset after a load.
        if (GameState.Instance.notifications.changeListeners != null)
            GameState.Instance.notifications.changeListeners ();
    }

    void AddLog(Log log)
    {
        logMessages.Add(log);

        // Only one entry is added per call, so dropping index 0 keeps the oldest-out cap: the
        // 101st log removes the first one.
        if (logMessages.Count > 100)
            logMessages.RemoveAt(0);

        if (changeListeners != null)
            changeListeners();
    }

    /// <summary>
    /// Unlike AddLog, this grows without limit and raises no change event.
    /// </summary>
    Notification AddNotification (string title, string message, MapPosition position, bool pause, String image = null)
    {
        var newNotification = new Notification (title, message, position, image);
        this.notifications.Add (newNotification);
        return newNotification;
    }
}
