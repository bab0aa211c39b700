/*
 * Base of the SQL log property groups: the log type that selects a sink's column layout and the
 * target the event is meant for. The SQL sinks accept only events whose target is LogTarget.SQL.
 */
namespace syntax.DbFx.Logging
{
    public enum LogTarget
    {
        SQL = 2
    }

    public class LogProperties
    {
        public string LogType { get; set; }
        public int LogTargetId { get; set; }
    }
}
