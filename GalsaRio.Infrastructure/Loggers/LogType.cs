/*
 * Log levels numbered from zero; FormatMessage prints their names in lowercase.
 */
namespace GalsaRio.Infrastructure.Loggers
{
    public enum LogType
    {
        Error = 0,
        Warning,
        Debug,
        Info
    }
}
