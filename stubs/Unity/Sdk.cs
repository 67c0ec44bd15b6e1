// Plain stand-ins for the Umeng analytics SDK and the Bugly crash-reporting SDK: each call is logged.
using UnityEngine;

namespace Umeng
{
    public static class Analytics
    {
        public static void StartWithAppKeyAndChannelId(string appKey, string channelId) { Debug.Log("Umeng: start " + appKey + ", " + channelId); }
        public static void SetLogEnabled(bool value) { Debug.Log("Umeng: log " + value); }
        /// <summary>
        /// Only logs the event id; the real Umeng SDK records the event and sends it to its
        /// servers.
        /// </summary>
        public static void Event(string eventId) { Debug.Log("Umeng: event " + eventId); }
        public static void onPause() { Debug.Log("Umeng: pause"); }
        public static void onResume() { Debug.Log("Umeng: resume"); }
        public static void onKillProcess() { Debug.Log("Umeng: kill process"); }
    }
}

public static class BuglyAgent
{
    public static void ConfigDebugMode(bool enable) { Debug.Log("Bugly: debug mode " + enable); }
    public static void InitWithAppId(string appId) { Debug.Log("Bugly: init " + appId); }
    public static void EnableExceptionHandler() { Debug.Log("Bugly: exception handler enabled"); }
}
