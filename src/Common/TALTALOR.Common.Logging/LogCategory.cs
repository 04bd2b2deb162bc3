/*
 * Lists the categories Log prints in brackets by name; several differ only in case, and each is a
 * distinct value.
 */
namespace TALTALOR.Common.Logging
{
    public enum LogCategory
    {
        Application,
        Device,
        AlarmHandle,
        ERROR,
        Error,
        FUNCTION_IN_OUT,
        Debug,
        DEBUG,
        ECS,
        General,
        Warning,
        NOTIFY,
        PeripheralProxy,
        Trace,
        Communication,
        Info,
        CommandMethod,
        Exception
    }
}
