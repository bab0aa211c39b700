/*
 * Reads settings that an environment variable can override, and connection strings, from one
 * configuration.
 */
using Microsoft.Extensions.Configuration;

namespace ConfigurationBridge.Configuration.Intermediaries
{
    public interface IConfigurationHandler
    {
        IConfiguration Configuration { get; }

        T GetEnvironmentOrConfigurationVariable<T>(string key, T defaultValue = default);

        string GetEnvironmentOrConfigurationConnectionString(string key, string section);

        string GetConfigurationDefaultConnectionString();
    }
}
