/*
 * Holds the fields of one database event log entry (action, status, category, user, item and log
 * file) together with a wrapped LogProperties instance, and flattens them into Serilog property
 * enrichers. A caller builds it from existing log properties, sets the fields, then calls
 * ToPropertyEnricherArray to attach them to an event.
 */
using Serilog.Core;
using Serilog.Core.Enrichers;
using syntax.DbFx.Logging;
using syntax.LogFx;

namespace syntax.Logging
{
    /// <summary>
    /// Group of properties used for database event logging.
    /// </summary>
    public sealed class SqlLogPropertiesEvent : LogProperties
    {
        public LogProperties LogProperties { get; private set; }
        public BasicTypes.eventAction Action { get; set; }
        public BasicTypes.eventMessage Status { get; set; }
        public int CategoryId { get; set; }
        public int UserId { get; set; }
        public long ItemId { get; set; }
        public string Logfile { get; set; }

        #region constructors
        /// <summary>
        /// Private so that every instance is created with a LogProperties argument.
        /// </summary>
        private SqlLogPropertiesEvent() { }
        public SqlLogPropertiesEvent(LogProperties sqlConnectionLogProperties)
        {
            LogProperties = sqlConnectionLogProperties;
        }
        #endregion
    }

    public static class SqlLogPropertiesEventExtensions
    {
        /// <summary>
        /// Transforms the object to PropertyEnricher[] 
        /// </summary>
        public static PropertyEnricher[] ToPropertyEnricherArray(this SqlLogPropertiesEvent props)
        {
            // Enums are cast to int, so the sink receives numeric codes: ExportClips becomes 12
            // and Error_FileAccess becomes -2100. The true argument makes Serilog destructure the
            // wrapped LogProperties into its members instead of logging its ToString text.
            return new PropertyEnricher[]
            {
                    new PropertyEnricher("LogProperties", props.LogProperties, true),
                    new PropertyEnricher("ActionId", (int)props.Action),
                    new PropertyEnricher("StatusId", (int)props.Status),
                    new PropertyEnricher("CategoryId", props.CategoryId),
                    new PropertyEnricher("UserId", props.UserId),
                    new PropertyEnricher("ItemId", props.ItemId),
                    new PropertyEnricher("Logfile", props.Logfile),
            };
        }
    }
}
