/*
 * Serilog enricher that copies each event's message template into an EscapedMessage property with
 * line breaks replaced by a marker, so the message stays on one line.
 */
using Serilog.Core;
using Serilog.Events;
using System.Text.RegularExpressions;
using syntax.LogFx;

namespace syntax.Logging
{
    /// <summary>
    /// Replaces newlines in the message template of LogEvents and stores as a new property.
    /// </summary>
    public class MessageEnricher : ILogEventEnricher
    {
        private string NewlineReplacement = BasicTypes.NewlineReplacement;

        public MessageEnricher(string? newlineReplacement = null)
        {
            // A null argument falls back to the shared default marker.
            NewlineReplacement = newlineReplacement ?? BasicTypes.NewlineReplacement;
        }

        public void Enrich(LogEvent logEvent, ILogEventPropertyFactory propertyFactory)
        {
            if (logEvent.MessageTemplate is not null)
            {
                // Works on the template text, not the rendered message. Only Environment.NewLine
                // is matched, so on Windows a bare "\n" is left in place.
                LogEventProperty logEventProperty =
                    propertyFactory.CreateProperty("EscapedMessage", Regex.Replace(logEvent.MessageTemplate.ToString(), Environment.NewLine, NewlineReplacement));
                // If the event already has an EscapedMessage property, it is kept and this value
                // is discarded.
                logEvent.AddPropertyIfAbsent(logEventProperty);
            }
        }
    }
}
