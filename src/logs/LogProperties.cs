/*
 * The event properties that a row of the eventLog table takes its additional columns from.
 */
namespace logs.eventLog.logs
{
    public class LogProperties
    {
        public int ActionId { get; set; }
        public int StatusId { get; set; }
        public int CategoryId { get; set; }
        public int UserId { get; set; }
    }
}
