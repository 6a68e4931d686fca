/*
 * Runs a game clock whose day is 600 real seconds, split into five 120-second time zones, counted
 * from a base time persisted in baseTime.xml. StartTimeZoneInvoking loads that base time, or
 * creates and saves one, and then schedules an Invoke for the next zone boundary. Each boundary
 * raises TimeZoneHasChanged, then the reached zone's own HasCome event, and schedules the next
 * boundary. LSTime splits elapsed seconds into whole game days plus seconds within the day, and
 * LSClock.Now returns real seconds since the base time as an LSTime.
 */
using UnityEngine;
using System.IO;

public class LSClock : SE9Singleton<LSClock>
{
    //==================================================
    // Constants
    //==================================================

    public const int TIME_ZONE_LENGTH_SECONDS = 120;
    public const int NUM_TIME_ZONES = 5;
    public const int DAY_LENGTH_SECONDS = 600;

    public const string BASE_TIME_FILE_NAME = "baseTime.xml";

    //==================================================
    // Public properties
    //==================================================

    public static readonly LSTimeZone MORNING  = new LSTimeZone("Morning");
    public static readonly LSTimeZone DAYTIME  = new LSTimeZone("DayTime");
    public static readonly LSTimeZone EVENING  = new LSTimeZone("Evening");
    public static readonly LSTimeZone NIGHT    = new LSTimeZone("Night");
    public static readonly LSTimeZone MIDNIGHT = new LSTimeZone("MidNight");

    /// <summary>
    /// Order matters: CurrentTimeZoneIndex indexes this array, so entry i covers day seconds
    /// [i*120, (i+1)*120).
    /// </summary>
    public static readonly LSTimeZone[] TIME_ZONES = new LSTimeZone[] {
        MORNING, DAYTIME, EVENING, NIGHT, MIDNIGHT
    };

    public event System.EventHandler<LSClockEventArgs> TimeZoneHasChanged;

    public LSTime Now
    {
        get
        {
            // Elapsed seconds since baseTime on the LSDateTime.JapanNow clock; before
            // StartTimeZoneInvoking, baseTime is the default DateTime.
            return new LSTime((float)(LSDateTime.JapanNow - baseTime).TotalSeconds);
        }
    }

    public LSTimeZone CurrentTimeZone
    {
        get
        {
            // Returns null until StartTimeZoneInvoking has run.
            if(!timeStarted) return null;
            return TIME_ZONES[CurrentTimeZoneIndex];
        }
    }

    public int CurrentTimeZoneIndex
    {
        get
        {
            // Seconds is always in [0, 600), so the index is 0..4; for example, day second 250
            // gives 250 / 120 = 2, which is EVENING.
            return (int)Now.Seconds / TIME_ZONE_LENGTH_SECONDS;
        }
    }    

    //==================================================
    // Private fields
    //==================================================

    private SE9SaveManager saveManager = null;
    /// <summary>
    /// Real-world instant that counts as game time zero; it is loaded from or saved to
    /// BASE_TIME_FILE_NAME.
    /// </summary>
    private System.DateTime baseTime;

    private bool timeStarted;

    //==================================================
    // MonoBehaviour methods
    //==================================================
    protected override void Awake()
    {
        saveManager = new SE9SaveManager();
    }

    //==================================================
    // Public methods
    //==================================================
    private void InitialSaveTime()
    {
        System.TimeSpan timeLength = new System.TimeSpan(0,0,TIME_ZONE_LENGTH_SECONDS);

        // Backdating by one zone length makes a fresh clock start at second 120, so the first zone
        // reached is DAYTIME, index 1; a failed save is only logged, and the in-memory base time
        // is still used.
        baseTime = LSDateTime.JapanNow - timeLength;
        try{
            saveManager.Save(baseTime, BASE_TIME_FILE_NAME);
        }
        catch(IOException e)
        {
            Debug.LogException(e);
        }
    }

    public void StartTimeZoneInvoking()
    {
        // Guard so the base time is loaded and the Invoke chain is started only once.
        if(timeStarted) return;
        timeStarted = true;

        try
        {
            baseTime = saveManager.Load<System.DateTime>(BASE_TIME_FILE_NAME, false);
        }
        catch(System.Exception e)
        {
            Debug.LogException(e);
            // Falling back to the default DateTime routes a failed load into the same path as a
            // missing save, so a new base time is created.
            baseTime = new System.DateTime();
        }

        if(baseTime.Equals(new System.DateTime()))
        {
            InitialSaveTime();
        }

        SetNextTimeZoneInvoking();
    }

    private void SetNextTimeZoneInvoking()
    {
        float seconds = Now.Seconds;

        // Time left until the next multiple of 120; at day second 130, 130 % 120 = 10 gives a
        // delay of 110.
        float delay = TIME_ZONE_LENGTH_SECONDS - seconds % TIME_ZONE_LENGTH_SECONDS;
        if(delay == 0) delay = .01f;

        Invoke("OnTimeZoneHasChanged", delay);
    }

    private void CancelTimeZoneInvoking()
    {
        CancelInvoke("OnTimeZoneHasChanged");
    }

    private void OnTimeZoneHasChanged()
    {
        if(!timeStarted) return;

        if(TimeZoneHasChanged != null)
        {
            var args = new LSClockEventArgs() {
                   Time = Now,
                   TimeZone = CurrentTimeZone,
                   TimeZoneIndex = CurrentTimeZoneIndex
               };

            TimeZoneHasChanged(this, args);
        }

        // The clock-wide event fires before the zone's own HasCome, and the next boundary is
        // scheduled only after both handlers return.
        CurrentTimeZone.OnHasCome(Now);
        SetNextTimeZoneInvoking();
    }

    private void OnApplicationPause(bool pauseStatus)
    {
        // On resume, the pending Invoke is replaced with one recomputed from the wall-clock time,
        // so the next call lines up with the real zone boundary after the pause.
        if(!pauseStatus && timeStarted)
        {
            CancelTimeZoneInvoking();
            SetNextTimeZoneInvoking();
        }
    }

    private void OnDestroy()
    {
        CancelTimeZoneInvoking();
    }
}

public struct LSTime
{
    public float TotalSeconds;

    public LSTime(float totalSeconds)
    {
        TotalSeconds = totalSeconds;
    }
    
    /// <summary>
    /// Builds a time from whole game days plus seconds; for example, (2, 130) gives 2 * 600 + 130 =
    /// 1330.
    /// </summary>
    public LSTime(int days, float seconds)
    {
        TotalSeconds = days * LSClock.DAY_LENGTH_SECONDS + seconds;
    }

    public int Days
    {
        get
        {
            // Truncating division: 1330 gives day 2; negative totals round toward zero, so -30
            // gives day 0.
            return (int)TotalSeconds / LSClock.DAY_LENGTH_SECONDS;
        }
    }

    public float Seconds
    {
        get
        {
            float seconds = TotalSeconds % LSClock.DAY_LENGTH_SECONDS;
            // Keeps Seconds in [0, 600) for negative totals; -30 % 600 = -30 becomes 570.
            if(seconds < 0) seconds += LSClock.DAY_LENGTH_SECONDS;
            return seconds;
        }
    }

    public override string ToString ()
    {
        return string.Format ("{0:0000}:{1:00}", Days, Seconds);
    }

    public static implicit operator float(LSTime t)
    {
        return t.TotalSeconds;
    }

    /// <summary>
    /// Comparison uses total seconds through the implicit float conversion; &gt;= reuses it with
    /// the operands swapped.
    /// </summary>
    public static bool operator <=(LSTime t1, LSTime t2)
    {
        return (float)t1 <= (float)t2;
    }

    public static bool operator >=(LSTime t1, LSTime t2)
    {
        return t2 <= t1;
    }
}

public class LSTimeZone
{
    //==================================================
    // Public properties
    //==================================================

    public string Name {get; private set;}

    public event System.EventHandler<LSTimeZoneEventArgs> HasCome;

    public LSTimeZone(string name)
    {
        this.Name = name;
    }

    /// <summary>
    /// protected internal lets LSClock fire this zone's event while outside code can only
    /// subscribe.
    /// </summary>
    protected internal void OnHasCome(LSTime time)
    {
        if(HasCome != null)
        {
            var args = new LSTimeZoneEventArgs() {
                Time = time
            };

            HasCome(this, args);
        }
    }
}

public class LSClockEventArgs : System.EventArgs
{
    //==================================================
    // Public properties
    //==================================================

    public LSTime Time {get; set;}
    public LSTimeZone TimeZone {get; set;}
    public int TimeZoneIndex {get; set;}
}

public class LSTimeZoneEventArgs : System.EventArgs
{
    //==================================================
    // Public properties
    //==================================================

    public LSTime Time {get; set;}
}
