/*
 * Sends alarms to the host; here that means writing the alarm id to the log under AlarmHandle.
 */
using TALTALOR.Common.Logging;

namespace TALTALOR.Common.ErrorHandling
{
    public static class ExceptionInfo
    {
        public static void SendAlarmToHost(int alarmId)
        {
            Log.WriteIfEnabled(LogCategory.AlarmHandle, "ExceptionInfo", "SendAlarmToHost, alarm id:{0}", alarmId);
        }
    }
}
