/*
 * Enumerates four SQL column provider choices, with None as the zero default.
 */
namespace syntax.Logging
{
    public enum LoggingSinkSqlColumnProvider
    {
        None = 0,
        EventLog = 1,
        DataAcquisition = 2,
        DataAcquisitionDetail = 3
    }
}
