/*
 * Writes timestamped lines to the Unity console through three static methods, each fixing a
 * message type and a level; InternalLog drops anything whose level is below MinLogLevel.
 */
using UnityEngine;

public class LogUtils : MonoBehaviour
{
    /// <summary>
    /// With Normal as the threshold, LogDetailInfo output is dropped while LogNormalEvent and
    /// LogError print.
    /// </summary>
    const LogLevel MinLogLevel = LogLevel.Normal;
    public enum LogType
    {
        Event = 0,  //玩家操作记录
        Error,          //异常
        Info,           //详细信息
    }
    public enum LogLevel
    {
        Detail = 0,     //详细信息
        Normal,     //重要信息
        Important,   //错误信息

    }
    /// <summary>
    /// 打印玩家行为
    /// </summary>
    /// <param name="content"></param>
    public static void LogNormalEvent(string content)
    {
        InternalLog(LogType.Event, LogLevel.Normal, content);
    }
    /// <summary>
    /// 异常
    /// </summary>
    /// <param name="content"></param>
    public static void LogError(string content)
    {
        InternalLog(LogType.Error, LogLevel.Important, content);
    }

    /// <summary>
    /// 详细信息
    /// </summary>
    /// <param name="content"></param>
    public static void LogDetailInfo(string content)
    {
        InternalLog(LogType.Info, LogLevel.Detail, content);
    }

    static void InternalLog(LogType type, LogLevel level, string content)
    {
        // Enum values compare as integers: Detail 0 is below Normal 1, so only Normal and
        // Important pass.
        if (level >= MinLogLevel)
        {
            System.DateTime time = System.DateTime.Now;
            // The type prints as its enum name, so an error reads "[<time>][Error] content".
            string logContent = string.Format("[{0}][{1}] {2}", time.ToString("yyyy-MM-dd HH:mm:ss"), type, content);
            // Errors also go through Debug.Log at the console's normal severity.
            Debug.Log(logContent);
        }

    }
}
