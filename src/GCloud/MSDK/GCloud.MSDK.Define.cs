/*
 * Declares the orientation choices for an in-app web view and the crash-report log levels, which
 * run from Silent at 0 to Verbose at 5. It also declares two generic result delegates, one of
 * which returns a string.
 */
namespace GCloud.MSDK {
    public enum MSDKWebViewOrientation {
        Auto = 1,
        Portrait = 2,
        Landscape = 3,
    }

    public enum MSDKCrashLevel {
        BuglyLogLevelSilent = 0,
        BuglyLogLevelError = 1,
        BuglyLogLevelWarn = 2,
        BuglyLogLevelInfo = 3,
        BuglyLogLevelDebug = 4,
        BuglyLogLevelVerbose = 5,
    }

    public delegate void OnMSDKRetEventHandler<T>(T ret);
    public delegate string OnMSDKStringRetEventHandler<T>(T ret);
}
