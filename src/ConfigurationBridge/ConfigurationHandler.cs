/*
 * Looks a dotted key such as "logging.logger.consolelogger.logDataFormat" up first as the
 * environment variable LOGGING_LOGGER_CONSOLELOGGER_LOGDATAFORMAT, then as the configuration value
 * "logging:logger:consolelogger:logDataFormat", and converts what it finds to the asked type.
 */
using System.Globalization;
using Microsoft.Extensions.Configuration;

namespace ConfigurationBridge.Configuration.Intermediaries
{
    public class ConfigurationHandler : IConfigurationHandler
    {
        public IConfiguration Configuration { get; }

        public ConfigurationHandler(IConfiguration configuration)
        {
            Configuration = configuration;
        }

        public T GetEnvironmentOrConfigurationVariable<T>(string key, T defaultValue = default)
        {
            var value = Environment.GetEnvironmentVariable(key.Replace('.', '_').ToUpperInvariant());
            if (value == null)
            {
                return Configuration.GetValue(key.Replace('.', ':'), defaultValue);
            }
            return (T)Convert.ChangeType(value, typeof(T), CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Reads "{section}.{key}"; an empty section means ConnectionStrings.
        /// </summary>
        public string GetEnvironmentOrConfigurationConnectionString(string key, string section)
        {
            var sectionName = string.IsNullOrEmpty(section) ? "ConnectionStrings" : section;
            return GetEnvironmentOrConfigurationVariable<string>($"{sectionName}.{key}");
        }

        public string GetConfigurationDefaultConnectionString()
        {
            return Configuration.GetConnectionString("DefaultConnection");
        }
    }
}
