/*
 * Builds an XML text fragment for a log message from action and status codes, log file, text,
 * user, item, category, class, function and a detail fragment. Callers fill an XmlLogMessage and
 * call Generate to get the string.
 */
using syntax.LogFx;
using System.Security;
using System.Text.RegularExpressions;

namespace syntax.Logging
{
    /// <summary>
    /// Log message rendered as XML.
    /// </summary>
    public sealed class XmlLogMessage
    {
        public BasicTypes.eventAction Action { get; set; }
        public string Logfile { get; set; } = string.Empty;
        public string Text { get; set; } = string.Empty;
        public int CategoryId { get; set; }
        public BasicTypes.eventMessage Status { get; set; }
        public int UserID { get; set; }
        public long ItemID { get; set; }
        public string ClassName { get; set; } = string.Empty;
        public string FunctionName { get; set; } = string.Empty;
        public string DetailXml { get; set; } = string.Empty;
    }


    //Extension methods for class XmlLogMessage
    public static class XmlLogMessageExtensions
    {
        /// <summary>
        /// Generates the XML text of the message.
        /// </summary>
        public static string Generate(this XmlLogMessage props)
        {
            // The verbatim template spans several lines with tab indentation. In Multiline mode,
            // ^\s+ removes leading whitespace at the start of every line, leaving each element on
            // its own unindented line, such as "<actionID>12</actionID>". Logfile, Text, ClassName
            // and FunctionName are XML-escaped and DetailXml is inserted as-is; leading whitespace
            // on any line inside Text or DetailXml is stripped as well.
            return Regex.Replace(
                $@"<message>
						<actionID>{(int)props.Action}</actionID>
						<messageID>{(int)props.Status}</messageID>
						<logfile>{SecurityElement.Escape(props.Logfile)}</logfile>
						<text>{SecurityElement.Escape(props.Text)}</text>
						<userID>{props.UserID}</userID>
						<itemID>{props.ItemID}</itemID>
						<categoryID>{props.CategoryId}</categoryID>
						<class>{SecurityElement.Escape(props.ClassName)}</class>
						<function>{SecurityElement.Escape(props.FunctionName)}</function>
						<detailXml>{props.DetailXml}</detailXml>
					</message>"
                , @"^\s+", "", RegexOptions.Multiline);
        }
    }
}
