using System.Text.Json;
using Microsoft.Extensions.Configuration;

namespace syntax.Logging.Tests
{
    public class ConsoleLoggerTests
    {
        private static IConfiguration ConsoleConfiguration(params (string Key, string Value)[] settings)
        {
            return TestLogger.Configuration(settings.Concat(new[] {
                ("Logging:Logger:Any:LogLevel:Default", "Debug"),
                ("Logging:Logger:ConsoleLogger:LogLevel:Default", "Debug")
            }).ToArray());
        }

        private static string WriteOne(IConfiguration configuration)
        {
            return TestLogger.Console(() => TestLogger.Init(configuration).Information("Count {Count}", 5));
        }

        private static IConfiguration JsonConfiguration(params (string Key, string Value)[] settings)
        {
            return ConsoleConfiguration(settings.Concat(new[] {
                ("Logging:Logger:ConsoleLogger:LogDataFormat", "json"),
                ("Logging:Logger:ConsoleLogger:LogDataTarget", "elasticsearch")
            }).ToArray());
        }

        [Fact]
        public void PlainText_WritesAppMachineMessageAndExceptionOnOneLine()
        {
            var output = TestLogger.Console(() => TestLogger.Init(ConsoleConfiguration())
                .Error(new InvalidOperationException("first\nsecond"), "Ratio {Ratio}", 1.5));

            Assert.Matches(@"^\[\d\d:\d\d:\d\d ERR\] " + System.Text.RegularExpressions.Regex.Escape(
                $"Tests {Environment.MachineName} Ratio 1,5 EX: System.InvalidOperationException: first[n]second\n\n") + "$", output);
        }

        [Fact]
        public void ElasticsearchJson_PrefixesEachKeyByItsKind()
        {
            var output = TestLogger.Console(() => TestLogger.Init(JsonConfiguration())
                .Information("{Count} {Ratio} {When} {Who}", 5, 1.5, new DateTime(2026, 1, 2), "me"));

            var fields = JsonDocument.Parse(output).RootElement.GetProperty("fields");
            Assert.Equal(5, fields.GetProperty("ICount").GetInt32());
            Assert.Equal(1.5, fields.GetProperty("FRatio").GetDouble());
            Assert.Equal(new DateTime(2026, 1, 2), fields.GetProperty("DWhen").GetDateTime());
            Assert.Equal("me", fields.GetProperty("SWho").GetString());
            Assert.Equal("Tests", fields.GetProperty("SAppName").GetString());
        }

        [Fact]
        public void EnvironmentVariable_OverridesConfiguredFormat()
        {
            var configuration = ConsoleConfiguration(
                ("Logging:Logger:ConsoleLogger:LogDataFormat", "text"),
                ("Logging:Logger:ConsoleLogger:LogDataTarget", "elasticsearch"));
            Assert.StartsWith("[", WriteOne(configuration));

            TestLogger.WithEnvironment("LOGGING_LOGGER_CONSOLELOGGER_LOGDATAFORMAT", "json",
                () => Assert.StartsWith("{", WriteOne(configuration)));
        }

        [Theory]
        [InlineData("Development", "[")]
        [InlineData("Production", "{")]
        public void EnvironmentDependentFormat_FallsBackToTextInDevelopment(string environment, string start)
        {
            var configuration = JsonConfiguration(("Logging:Logger:ConsoleLogger:LogDataFormatEnvironmentDependent", "true"));

            TestLogger.WithEnvironment("ASPNETCORE_ENVIRONMENT", environment,
                () => Assert.StartsWith(start, WriteOne(configuration)));
        }
    }
}
