/*
 * Adds an "EscapedException" property to any event carrying an exception, holding its full text
 * with platform newlines replaced so it stays on one line.
 */
using System;
using System.Text.RegularExpressions;
using Serilog.Core;
using Serilog.Events;

namespace syntax.Logging
{
    public class ExceptionEnricher : ILogEventEnricher
    {
        string NewlineReplacement = syntax.LogFx.BasicTypes.NewlineReplacement;

        public ExceptionEnricher(string newlineReplacement = null)
        {
            // A null argument falls back to the shared default replacement.
            this.NewlineReplacement = newlineReplacement ?? syntax.LogFx.BasicTypes.NewlineReplacement;
        }

        public void Enrich(LogEvent logEvent, ILogEventPropertyFactory propertyFactory)
        {
            if (logEvent.Exception != null)
            {
                // The text is prefixed "EX: " and ends with a single "\n".
                var ex = propertyFactory.CreateProperty("EscapedException", "EX: " + Regex.Replace(logEvent.Exception.ToString(), Environment.NewLine, this.NewlineReplacement) + "\n");
                // An existing property of that name is kept, not overwritten.
                logEvent.AddPropertyIfAbsent(ex);
            }
        }

    }
}
