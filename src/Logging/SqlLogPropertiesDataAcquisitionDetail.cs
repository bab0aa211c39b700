/*
 * Describes one attempt within a data-acquisition operation and converts it to Serilog property
 * enrichers. It records the retry number, local IP, request and response timings, response status
 * and content, and any exception details. The constructors fix the log type, the target
 * (defaulting to LogTarget.SQL) and a parent GUID. The caller fills the remaining fields before
 * calling ToPropertyEnricherArray.
 */
using Serilog.Core;
using Serilog.Core.Enrichers;
using syntax.DbFx.Logging;

namespace syntax.Logging
{
    /// <summary>
    /// Group of properties used for data acquisition detail logging.
    /// </summary>
    public sealed class SqlLogPropertiesDataAcquisitionDetail : LogProperties
    {
        /// <summary>
        /// Set only by the constructor; it holds the GUID passed in as parentID.
        /// </summary>
        public Guid ParentID { get; private set; }
        /// <summary>
        /// Numeric fields default to 0 rather than null, so an attempt with no response or
        /// exception still logs 0 for those codes.
        /// </summary>
        public int? RetryNr { get; set; } = 0;
        public string LocalIP { get; set; }
        public int? RequestDuration { get; set; } = 0;
        public int? ResponseDuration { get; set; } = 0;
        public int? ResponseStatusCode { get; set; } = 0;
        public string ResponseContent { get; set; }
        public string ResponseContentXml { get; set; }
        public long? ResponseContentLength { get; set; } = 0;
        public string ExceptionType { get; set; }
        public string ExceptionMessage { get; set; }
        public int? ExceptionStatusCode { get; set; } = 0;
        /// <summary>
        /// Both timestamps take the local time at construction, so the caller must set them around
        /// the actual request to get a meaningful span.
        /// </summary>
        public DateTime OperationDetailStart { get; set; } = DateTime.Now;
        public DateTime OperationDetailEnd { get; set; } = DateTime.Now;


        #region constructors
        private SqlLogPropertiesDataAcquisitionDetail() { }
        /// <summary>
        /// Chains to the full constructor with LogTarget.SQL.
        /// </summary>
        public SqlLogPropertiesDataAcquisitionDetail(string logType, Guid parentID) : this(logType, LogTarget.SQL, parentID) { }
        public SqlLogPropertiesDataAcquisitionDetail(string logType, LogTarget logTargetId, Guid parentID)
        {
            LogType = logType;
            LogTargetId = (int)logTargetId;
            ParentID = parentID;
        }
        #endregion
    }

    public static class SqlLogPropertiesDataAcquisitionDetailExtensions
    {
        /// <summary>
        /// Produces one enricher per field under fixed string keys. Null strings and null nullable
        /// values become null-valued properties; they are not dropped.
        /// </summary>
        public static PropertyEnricher[] ToPropertyEnricherArray(this SqlLogPropertiesDataAcquisitionDetail props)
        {
            return new PropertyEnricher[] 
            { 
                    new PropertyEnricher("LogType", props.LogType),
                    new PropertyEnricher("LogTargetId", props.LogTargetId),

                    new PropertyEnricher("ParentID", props.ParentID),
                    new PropertyEnricher("RetryNr", props.RetryNr),

                    new PropertyEnricher("LocalIP", props.LocalIP),
                    new PropertyEnricher("RequestDuration", props.RequestDuration),
                    new PropertyEnricher("ResponseDuration", props.ResponseDuration),
                    new PropertyEnricher("ResponseStatusCode", props.ResponseStatusCode),
                    new PropertyEnricher("ResponseContent", props.ResponseContent),
                    new PropertyEnricher("ResponseContentXml", props.ResponseContentXml),
                    new PropertyEnricher("ResponseContentLength", props.ResponseContentLength),

                    new PropertyEnricher("ExceptionType", props.ExceptionType),
                    new PropertyEnricher("ExceptionMessage", props.ExceptionMessage),
                    new PropertyEnricher("ExceptionStatusCode", props.ExceptionStatusCode),

                    new PropertyEnricher("OperationDetailStart", props.OperationDetailStart),
                    new PropertyEnricher("OperationDetailEnd", props.OperationDetailEnd)
            };
        }
    }
}
