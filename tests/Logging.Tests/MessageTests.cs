/*
 * Checks two message formats: an enricher that adds the message template on one line to a JSON
 * console event, and an XML fragment built from an XmlLogMessage. The XML tests compare the whole
 * generated text and also parse it back, which covers both the layout and the escaping.
 */
using System.Text.Json;
using System.Xml.Linq;
using syntax.LogFx;

namespace syntax.Logging.Tests
{
    public class MessageTests
    {
        [Fact]
        public void MessageEnricher_AddsTemplateOnOneLine()
        {
            // The console is captured for the whole run, from building the logger to writing one
            // event, so the output holds exactly one JSON document for Parse below.
            var output = TestLogger.Console(() => TestLogger.Init(TestLogger.Configuration(
                    ("Logging:Logger:Any:LogLevel:Default", "Debug"),
                    ("Logging:Logger:ConsoleLogger:LogLevel:Default", "Debug"),
                    ("Logging:Logger:ConsoleLogger:LogDataFormat", "json"),
                    ("Logging:Logger:ConsoleLogger:LogDataTarget", "elasticsearch")))
                .ForContext(new MessageEnricher())
                .Information("Count {Count}\nnext line", 5));

            // The enricher's value is read from the fields object of the JSON document, not from
            // the top level.
            var fields = JsonDocument.Parse(output).RootElement.GetProperty("fields");
            // The template is kept raw, with {Count} not replaced by 5, and the newline becomes
            // the two-character marker [n]. A message over two lines therefore stays one line in
            // the field.
            Assert.Equal("Count {Count}[n]next line", fields.GetProperty("SEscapedMessage").GetString());
        }

        [Fact]
        public void XmlLogMessage_GeneratesFragmentWithNumericCodes()
        {
            var message = new XmlLogMessage
            {
                Action = BasicTypes.eventAction.ExportClips,
                Status = BasicTypes.eventMessage.Error_FileAccess,
                Logfile = "export.log",
                Text = "Clip missing",
                UserID = 7,
                ItemID = 42,
                CategoryId = 3,
                ClassName = "Exporter",
                FunctionName = "Run",
                DetailXml = "<clip id=\"42\"/>"
            };

            // The expected text uses LF line endings, so Generate's output is normalized from CRLF
            // first. The enum values appear as numbers, 12 and -2100. DetailXml is inserted as
            // markup, not escaped.
            Assert.Equal("<message>\n<actionID>12</actionID>\n<messageID>-2100</messageID>\n<logfile>export.log</logfile>\n"
                + "<text>Clip missing</text>\n<userID>7</userID>\n<itemID>42</itemID>\n<categoryID>3</categoryID>\n"
                + "<class>Exporter</class>\n<function>Run</function>\n<detailXml><clip id=\"42\"/></detailXml>\n</message>",
                message.Generate().Replace("\r\n", "\n"));
        }

        [Fact]
        public void XmlLogMessage_EscapesTextValues()
        {
            var message = new XmlLogMessage
            {
                Logfile = "a&b.log",
                Text = "Size < 5 & > 2",
                ClassName = "List<int>",
                FunctionName = "Add<T>"
            };

            // Parsing fails unless the output is well-formed XML. Value returns the unescaped
            // text, so each equality below shows that &, < and > were escaped on the way out and
            // restored here.
            var element = XElement.Parse(message.Generate());
            Assert.Equal("a&b.log", element.Element("logfile").Value);
            Assert.Equal("Size < 5 & > 2", element.Element("text").Value);
            Assert.Equal("List<int>", element.Element("class").Value);
            Assert.Equal("Add<T>", element.Element("function").Value);
        }
    }
}
