/*
 * Describes one data-acquisition operation and turns it into Serilog property enrichers: render
 * process, customer, interface and service identity, the channel and clip hierarchy, duration and
 * retry counters, and the outgoing request. The constructors fix the log type, the log target and
 * the operation GUID. The target defaults to LogTarget.SQL. Everything else is set by the caller
 * before ToPropertyEnricherArray copies the current values into enrichers.
 */
using Serilog.Core;
using Serilog.Core.Enrichers;
using syntax.DbFx.Logging;

namespace syntax.Logging
{
    /// <summary>
    /// Group of properties used for data acquisition logging.
    /// </summary>
    public sealed class SqlLogPropertiesDataAcquisition : LogProperties
    {
        /// <summary>
        /// Has a private setter, so the operation identity is fixed once the constructor runs.
        /// </summary>
        public Guid OperationID { get; private set; }
        public string RenderProcessInitiatorName { get; set; }
        /// <summary>
        /// The nullable numeric fields start at 0, not null, so unset values are logged as 0. A
        /// field becomes a null property only when a caller assigns null explicitly.
        /// </summary>
        public int? RenderProcessType { get; set; } = 0;
        public int? RenderProcessSource { get; set; } = 0;
        public long? RenderProcessInitiatorID { get; set; } = 0;
        public string RenderProcessID { get; set; }
        public int? CustomerID { get; set; } = 0;
        public string InterfaceID { get; set; }
        public string ServiceID { get; set; }
        public long? RootChannelID { get; set; } = 0;
        public long? ParentChannelID { get; set; } = 0;
        public long? ChannelID { get; set; } = 0;
        public long? ClipID { get; set; } = 0;
        public short? Context { get; set; } = 0;
        public int? TotalDuration { get; set; } = 0;
        public int? FetchRetries { get; set; } = 0;
        public string RequestMethod { get; set; }
        public string RequestProtocol { get; set; }
        public string RequestHost { get; set; }
        public string RequestUrl { get; set; }
        public int? RequestPort { get; set; } = 0;
        public string RequestContentType { get; set; }
        public long? RequestContentLength { get; set; } = 0;
        public string RequestContent { get; set; }
        public string RequestContentXml { get; set; }
        /// <summary>
        /// Each initializer reads the local clock when the object is created. Unless the caller
        /// sets them, start and end both hold roughly the creation time, which yields a near-zero
        /// span.
        /// </summary>
        public DateTime OperationStart { get; set; } = DateTime.Now;
        public DateTime OperationEnd { get; set; } = DateTime.Now;


        #region constructors
        /// <summary>
        /// Private, so the log type and operation GUID must always be supplied.
        /// </summary>
        private SqlLogPropertiesDataAcquisition() { }
        /// <summary>
        /// Delegates to the full constructor with LogTarget.SQL as the target.
        /// </summary>
        public SqlLogPropertiesDataAcquisition(string logType, Guid operationID) : this(logType, LogTarget.SQL, operationID) { }
        public SqlLogPropertiesDataAcquisition(string logType, LogTarget logTargetId, Guid operationID)
        {
            LogType = logType;
            // The enum is stored as its int value in the inherited LogTargetId.
            LogTargetId = (int)logTargetId;
            OperationID = operationID;
        }
        #endregion
    }

    public static class SqlLogPropertiesDataAcquisitionExtensions
    {
        public static PropertyEnricher[] ToPropertyEnricherArray(this SqlLogPropertiesDataAcquisition props)
        {
            // The string names are the property keys the sink sees. Renaming a C# property does
            // not change them, and changing a string breaks anything that matches on that key.
            // Values are copied at call time, so later edits to the object do not affect the
            // returned array. The values of the tinyint and int columns are cast to byte and int,
            // since the SQL sink writes NULL for a value whose type differs from its column's.
            return new PropertyEnricher[] 
            { 
                    new PropertyEnricher("LogType", props.LogType),
                    new PropertyEnricher("LogTargetId", props.LogTargetId),

                    new PropertyEnricher("OperationID", props.OperationID),

                    new PropertyEnricher("RenderProcessType", (byte?)props.RenderProcessType),
                    new PropertyEnricher("RenderProcessSource", (byte?)props.RenderProcessSource),
                    new PropertyEnricher("RenderProcessInitiatorName", props.RenderProcessInitiatorName),
                    new PropertyEnricher("RenderProcessInitiatorID", (int?)props.RenderProcessInitiatorID),
                    new PropertyEnricher("RenderProcessID", props.RenderProcessID),

                    new PropertyEnricher("CustomerID", props.CustomerID),
                    new PropertyEnricher("InterfaceID", props.InterfaceID),
                    new PropertyEnricher("ServiceID", props.ServiceID),

                    new PropertyEnricher("RootChannelID", props.RootChannelID),
                    new PropertyEnricher("ParentChannelID", props.ParentChannelID),
                    new PropertyEnricher("ChannelID", props.ChannelID),
                    new PropertyEnricher("ClipID", props.ClipID),
                    new PropertyEnricher("Context", (byte?)props.Context),

                    new PropertyEnricher("TotalDuration", props.TotalDuration),
                    new PropertyEnricher("FetchRetries", props.FetchRetries),

                    new PropertyEnricher("RequestMethod", props.RequestMethod),
                    new PropertyEnricher("RequestProtocol", props.RequestProtocol),
                    new PropertyEnricher("RequestHost", props.RequestHost),
                    new PropertyEnricher("RequestUrl", props.RequestUrl),
                    new PropertyEnricher("RequestPort", props.RequestPort),
                    new PropertyEnricher("RequestContentType", props.RequestContentType),
                    new PropertyEnricher("RequestContentLength", props.RequestContentLength),
                    new PropertyEnricher("RequestContent", props.RequestContent),
                    new PropertyEnricher("RequestContentXml", props.RequestContentXml),

                    new PropertyEnricher("OperationStart", props.OperationStart),
                    new PropertyEnricher("OperationEnd", props.OperationEnd)
            };
        }
    }
}
