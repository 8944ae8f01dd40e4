/*
 * Checks the screen size every CheckInterval through a QSTimer that StartListen creates with
 * QSTimer.RepeatExec. ResolutionInfoIOHelper.WriteResolutionInfoToFile is called only when width
 * or height differs from the last pair seen, with the size at StartListen as the first pair.
 * OnDisable deletes the timer.
 */
using UnityEngine;

/// <summary>
/// 监听窗口大小变化, 变化后写入分辨率信息
/// </summary>
public class WindowReSizeMessageListenner
{
    const float CheckInterval = 0.5f;

    private QSTimer checkTimer;
    private int lastWidth;
    private int lastHeight;

    public void StartListen()
    {
        lastWidth = Screen.width;
        lastHeight = Screen.height;
        checkTimer = QSTimer.RepeatExec(CheckInterval, OnCheckSize, -1);
    }

    public void OnDisable()
    {
        if (null != checkTimer)
        {
            checkTimer.ToDelete();
            checkTimer = null;
        }
    }

    private void OnCheckSize(QSTimer timer)
    {
        if (Screen.width == lastWidth && Screen.height == lastHeight)
        {
            return;
        }
        lastWidth = Screen.width;
        lastHeight = Screen.height;
        ResolutionInfoIOHelper.WriteResolutionInfoToFile();
    }
}
