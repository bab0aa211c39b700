/*
 * Runs the SQL loggers against an in-process TDS server and checks the rows they insert. Each test
 * instance starts its own server with the LogTables.sql script. The server hands every inserted
 * row, as a JSON string with a table property, to the rows queue. Write builds the logger from the
 * given settings with every level on, runs the writes and disposes the logger. It then returns
 * that table's rows. Event properties are pushed through LogContext as PropertyEnricher arrays
 * built from SqlLogProperties objects. The tests also cover each way of finding the connection
 * string: DefaultConnection, SqlConnectionString, and a locator given as a plain name or a JSON
 * array.
 */
using System.Collections.Concurrent;
using System.Globalization;
using System.Text.Json;
using Microsoft.Extensions.Configuration;
using Serilog;
using Serilog.Context;
using Serilog.Core.Enrichers;
using SqlServerStandIn;
using syntax.DbFx.Logging;
using syntax.LogFx;

namespace syntax.Logging.Tests
{
    /// <summary>
    /// The SQL loggers writing through the SQL Server stand-in, started in-process on a free port.
    /// </summary>
    public sealed class SqlLoggerTests : IDisposable
    {
        /// <summary>
        /// Filled by the server callback and never cleared, so it holds every row inserted during
        /// one test, whatever the table.
        /// </summary>
        private readonly ConcurrentQueue<string> rows = new ConcurrentQueue<string>();
        private readonly TdsServer server;
        private readonly string connectionString;

        public SqlLoggerTests()
        {
            // Port 0 is passed in, and the connection string below takes its port from server.Port
            // instead.
            server = new TdsServer(0, Path.Combine(AppContext.BaseDirectory, "LogTables.sql"), rows.Enqueue);
            // Encrypt=False lets the SQL client connect to the local server without TLS.
            connectionString = $"Server=127.0.0.1,{server.Port};Database=Logs;User Id=test;Password=test;Encrypt=False";
        }

        /// <summary>
        /// Stops the server that the constructor started; xUnit calls this after each test.
        /// </summary>
        public void Dispose()
        {
            server.Dispose();
        }

        /// <summary>
        /// Runs the writes against a logger from the settings (every level on) and returns the rows
        /// of the table once the logger is disposed, which flushes its batches.
        /// </summary>
        private JsonElement[] Write(string table, Action<ILogger> write, params (string Key, string Value)[] settings)
        {
            // The level settings are appended after the caller's settings, so every logger accepts
            // Verbose. The caller supplies only the connection settings.
            var log = TestLogger.Init(TestLogger.Configuration(settings.Concat(new[] {
                ("Logging:Logger:Any:LogLevel:Default", "Verbose"),
                ("Logging:Logger:EventLogger:LogLevel:Default", "Verbose"),
                ("Logging:Logger:DataAcquisitionLogger:LogLevel:Default", "Verbose"),
                ("Logging:Logger:DataAcquisitionDetailLogger:LogLevel:Default", "Verbose")
            }).ToArray()));
            // The logger is disposed before the rows are read, because rows still waiting in a
            // batch would otherwise be missing.
            write(log);
            ((IDisposable)log).Dispose();
            // Rows for other tables stay in the queue but are filtered out here. Tests that must
            // see every table read rows directly.
            return rows.Select(row => JsonDocument.Parse(row).RootElement)
                .Where(row => row.GetProperty("table").GetString() == table).ToArray();
        }

        /// <summary>
        /// The properties apply only to this one message; they are popped when the using block
        /// ends, so later events do not carry them.
        /// </summary>
        private static void WriteWith(ILogger log, PropertyEnricher[] properties, string message)
        {
            using (LogContext.Push(properties))
            {
                log.Information(message);
            }
        }

        /// <summary>
        /// The defaults, LogType EventLog and LogTargetId 2, give events that the EventLogger
        /// writes. The filtering test changes one of them at a time.
        /// </summary>
        private static PropertyEnricher[] EventProperties(string logType = "EventLog", int logTargetId = 2)
        {
            return new SqlLogPropertiesEvent(new LogProperties { LogType = logType, LogTargetId = logTargetId })
            {
                Action = BasicTypes.eventAction.ExportClips,
                Status = BasicTypes.eventMessage.Error_FileAccess,
                CategoryId = 3,
                UserId = 7,
                ItemId = 42
            }.ToPropertyEnricherArray();
        }

        /// <summary>
        /// Asserts the row holds exactly these columns with these values.
        /// </summary>
        private static void AssertRow(JsonElement row, params (string Column, object Value)[] expected)
        {
            // Both column lists are sorted and include table, which every row carries. A missing
            // or extra column therefore fails here.
            Assert.Equal(expected.Select(e => e.Column).Append("table").Order(),
                row.EnumerateObject().Select(p => p.Name).Order());
            foreach (var (column, value) in expected)
            {
                // Values are compared as invariant strings. 3 becomes "3", a Guid uses its
                // standard form, and null gives "" just as a JSON null does. A JSON string "8" and
                // a number 8 both give "8", so this compares values, not JSON types.
                Assert.True(Convert.ToString(value, CultureInfo.InvariantCulture) == row.GetProperty(column).ToString(),
                    $"{column}: expected {value}, got {row.GetProperty(column)}");
            }
        }

        [Fact]
        public void EventLogger_WritesEventIntoEventLogTable()
        {
            // Uses ConnectionStrings:DefaultConnection, the only connection setting given here.
            var written = Write("eventLog", log =>
            {
                using (LogContext.Push(EventProperties()))
                {
                    // A Warning with an exception checks the rendered message, the raw template
                    // and the exception text together.
                    log.Warning(new InvalidOperationException("disk full"), "Clip {ClipId} not exported", 42);
                }
            }, ("ConnectionStrings:DefaultConnection", connectionString));

            var row = Assert.Single(written);
            Assert.Equal("Clip 42 not exported", row.GetProperty("message").GetString());
            Assert.Equal("Clip {ClipId} not exported", row.GetProperty("messageTemplate").GetString());
            Assert.Equal("System.InvalidOperationException: disk full", row.GetProperty("exception").GetString());
            // Serilog's Warning level is stored by its number, 3.
            Assert.Equal(3, row.GetProperty("level").GetInt32());
            // The action and status are stored as the same numeric codes that the XML message
            // shows, 12 and -2100.
            Assert.Equal(12, row.GetProperty("actionId").GetInt32());
            Assert.Equal(-2100, row.GetProperty("statusId").GetInt32());
            Assert.Equal(3, row.GetProperty("categoryId").GetInt32());
            Assert.Equal(7, row.GetProperty("userId").GetInt32());
            // ItemId goes into the properties JSON. ActionId is kept out of it, since its value
            // already has its own column.
            Assert.Contains("\"ItemId\":42", row.GetProperty("properties").GetString());
            Assert.DoesNotContain("ActionId", row.GetProperty("properties").GetString());
        }

        [Fact]
        public void EventLogger_LeavesOutDebugOtherLogTypesAndOtherTargets()
        {
            // Here the connection string comes from the EventLogger's own SinkOptions.
            var written = Write("eventLog", log =>
            {
                using (LogContext.Push(EventProperties()))
                {
                    // Write switches every level on, yet of these three only the Information event
                    // is expected in the table.
                    log.Verbose("verbose");
                    log.Debug("debug");
                    log.Information("information");
                }
                // Same properties, but with another LogType: expected to be left out.
                WriteWith(log, EventProperties(logType: "DataAcquisition"), "other log type");
                // Same properties, but with LogTargetId 1: expected to be left out.
                WriteWith(log, EventProperties(logTargetId: 1), "other target");
                // An event without log properties is expected to be left out as well.
                log.Information("no log properties");
            }, ("Logging:Logger:EventLogger:SinkOptions:SqlConnectionString", connectionString));

            Assert.Equal(new[] { "information" }, written.Select(row => row.GetProperty("message").GetString()));
        }

        [Fact]
        public void DataAcquisitionLogger_WritesEveryValueInItsColumn()
        {
            // FetchRetries is null and OperationEnd carries 500 ms, which checks a null column and
            // millisecond precision.
            var operation = new SqlLogPropertiesDataAcquisition("DataAcquisition", Guid.NewGuid())
            {
                RenderProcessType = 3,
                RenderProcessSource = 4,
                RenderProcessInitiatorName = "Scheduler",
                RenderProcessInitiatorID = 5,
                RenderProcessID = "R-6",
                CustomerID = 7,
                InterfaceID = "8",
                ServiceID = "feeds",
                RootChannelID = 10,
                ParentChannelID = 11,
                ChannelID = 12,
                ClipID = 13,
                Context = 14,
                TotalDuration = 15,
                FetchRetries = null,
                RequestMethod = "GET",
                RequestProtocol = "https",
                RequestHost = "example.org",
                RequestUrl = "https://example.org/feed?id=17",
                RequestPort = 443,
                RequestContentType = "text/xml",
                RequestContentLength = 18,
                RequestContent = "<q/>",
                RequestContentXml = "<q>19</q>",
                OperationStart = new DateTime(2026, 12, 18, 10, 0, 0),
                OperationEnd = new DateTime(2026, 12, 18, 10, 0, 20, 500)
            };

            // The DataAcquisitionLogger gets its connection string from its own SinkOptions.
            var written = Write("dataAcquisition", log => WriteWith(log, operation.ToPropertyEnricherArray(), "operation"),
                ("Logging:Logger:DataAcquisitionLogger:SinkOptions:SqlConnectionString", connectionString));

            // Every column is listed, and dates are expected with three fractional digits, e.g.
            // 10:00:20.500. interfaceID was set as "8" but compares as 8, because the string
            // comparison accepts either.
            AssertRow(Assert.Single(written),
                ("operationID", operation.OperationID), ("renderProcessType", 3), ("renderProcessSource", 4),
                ("renderProcessInitiatorName", "Scheduler"), ("renderProcessInitiatorID", 5), ("renderProcessID", "R-6"),
                ("context", 14), ("customerID", 7), ("interfaceID", 8), ("serviceID", "feeds"), ("rootChannelID", 10),
                ("parentChannelID", 11), ("channelID", 12), ("clipID", 13), ("totalDuration", 15), ("fetchRetries", null),
                ("requestMethod", "GET"), ("requestProtocol", "https"), ("requestHost", "example.org"),
                ("requestUrl", "https://example.org/feed?id=17"), ("requestPort", 443), ("requestContentLength", 18),
                ("requestContentType", "text/xml"), ("requestContent", "<q/>"), ("requestContentXml", "<q>19</q>"),
                ("operationStart", "2026-12-18T10:00:00.000"), ("operationEnd", "2026-12-18T10:00:20.500"));
        }

        [Fact]
        public void DataAcquisitionDetailLogger_WritesEveryValueInItsColumn()
        {
            var parent = Guid.NewGuid();
            // The Guid passed in is expected back in the parentID column.
            var attempt = new SqlLogPropertiesDataAcquisitionDetail("DataAcquisitionDetail", parent)
            {
                RetryNr = 2,
                LocalIP = "127.0.0.1",
                RequestDuration = 30,
                ResponseDuration = 40,
                ResponseStatusCode = 503,
                ResponseContent = "busy",
                ResponseContentXml = null,
                ResponseContentLength = 4,
                ExceptionType = "System.Net.WebException",
                ExceptionMessage = "The remote server returned an error: (503) Server Unavailable.",
                ExceptionStatusCode = 7,
                OperationDetailStart = new DateTime(2026, 12, 18, 11, 0, 0),
                OperationDetailEnd = new DateTime(2026, 12, 18, 11, 0, 1)
            };

            // The locator is a JSON array of a key and a section. ["Logs","LogDatabases"] reads
            // the connection string from LogDatabases:Logs.
            var written = Write("dataAcquisitionDetail", log => WriteWith(log, attempt.ToPropertyEnricherArray(), "attempt"),
                ("LogDatabases:Logs", connectionString),
                ("Logging:Logger:DataAcquisitionDetailLogger:SinkOptions:SqlConnectionStringLocator", "[\"Logs\",\"LogDatabases\"]"));

            AssertRow(Assert.Single(written),
                ("parentID", parent), ("retryNr", 2), ("localIP", "127.0.0.1"), ("requestDuration", 30),
                ("responseDuration", 40), ("responseStatusCode", 503), ("responseContent", "busy"),
                ("responseContentXml", null), ("responseContentLength", 4), ("exceptionType", "System.Net.WebException"),
                ("exceptionMessage", "The remote server returned an error: (503) Server Unavailable."), ("exceptionStatusCode", 7),
                ("operationDetailStart", "2026-12-18T11:00:00.000"), ("operationDetailEnd", "2026-12-18T11:00:01.000"));
        }

        /// <summary>
        /// The EventLogger's locator "Logs" names ConnectionStrings:Logs. DefaultConnection points
        /// elsewhere, at port 1 and database Unused.
        /// </summary>
        [Fact]
        public void ConnectionString_ByPlainLocator_AndNoneLeavesDataAcquisitionOut()
        {
            var operation = new SqlLogPropertiesDataAcquisition("DataAcquisition", Guid.NewGuid());

            var written = Write("eventLog", log =>
            {
                WriteWith(log, EventProperties(), "event");
                WriteWith(log, operation.ToPropertyEnricherArray(), "operation");
            },
                ("ConnectionStrings:Logs", connectionString),
                ("ConnectionStrings:DefaultConnection", "Server=127.0.0.1,1;Database=Unused;Encrypt=False"),
                ("Logging:Logger:EventLogger:SinkOptions:SqlConnectionStringLocator", "Logs"));

            // The event reached this server, so the locator was used rather than
            // DefaultConnection.
            Assert.Single(written);
            // The whole queue is read, unfiltered, so no dataAcquisition row reached this server.
            Assert.Equal(new[] { "eventLog" }, rows.Select(row => JsonDocument.Parse(row).RootElement.GetProperty("table").GetString()));
        }
    }
}
