/*
 * Formats Serilog events as Elasticsearch JSON, changing only how properties are written: each key
 * gets a one-letter prefix for the kind of value it holds, so date, integer, decimal and text
 * values land under distinct field names. All constructor options pass unchanged to the base
 * formatter.
 */
using Serilog.Events;
using Serilog.Formatting.Elasticsearch;
using System;
using System.Collections.Generic;
using System.IO;

namespace syntax.Logging;

internal class ElasticsearchPropertyTypeNamedFormatter : ElasticsearchJsonFormatter
{
    public ElasticsearchPropertyTypeNamedFormatter(bool omitEnclosingObject = false,
        string closingDelimiter = null,
        bool renderMessage = true,
        IFormatProvider formatProvider = null,
        ISerializer serializer = null,
        bool inlineFields = false,
        bool renderMessageTemplate = true,
        bool formatStackTraceAsArray = false) :
        base(omitEnclosingObject, closingDelimiter, renderMessage, formatProvider, serializer,
            inlineFields, renderMessageTemplate, formatStackTraceAsArray)
    {
    }

    protected override void WritePropertiesValues(IReadOnlyDictionary<string, LogEventPropertyValue> properties,
        TextWriter output)
    {
        // Shared by ref across every WriteJsonProperty call so the delimiter state carries from
        // one property to the next.
        string precedingDelimiter = "";
        foreach (KeyValuePair<String, LogEventPropertyValue> pair in properties)
        {
            char type; //type name shortform to prepend to key
            object value; //scalar value itself

            switch (pair.Value)
            {
                // Case order matters: the catch-all scalar case below would otherwise claim dates
                // and numbers as text.
                case ScalarValue { Value: DateTime or DateTimeOffset } scalarValue:
                    type = 'D';
                    value = scalarValue.Value;
                    break;
                case ScalarValue { Value: long or int or short or byte or ulong or uint or ushort or sbyte } scalarValue:
                    type = 'I';
                    value = scalarValue.Value;
                    break;
                case ScalarValue { Value: float or double or decimal } scalarValue:
                    type = 'F';
                    value = scalarValue.Value;
                    break;
                // A null scalar matches here and yields a null value under an 'S' key.
                case ScalarValue {Value: var val}:
                    type = 'S';
                    value = val?.ToString();
                    break;
                // Non-scalar values such as sequences or structures are written as their ToString
                // text, so they are always typed 'S'.
                default:
                    type = 'S';
                    value = pair.Value?.ToString();
                    break;
            }
            
            // For example, an int property "Count" with value 5 is written as key "ICount"; a
            // string "User" becomes "SUser".
            var key = "" + type + pair.Key;
            WriteJsonProperty(key, value, ref precedingDelimiter, output);
        }
    }
}
