/*
 * Persists the launch count, the first-launch time and the accumulated play time in MgLocalPrefs
 * and exposes them as static properties. Awake, on a component kept across scene loads, increments
 * the launch counter, records the first-launch minute only once, loads the stored total and starts
 * the session clock. The static values stay at zero until some instance's Awake has run.
 */
using System;
using UnityEngine;

public class RennoviaSomeAnalytics : MonoBehaviour
{
    private const string KEY_CURRENT_GAME_LAUNCH_COUNT = "CurrentGameLaunchCount";
    private const string KEY_TIME_FIRST_LAUNCH_IN_MINUTES = "TimeFristLaunchInMinutes";
    private const string KEY_TOTAL_GAME_TIME_IN_MINUTES = "TotalGameTimeInMinutes";
    /// <summary>
    /// Times are kept as whole minutes counted from DateTime tick zero; current values are about
    /// 1.07e9, which still fits in an int.
    /// </summary>
    public const long TicksToMinutes = TimeSpan.TicksPerMinute;

    public static int currentGameLaunchCount { get; private set; }
    public static int timeFirstLaunchInMinutes { get; private set; }
    public static int timeAfterFirstLaunchInMinutes 
    { 
        get
        {
            // Uses local time, so changing the device clock shifts the result; if the first launch
            // was 90 minutes ago, this returns 90.
            return (int)(DateTime.Now.Ticks / TicksToMinutes) - timeFirstLaunchInMinutes;
        } 
    }

    public static int totalGameTimeInMinutes { 
        get
        {
            // Example: a stored total of 120 and a session started 30.5 minutes ago give 150,
            // because integer division drops the partial minute.
            return (int)((DateTime.Now.Ticks - timeSessionsStart) / TicksToMinutes + _totalGameTimeInMinutes);
        }
    }
    private static int _totalGameTimeInMinutes;
    private static long timeSessionsStart;
    private static long _leftoverSessionTicks;

    private void Awake()
    {
        DontDestroyOnLoad(gameObject);

        int value = 0;

        MgLocalPrefs.instance.GetInt(KEY_CURRENT_GAME_LAUNCH_COUNT, ref value);
        // Counting starts from 0, so the first launch stores 1.
        currentGameLaunchCount = value + 1;
        MgLocalPrefs.instance.SetInt(KEY_CURRENT_GAME_LAUNCH_COUNT, currentGameLaunchCount);

        // The bool result tells whether the key exists, so the first-launch minute is written only
        // on the first launch.
        if (MgLocalPrefs.instance.GetInt(KEY_TIME_FIRST_LAUNCH_IN_MINUTES, ref value))
        {
            timeFirstLaunchInMinutes = value;
        }
        else
        {
            timeFirstLaunchInMinutes = (int)(DateTime.Now.Ticks / TicksToMinutes);
            MgLocalPrefs.instance.SetInt(KEY_TIME_FIRST_LAUNCH_IN_MINUTES, timeFirstLaunchInMinutes);
        }

        // Resets value, since the previous GetInt may have overwritten it with the first-launch
        // minute.
        value = 0;
        MgLocalPrefs.instance.GetInt(KEY_TOTAL_GAME_TIME_IN_MINUTES, ref value);
        _totalGameTimeInMinutes = value;

        timeSessionsStart = DateTime.Now.Ticks;

        MgLocalPrefs.instance.Save(true);
    }

    private void OnApplicationPause(bool pause)
    {
        if (pause)
        {
            // Folds the running session's whole minutes into the stored total on pause; resume
            // restarts the session clock from the seconds left over, so paused time is not counted.
            _leftoverSessionTicks = (DateTime.Now.Ticks - timeSessionsStart) % TicksToMinutes;
            _totalGameTimeInMinutes = totalGameTimeInMinutes;
            MgLocalPrefs.instance.SetInt(KEY_TOTAL_GAME_TIME_IN_MINUTES, _totalGameTimeInMinutes);
            MgLocalPrefs.instance.Save(true);
        }
        else
        {
            timeSessionsStart = DateTime.Now.Ticks - _leftoverSessionTicks;
        }
    }
}
