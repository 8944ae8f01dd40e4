/*
 * Stand-in for the GCloud SDK's entry point, not the SDK's code. Initialize starts the native core
 * through the project's GCloudCore and turns its int into a Result; SetLogger keeps the handler and
 * the priority, passes the level on to the core, and the stand-in reports its own steps through
 * the handler when they are at or above that priority.
 */
namespace GCloud
{
    public enum LogPriority
    {
        Verbose = 0,
        Debug = 1,
        Info = 2,
        Warning = 3,
        Error = 4,
        None = 5,
    }

    public delegate void LogHandler(LogPriority priority, string message);

    public class InitializeInfo
    {
        public long GameId;
        public string GameKey;

        public InitializeInfo(long gameId, string gameKey)
        {
            GameId = gameId;
            GameKey = gameKey;
        }
    }

    public class Result
    {
        public static readonly Result Success = new Result(0, "Success");

        public readonly int ErrorCode;
        public readonly string Reason;

        public Result(int errorCode, string reason)
        {
            ErrorCode = errorCode;
            Reason = reason;
        }
    }

    public abstract class IGCloud
    {
        static IGCloud instance;

        public static IGCloud Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new GCloudService();
                }
                return instance;
            }
        }

        public abstract Result Initialize(InitializeInfo info);

        public abstract void SetLogger(LogPriority priority, LogHandler handler);

        class GCloudService : IGCloud
        {
            LogPriority logPriority = LogPriority.Info;
            LogHandler logHandler;

            public override Result Initialize(InitializeInfo info)
            {
                int ret = GCloudCore.Instance.Initialize();
                Report(LogPriority.Info, string.Format("GCloud initialize game {0}: core returned {1}", info.GameId, ret));
                return ret == 0 ? Result.Success : new Result(ret, string.Format("GCloud core initialize failed with code {0}", ret));
            }

            public override void SetLogger(LogPriority priority, LogHandler handler)
            {
                logPriority = priority;
                logHandler = handler;
                GCloudCore.Instance.SetLogLevel((int)priority);
                Report(LogPriority.Debug, string.Format("GCloud log priority {0}", priority));
            }

            void Report(LogPriority priority, string message)
            {
                if (logHandler != null && priority >= logPriority)
                {
                    logHandler(priority, message);
                }
            }
        }
    }
}
