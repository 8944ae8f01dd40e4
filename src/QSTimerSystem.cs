using System;
using System.Collections.Generic;

/// <summary>
/// Drives every QSTimer once a frame and drops the timers that are done.
/// </summary>
public class QSTimerSystem : SingletonHidden<QSTimerSystem>, IDisposable
{
    private List<QSTimer> timers = new List<QSTimer>();

    public void AddTimer(QSTimer timer)
    {
        timers.Add(timer);
    }

    public void Update()
    {
        // Timers added by a callback wait for the next frame.
        int count = timers.Count;
        for (int i = 0; i < count; i++)
        {
            timers[i].Update();
        }
        timers.RemoveAll(timer => timer.RepeatCount == 0);
    }

    public void Dispose()
    {
        timers.Clear();
    }
}
