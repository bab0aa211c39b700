namespace syntax.Logging.Tests
{
    public class LogLevelTests
    {
        [Fact]
        public void DebugLogger_WritesTimeLevelAndMessage()
        {
            var output = TestLogger.Debug(() => TestLogger.Init(TestLogger.Configuration(
                ("Logging:Logger:Any:LogLevel:Default", "Debug"),
                ("Logging:Logger:DebugLogger:LogLevel:Default", "Debug"))).Debug("Count {Count}", 5));

            Assert.Matches(@"^\[\d\d:\d\d:\d\d DBG\] Count 5\n$", output);
        }

        [Fact]
        public void AnyDefault_LimitsEveryLogger_AndEachDefaultGatesItsOwn()
        {
            string debug = null;
            var console = TestLogger.Console(() => debug = TestLogger.Debug(() =>
            {
                var log = TestLogger.Init(TestLogger.Configuration(
                    ("Logging:Logger:Any:LogLevel:Default", "Information"),
                    ("Logging:Logger:DebugLogger:LogLevel:Default", "Debug"),
                    ("Logging:Logger:ConsoleLogger:LogLevel:Default", "Warning")));
                log.Debug("below root");
                log.Information("below console");
                log.Warning("everywhere");
            }));

            Assert.DoesNotContain("below root", debug + console);
            Assert.Contains("below console", debug);
            Assert.DoesNotContain("below console", console);
            Assert.Contains("everywhere", debug);
            Assert.Contains("everywhere", console);
        }

        [Theory]
        [InlineData("Logging:Logger:DebugLogger:LogLevel:Default")]
        [InlineData("Logging:Logger:Any:LogLevel:Noisy")]
        public void WithoutAnyDefault_RootLevelIsInformation(string otherLevelKey)
        {
            var output = TestLogger.Console(() =>
            {
                var log = TestLogger.Init(TestLogger.Configuration(
                    (otherLevelKey, "Warning"),
                    ("Logging:Logger:ConsoleLogger:LogLevel:Default", "Debug")));
                log.Debug("below root");
                log.Information("at root");
            });

            Assert.DoesNotContain("below root", output);
            Assert.Contains("at root", output);
        }

        [Fact]
        public void AnyEntry_OverridesLevelForItsSourceContext()
        {
            var output = TestLogger.Console(() =>
            {
                var log = TestLogger.Init(TestLogger.Configuration(
                    ("Logging:Logger:Any:LogLevel:Default", "Debug"),
                    ("Logging:Logger:Any:LogLevel:Noisy", "Warning"),
                    ("Logging:Logger:ConsoleLogger:LogLevel:Default", "Debug")));
                log.ForContext("SourceContext", "Noisy.Part").Information("noisy information");
                log.ForContext("SourceContext", "Noisy.Part").Warning("noisy warning");
                log.ForContext("SourceContext", "Quiet.Part").Information("quiet information");
            });

            Assert.DoesNotContain("noisy information", output);
            Assert.Contains("noisy warning", output);
            Assert.Contains("quiet information", output);
        }

        [Fact]
        public void UpdateLogLevels_ChangesLiveSwitchesAndReportsEach()
        {
            var configuration = TestLogger.Configuration(
                ("Logging:Logger:Any:LogLevel:Default", "Debug"),
                ("Logging:Logger:ConsoleLogger:LogLevel:Default", "Debug"));
            var configurator = new LoggerConfigurator(configuration);

            var output = TestLogger.Console(() =>
            {
                Serilog.Log.Logger = TestLogger.Init(configurator);
                configuration["Logging:Logger:ConsoleLogger:LogLevel:Default"] = "Warning";
                configurator.UpdateLogLevels();
                Serilog.Log.Information("after update");
            });
            Serilog.Log.CloseAndFlush();

            Assert.Contains("INF] Tests " + Environment.MachineName + " Log level for logger Any:Default remained Debug", output);
            Assert.Contains("WRN] Tests " + Environment.MachineName + " Log level for logger ConsoleLogger:Default changed from Debug to Warning", output);
            Assert.DoesNotContain("after update", output);
        }
    }
}
