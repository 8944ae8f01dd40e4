/*
 * Frame-driven timer whose callback fires each time accumulated Time.deltaTime reaches the
 * interval. The constructor registers the timer with QSTimerSystem.Instance but leaves it stopped,
 * while DelayExec and RepeatExec both create and start one. A negative repeatCount repeats without
 * limit, and zero or a null callback stops all further firing.
 */
using UnityEngine;

public class QSTimer
{
    public delegate void Timeout(QSTimer timer);

    public int intParam = 0;

    private Timeout OnTimeout;
    private float interval = 1.0f;
    /// <summary>
    /// A value of -1 means unlimited, because Update only decrements positive counts, so a negative
    /// count never reaches 0.
    /// </summary>
    private int repeatCount = -1;
    private bool started = false;
    private float timerAccumulate = 0;

    public Vector3 vecParam = Vector3.zero;

    public object[] UserData;

    public QSTimer(Timeout callback, float interval, int repeatCount = -1)
    {
        OnTimeout = callback;
        this.interval = interval;
        this.repeatCount = repeatCount;
        QSTimerSystem.Instance.AddTimer(this);
    }

    //custom
    public static QSTimer DelayExec(float time, Timeout callback, params object[] userdata)
    {
        // A repeat count of 1 fires once after the given time.
        var timer = new QSTimer(callback, time, 1);
        timer.UserData = userdata;
        timer.Start();
        return timer;
    }

    public static QSTimer RepeatExec(float time, Timeout callback, int repeatCount, params object[] userdata)
    {
        var timer = new QSTimer(callback, time, repeatCount);
        timer.UserData = userdata;
        timer.Start();
        return timer;
    }

    public int RepeatCount
    {
        get
        {
            return repeatCount;
        }
    }

    public bool Started
    {
        get
        {
            return started;
        }
    }

    public void Start()
    {
        started = true;
    }

    public void Start(float interval)
    {
        this.interval = interval;
        started = true;
    }

    public void Stop()
    {
        started = false;
    }

    /// <summary>
    /// Setting the count to 0 and clearing the callback makes every later Update return early. When
    /// asked, it fires the callback one last time first.
    /// </summary>
    public void ToDelete(bool callTimeoutFunc = false)
    {
        repeatCount = 0;
        if (callTimeoutFunc && OnTimeout != null)
        {
            OnTimeout(this);
        }
        OnTimeout = null;
    }

    public void Update()
    {
        if (OnTimeout == null)
        {
            repeatCount = 0;
        }

        if (repeatCount == 0 || !started)
        {
            return;
        }

        // The accumulator resets to 0 instead of subtracting the interval, so any overshoot is
        // lost. For example, with an interval of 1 and frames of 0.4, it fires at 1.2 and starts
        // again from 0.
        timerAccumulate += Time.deltaTime;
        if (timerAccumulate >= interval)
        {
            timerAccumulate = 0;
            if (repeatCount > 0)
            {
                repeatCount--;
            }

            // An exception from the callback is logged, and the count has already been
            // decremented, so the timer keeps running.
            try
            {
                OnTimeout(this);
            }
            catch (System.Exception ex)
            {
                Debug.LogError("Catch exception:" + ex);
            }
        }
    }
}
