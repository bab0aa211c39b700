using System.Diagnostics;
using Microsoft.Extensions.Configuration;
using Serilog;
using syntax.Logging;

// InitLoggers fills the static LoggingLevelSwitchContainer, and the tests swap the process's
// console and environment variables: they run one after another.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace syntax.Logging.Tests
{
    /// <summary>
    /// Builds the logger the way a caller does, from configuration keys under Logging:Logger.
    /// </summary>
    internal static class TestLogger
    {
        public static IConfiguration Configuration(params (string Key, string Value)[] settings)
        {
            return new ConfigurationBuilder()
                .AddInMemoryCollection(settings.Select(s => new KeyValuePair<string, string>(s.Key, s.Value)))
                .Build();
        }

        public static ILogger Init(IConfiguration configuration)
        {
            return Init(new LoggerConfigurator(configuration));
        }

        public static ILogger Init(LoggerConfigurator configurator)
        {
            LoggingLevelSwitchContainer.LoggingLevelSwitches.Clear();
            return configurator.InitLoggers("Tests");
        }

        /// <summary>
        /// Runs the action with the console written into a string and returns that string.
        /// </summary>
        public static string Console(Action action)
        {
            var original = System.Console.Out;
            var output = new StringWriter();
            System.Console.SetOut(output);
            try
            {
                action();
            }
            finally
            {
                System.Console.SetOut(original);
            }
            return output.ToString();
        }

        /// <summary>
        /// Runs the action with the debug output written into a string and returns that string.
        /// </summary>
        public static string Debug(Action action)
        {
            var output = new StringWriter();
            var listener = new TextWriterTraceListener(output);
            Trace.Listeners.Add(listener);
            try
            {
                action();
            }
            finally
            {
                Trace.Listeners.Remove(listener);
            }
            return output.ToString();
        }

        /// <summary>
        /// Runs the action with the environment variable set, and removes it afterwards.
        /// </summary>
        public static void WithEnvironment(string name, string value, Action action)
        {
            Environment.SetEnvironmentVariable(name, value);
            try
            {
                action();
            }
            finally
            {
                Environment.SetEnvironmentVariable(name, null);
            }
        }
    }
}
