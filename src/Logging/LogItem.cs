/*
 * Plain record of one action's outcome: its id, action and target, success flag, reason, and error
 * source and message. The public constructor sets everything except StartTime and EndTime, which
 * stay at default(DateTime) until assigned.
 */
namespace syntax.Logging
{
    public class LogItem
    {
        public long ID { get; set; }
        public string Action { get; set; }
        public string ActionObject { get; set; }
        public string ErrorSource { get; set; }
        public string ErrorMessage { get; set; }
        public bool Success { get; set; }
        public string Reason { get; set; }
        public DateTime StartTime { get; set; }
        public DateTime EndTime { get; set; }

        /// <summary>
        /// Private, so callers must use the full constructor.
        /// </summary>
        private LogItem() { }

        public LogItem(long id, string action, string actionObject, bool success, string reason, string errorSource,
            string errorMessage)
        {
            ID = id;
            Action = action;
            ActionObject = actionObject;
            Success = success;
            Reason = reason;
            ErrorSource = errorSource;
            ErrorMessage = errorMessage;
        }
    }

}
