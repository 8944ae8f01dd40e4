/*
 * Declares the contract of a security event reporting service. Init takes an app id, debug switch
 * and environment, and Start opens a session for a zone, tag and room address. Status, pay and
 * named key-value events are sent through the service, and diagnostics come back as code, message
 * and extra text.
 */
using System.Collections.Generic;

namespace GCloud.Gem
{
    public delegate void LogEventHandler(int errCode, string errMsg, string extMsg);

    public interface IGemService
    {
        void SetLogEventHandler(LogEventHandler logEventHandler);

        void Init(string appId, bool debug, int env);

        void Start(string zoneId, string tag, string roomIp);

        void SetUserName(int accountType, string openId);

        void End();

        void SetEvent(int tag, bool status, string msg, bool authorize, bool finish);

        void ReportEvent(string eventName, Dictionary<string, string> eventParams);

        void DetectInTimeout();

        void SetPayEvent(int id, int tag, bool status, string msg);
    }
}
