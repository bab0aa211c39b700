/*
 * Builds one Serilog logger from the "Logging:Logger" configuration section, with a separate
 * sub-logger for each destination that section names. InitLoggers first creates a level switch for
 * every "LogLevel" entry of every configured logger and stores it in the shared static
 * LoggingLevelSwitchContainer. It then attaches debug, console and up to three SQL Server sinks,
 * each gated by its own "Default" switch. Console and SQL settings are resolved through the
 * configuration handler, which also supplies connection strings. UpdateLogLevels later changes
 * those same switch objects in place, so it only has an effect after InitLoggers has filled the
 * container.
 */
using ConfigurationBridge.Configuration.Intermediaries;
using syntax.DbFx.Logging;
using syntax.StringFx;
using Microsoft.Extensions.Configuration;
using Newtonsoft.Json;
using Serilog;
using Serilog.Core;
using Serilog.Events;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Globalization;
using System.Linq;
using Serilog.Sinks.MSSqlServer;

namespace syntax.Logging {
    /// <summary>
    /// Turns configuration into a ready logger and keeps the logger's minimum levels adjustable
    /// after it has been created.
    /// </summary>
    public class LoggerConfigurator {
        /// <summary>
        /// Source for section lookups such as "Logging:Logger" and for the level re-read done by
        /// the parameterless UpdateLogLevels.
        /// </summary>
        private readonly IConfiguration Configuration;
        /// <summary>
        /// Used for values that an environment setting can override and for resolving connection
        /// strings; both constructors always set this field and Configuration together.
        /// </summary>
        private readonly IConfigurationHandler ConfigurationHandler;

        /// <summary>
        /// Takes the configuration from the handler, so section lookups and handler lookups read
        /// the same source.
        /// </summary>
        public LoggerConfigurator(IConfigurationHandler configurationHandler) {
            ConfigurationHandler = configurationHandler;
            Configuration = ConfigurationHandler.Configuration;
        }

        /// <summary>
        /// Wraps the given configuration in a new ConfigurationHandler, so both fields see the same
        /// data.
        /// </summary>
        public LoggerConfigurator(IConfiguration configuration) {
            Configuration = configuration;
            ConfigurationHandler = new ConfigurationHandler(Configuration);
        }

        /// <summary>
        ///     Initializes a common configuration for the log level selection of all loggers and the actual loggers DebugLogger,
        ///     ConsoleLogger and EventLogger from the Json configuration file or from environment variables
        /// </summary>
        /// <param name="sourceId">Identification for the eventlogger entries</param>
        /// <returns>Serilog logger instance</returns>
        public ILogger InitLoggers(string sourceId) {
            // Each child of this section, such as "Any", "DebugLogger" or "ConsoleLogger", is
            // treated as one logger with its own LogLevel block.
            var loggerSection = Configuration.GetSection("Logging:Logger");
            IConfigurationSection currentSubsection = null;
            if (loggerSection == null) {
                throw new Exception("LoggerConfigurator: Configurationsection \"Logging:Logger\" not found");
            }

            // Build common log level configuration for all known loggers first from Json configuration or environment variables
            foreach (var loggerInstance in loggerSection.GetChildren()) {
                // Switches are keyed first by logger name and then by level entry name, so
                // "Logging:Logger:ConsoleLogger:LogLevel:Default" = "Warning" becomes the switch
                // ["ConsoleLogger"]["Default"] with a minimum level of Warning.
                LoggingLevelSwitchContainer.LoggingLevelSwitches.Add(loggerInstance.Key, new Dictionary<string, LoggingLevelSwitch>());
                foreach(var logLevel in loggerInstance.GetSection("LogLevel").GetChildren()) {
                    // An empty level value defaults to Information. The case-insensitive parse
                    // accepts "warning" as well as "Warning", but a name that is not a
                    // LogEventLevel throws and stops initialization.
                    LoggingLevelSwitchContainer.LoggingLevelSwitches[loggerInstance.Key].Add(logLevel.Key, new LoggingLevelSwitch {
                        MinimumLevel = (LogEventLevel)Enum.Parse(
                            typeof(LogEventLevel), 
                            string.IsNullOrEmpty(logLevel.Value) ? "Information" : logLevel.Value, 
                            true)
                    });
                }
            }
            
            // Create the logger configuration object with a set of LoggingLevelSwitches
            var loggerConfig =
                new LoggerConfiguration()
                    .Enrich.WithProperty("AppName", sourceId)
                    .Enrich.WithMachineName()
                    .Enrich.FromLogContext()
                    .MinimumLevel.ControlledBy(LoggingLevelSwitchContainer.LoggingLevelSwitches.GetValueOrDefault("Any")?.GetValueOrDefault("Default") ?? new LoggingLevelSwitch());

            // We add all additional dynamic log level switches where minimum log level can be changed during runtime here prior to configuring each appenders
            if (LoggingLevelSwitchContainer.LoggingLevelSwitches.ContainsKey("Any"))
            {
                // Every entry under "Any" other than Default becomes a source-context override.
                // For example, "Microsoft": "Warning" drops Information events from sources whose
                // context starts with Microsoft. These overrides share the switch objects, so
                // UpdateLogLevels changes them while the application runs.
                foreach(var logLevelSwitch in LoggingLevelSwitchContainer.LoggingLevelSwitches["Any"])
                {
                    // Default is skipped because it is already the root minimum level above. That
                    // root level limits every sub-logger: a sub-logger set to Debug still receives
                    // nothing below the level of Any:Default.
                    if (!logLevelSwitch.Key.Equals("Default", StringComparison.OrdinalIgnoreCase))
                    {
                        loggerConfig.MinimumLevel.Override(logLevelSwitch.Key, logLevelSwitch.Value);
                    }
                }
            }

            // Write to the debug output window in Visual Studio (optimized for Development)
            if (loggerSection.GetChildren().Any(item => item.Key == "DebugLogger"))
            {
                // The debug sub-logger reads the ["DebugLogger"]["Default"] switch, so a
                // DebugLogger section without LogLevel:Default cannot be set up here.
                loggerConfig
                    .WriteTo.Logger(debugLogger => debugLogger
                        .MinimumLevel
                        .ControlledBy(LoggingLevelSwitchContainer.LoggingLevelSwitches["DebugLogger"]["Default"])
                        .WriteTo.Debug(outputTemplate:
                            "[{Timestamp:HH:mm:ss} {Level:u3}] {Message:lj}{NewLine}{Exception}")
                    );
            }

            // Write to the console output (recommended for docker container)
            if (loggerSection.GetChildren().Any(item => item.Key == "ConsoleLogger"))
            {
                // Each console setting is looked up through the handler first. An empty result
                // becomes null, so the lookup falls back to the section value and finally to an
                // empty string.
                var logConfiguration = Configuration.GetSection("Logging:Logger:ConsoleLogger");
                var logDataCollector = ConfigurationHandler.GetEnvironmentOrConfigurationVariable<string>("logging.logger.consolelogger.logDataCollector")
                                               .AsNullIfEmptyString() 
                                               ?? logConfiguration.GetValue("LogDataCollector", string.Empty);
                var logDataTarget = ConfigurationHandler.GetEnvironmentOrConfigurationVariable<string>("logging.logger.consolelogger.logDataTarget")
                                                .AsNullIfEmptyString() 
                                                ?? logConfiguration.GetValue("LogDataTarget", string.Empty);
                var logDataFormat = ConfigurationHandler.GetEnvironmentOrConfigurationVariable<string>("logging.logger.consolelogger.logDataFormat")
                                                .AsNullIfEmptyString() 
                                                ?? logConfiguration.GetValue("LogDataFormat", string.Empty);
                var logDataFormatEnvironmentDependent = ConfigurationHandler.GetEnvironmentOrConfigurationVariable<string>("logging.logger.consolelogger.logDataFormatEnvironmentDependent")
                                                .AsNullIfEmptyString() 
                                                ?? logConfiguration.GetValue("LogDataFormatEnvironmentDependent", string.Empty);
                // Null means the format does not depend on the environment. Only a non-blank
                // setting is converted.
                bool? isFormatEnvironmentDependent = null;
                if(!string.IsNullOrWhiteSpace(logDataFormatEnvironmentDependent)){
                    // Convert.ToBoolean accepts "true" or "false" in any letter case; any other
                    // text throws a FormatException.
                    isFormatEnvironmentDependent = Convert.ToBoolean(logDataFormatEnvironmentDependent);
                }
                // JSON output needs both settings. For example, format "json" with an empty target
                // still uses the text template below.
                bool useElasticsearchJsonFormatter = logDataFormat.Equals("json", StringComparison.OrdinalIgnoreCase) 
                                                  && logDataTarget.Equals("elasticsearch", StringComparison.OrdinalIgnoreCase);

                // The environment is checked only when the flag is true. When it is false or
                // missing, the JSON choice stands in every environment.
                if((isFormatEnvironmentDependent != null) && (bool)isFormatEnvironmentDependent){
                    // Either the "environment" or the "aspnetcore.environment" setting equal to
                    // Development is enough to switch back to readable text.
                    if(ConfigurationHandler.GetEnvironmentOrConfigurationVariable<string>("environment", string.Empty).Equals("Development", StringComparison.OrdinalIgnoreCase) 
                    || ConfigurationHandler.GetEnvironmentOrConfigurationVariable<string>("aspnetcore.environment", string.Empty).Equals("Development", StringComparison.OrdinalIgnoreCase)){
                        // when running in development mode, we want to have log formatting human readable,
                        // so we disable elasticsearch json formater here if logDataFormatEnvironmentDependent is set to true
                        useElasticsearchJsonFormatter = false;
                    }
                }
               
                // The console sub-logger gets its own minimum-level switch, so it can be quieter
                // than the root level.
                loggerConfig.WriteTo.Logger(consoleLogger =>
                {
                    // Requires a ConsoleLogger:LogLevel:Default entry, in the same way as the
                    // debug logger.
                    consoleLogger.MinimumLevel.ControlledBy(LoggingLevelSwitchContainer.LoggingLevelSwitches["ConsoleLogger"]["Default"]);
                    if(useElasticsearchJsonFormatter){
                        // The JSON formatter is created with the de-DE culture and the fixed
                        // arguments shown here.
                        consoleLogger.WriteTo.Console(formatter: new ElasticsearchPropertyTypeNamedFormatter(
                            false,
                            null,
                            true,
                            new CultureInfo("de-DE"),
                            null,
                            false,
                            true,
                            false
                        ));
                    }else{
                        // The template prints {EscapedException} rather than the standard
                        // {Exception} token, and the ExceptionEnricher added here is the only
                        // enricher attached to this sub-logger. AppName and MachineName come from
                        // the root enrichers set up above.
                        consoleLogger
                            .Enrich.With(new ExceptionEnricher())
                            .WriteTo.Console(outputTemplate:
                            "[{Timestamp:HH:mm:ss} {Level:u3}] {AppName} {MachineName} {Message:lj} {EscapedException}{NewLine}", 
                                formatProvider: new CultureInfo("de-DE"));
                    }
                    }
                );
                
            }

            // Write to the event log
            currentSubsection = loggerSection.GetChildren().FirstOrDefault(item => item.Key == "EventLogger");
            // FirstOrDefault gives null when no EventLogger section exists, and then no event-log
            // sink is added.
            if (currentSubsection != null)
            {
                // Passing true lets the event log fall back to the handler's default connection
                // string when the section names none.
                var sqlConnectionString = GetSqlConnectionString(currentSubsection.GetSection("SinkOptions"), true);
                // An empty connection string skips the sink without raising an error.
                if (!string.IsNullOrEmpty(sqlConnectionString))
                {
                    // The column provider name is parsed case-insensitively and defaults to
                    // "eventLog". An unknown name throws.
                    var sqlColumnProvider = (LoggingSinkSqlColumnProvider)Enum.Parse(typeof(LoggingSinkSqlColumnProvider), currentSubsection.GetValue<string>("SinkOptions:SqlColumnProvider", "eventLog"), true);
                    // Converts the parsed value back to its exact member name. For example,
                    // "eventlog" in configuration becomes "EventLog", so the filter below compares
                    // against the canonical name.
                    var sqlColumnProviderName = Enum.GetName(typeof(LoggingSinkSqlColumnProvider), sqlColumnProvider);

                    // autoCreateSqlTable is false below, so this table must already exist with the
                    // columns that GenerateColumnOptions describes.
                    var tableName = currentSubsection.GetValue<string>("SinkOptions:SqlTableName", "eventLog");
                    // The Serilog.Expressions filter accepts only events whose LogProperties
                    // property carries the matching LogType and the LogTargetId of LogTarget.SQL.
                    // It drops Debug and Verbose whatever the switch says. The batch size defaults
                    // to 25 events and the period to 10 seconds, and non-numeric values for either
                    // throw.
                    loggerConfig.WriteTo.Logger(logger => logger
                        .Filter.ByIncludingOnly($"LogProperties.LogType = '{sqlColumnProviderName}' and LogProperties.LogTargetId = {(int)LogTarget.SQL} and @l <> 'Debug' and @l <> 'Verbose'")
                        .MinimumLevel.ControlledBy(LoggingLevelSwitchContainer.LoggingLevelSwitches["EventLogger"]["Default"])
                        .WriteTo.MSSqlServer(
                            sqlConnectionString,
                            tableName,
                            restrictedToMinimumLevel: LogEventLevel.Verbose, // levels below verbose are filtered out in filter expression
                            batchPostingLimit:
                                Convert.ToInt32(currentSubsection.GetValue<string>("SinkOptions:BatchPostingLimit", "25"))
                            , period: TimeSpan.FromSeconds(Convert.ToInt32(currentSubsection.GetValue<string>("SinkOptions:Period", "10")))
                            , formatProvider: new CultureInfo(currentSubsection.GetValue<string>("SinkOptions:FormatProvider", "de-DE"))
                            , autoCreateSqlTable: false
                            , columnOptions: GenerateColumnOptions(sqlColumnProvider)
                            )
                    );
                }
            }

            // Write to the sql output
            currentSubsection = loggerSection.GetChildren().FirstOrDefault(item => item.Key == "DataAcquisitionLogger");
            // The data-acquisition sink is added only when its section exists.
            if (currentSubsection != null)
            {
                // Passing false means this sink has no default connection string; it is skipped
                // unless the section gives a connection string or a locator.
                var sqlConnectionString = GetSqlConnectionString(currentSubsection.GetSection("SinkOptions"), false);
                if (!string.IsNullOrEmpty(sqlConnectionString))
                {
                    // Defaults to "dataAcquisition". The parse and name round-trip work as they do
                    // for the event log.
                    var sqlColumnProvider = (LoggingSinkSqlColumnProvider)Enum.Parse(typeof(LoggingSinkSqlColumnProvider), currentSubsection.GetValue<string>("SinkOptions:SqlColumnProvider", "dataAcquisition"), true);
                    var sqlColumnProviderName = Enum.GetName(typeof(LoggingSinkSqlColumnProvider), sqlColumnProvider);

                    var tableName = currentSubsection.GetValue<string>("SinkOptions:SqlTableName", "dataAcquisition");
                    // Unlike the event-log filter, this one reads LogType and LogTargetId as
                    // top-level event properties, not inside LogProperties. It has no level
                    // exclusion, so only the switch limits the levels.
                    loggerConfig.WriteTo.Logger(logger => logger
                        .Filter.ByIncludingOnly($"LogType = '{sqlColumnProviderName}' and LogTargetId = {(int)LogTarget.SQL}")
                        .MinimumLevel.ControlledBy(LoggingLevelSwitchContainer.LoggingLevelSwitches["DataAcquisitionLogger"]["Default"])
                        .WriteTo.MSSqlServer(
                            sqlConnectionString,
                            tableName,
                            restrictedToMinimumLevel: LogEventLevel.Verbose,
                            batchPostingLimit:
                                Convert.ToInt32(currentSubsection.GetValue<string>("SinkOptions:BatchPostingLimit", "25"))
                            , period: TimeSpan.FromSeconds(Convert.ToInt32(currentSubsection.GetValue<string>("SinkOptions:Period", "10")))
                            , formatProvider: new CultureInfo(currentSubsection.GetValue<string>("SinkOptions:FormatProvider", "de-DE"))
                            , autoCreateSqlTable: false
                            , columnOptions: GenerateColumnOptions(sqlColumnProvider)
                            )
                    );
                }
            }

            // Write to the sql output
            currentSubsection = loggerSection.GetChildren().FirstOrDefault(item => item.Key == "DataAcquisitionDetailLogger");
            // Configured the same way as the data-acquisition sink, with the
            // "dataAcquisitionDetail" defaults and its own switch.
            if (currentSubsection != null)
            {
                // Has no default connection string, as with the data-acquisition sink.
                var sqlConnectionString = GetSqlConnectionString(currentSubsection.GetSection("SinkOptions"), false);
                if (!string.IsNullOrEmpty(sqlConnectionString))
                {
                    // Defaults to "dataAcquisitionDetail". The result selects the detail column
                    // layout below.
                    var sqlColumnProvider = (LoggingSinkSqlColumnProvider)Enum.Parse(typeof(LoggingSinkSqlColumnProvider), currentSubsection.GetValue<string>("SinkOptions:SqlColumnProvider", "dataAcquisitionDetail"), true);
                    var sqlColumnProviderName = Enum.GetName(typeof(LoggingSinkSqlColumnProvider), sqlColumnProvider);

                    var tableName = currentSubsection.GetValue<string>("SinkOptions:SqlTableName", "dataAcquisitionDetail");
                    // Filters on top-level LogType and LogTargetId, the same as the
                    // data-acquisition sink.
                    loggerConfig.WriteTo.Logger(logger => logger
                        .Filter.ByIncludingOnly($"LogType = '{sqlColumnProviderName}' and LogTargetId = {(int)LogTarget.SQL}")
                        .MinimumLevel.ControlledBy(LoggingLevelSwitchContainer.LoggingLevelSwitches["DataAcquisitionDetailLogger"]["Default"])
                        .WriteTo.MSSqlServer(
                            sqlConnectionString,
                            tableName,
                            restrictedToMinimumLevel: LogEventLevel.Verbose,
                            batchPostingLimit:
                                Convert.ToInt32(currentSubsection.GetValue<string>("SinkOptions:BatchPostingLimit", "25"))
                            , period: TimeSpan.FromSeconds(Convert.ToInt32(currentSubsection.GetValue<string>("SinkOptions:Period", "10")))
                            , formatProvider: new CultureInfo(currentSubsection.GetValue<string>("SinkOptions:FormatProvider", "de-DE"))
                            , autoCreateSqlTable: false
                            , columnOptions: GenerateColumnOptions(sqlColumnProvider)
                            )
                    );
                }
            }
            // The switches stay referenced by the container after the logger is built, so later
            // changes to them take effect in this logger.
            return loggerConfig.CreateLogger();
        }

        /// <summary>
        ///     Method can be used to refresh log levels configuration of log levels that are enabled to be refreshed during
        ///     runtime
        /// </summary>
        public void UpdateLogLevels()
        {
            // Re-reads levels from the configuration this instance was built with.
            UpdateLogLevels(Configuration);
        }

        /// <summary>
        ///     Method can be used to refresh log levels configuration of log levels that are enabled to be refreshed during
        ///     runtime and not only re-reading already initialized configurationbut also additional information from parameter
        /// </summary>
        public void UpdateLogLevels(IConfiguration configuration)
        {
            // Only switches created by InitLoggers are updated. Loggers or level entries added to
            // the configuration later get no switch.
            foreach (var logger in LoggingLevelSwitchContainer.LoggingLevelSwitches)
            {
                // Changing MinimumLevel on an existing switch leaves the dictionaries untouched,
                // so changing it during the loop is allowed.
                foreach (var logLevelSwitch in LoggingLevelSwitchContainer.LoggingLevelSwitches[logger.Key])
                {
                    var oldLogLevel = logLevelSwitch.Value.MinimumLevel;
                    // A level missing from the configuration falls back to Information rather than
                    // keeping its old value. An invalid name throws here, and the switches already
                    // visited keep their new levels.
                    logLevelSwitch.Value.MinimumLevel = (LogEventLevel)Enum.Parse(typeof(LogEventLevel),
                        configuration.GetValue<string>($"Logging:Logger:{logger.Key}:LogLevel:{logLevelSwitch.Key}", "Information"), true);

                    // Every switch is reported, whether it changed or not: Information when
                    // unchanged, Warning when changed.
                    if (oldLogLevel == logLevelSwitch.Value.MinimumLevel)
                    {
                        // Writes through Serilog's static Log rather than through the instance
                        // that InitLoggers returns.
                        Log.Information("Log level for logger {0}:{1} remained {2}", logger.Key, logLevelSwitch.Key, logLevelSwitch.Value.MinimumLevel);
                    } else
                    {
                        Log.Warning("Log level for logger {0}:{1} changed from {2} to {3}", logger.Key, logLevelSwitch.Key, oldLogLevel, logLevelSwitch.Value.MinimumLevel);
                    }
                }
            }
        }

        /// <summary>
        /// Resolves in this order: an explicit SqlConnectionString, then a
        /// SqlConnectionStringLocator, then the handler's default connection string only if
        /// provideDefaultConnectionString is true, and otherwise an empty string.
        /// </summary>
        private string GetSqlConnectionString(IConfigurationSection configSection, bool provideDefaultConnectionString) {

            var sqlConnectionString = configSection.GetValue<string>("SqlConnectionString");
            // A literal connection string wins over any locator in the same section.
            if (!string.IsNullOrEmpty(sqlConnectionString)) {
                return sqlConnectionString;
            }
            var sqlConnectionStringLocator = configSection.GetValue<string>("SqlConnectionStringLocator");
            if (!string.IsNullOrEmpty(sqlConnectionStringLocator)) {
                var connectionStringKey = string.Empty;
                var connectionStringSection = string.Empty;
                // A locator that starts with "[" is read as a JSON array, and any other text is
                // used as the key alone.
                if (sqlConnectionStringLocator.TrimStart().StartsWith("[")) {
                    // Malformed JSON throws. For example, ["Logs","ConnectionStrings"] gives the
                    // key "Logs" and the section "ConnectionStrings", and further elements are
                    // ignored.
                    var locatorList = JsonConvert.DeserializeObject<List<string>>(sqlConnectionStringLocator);
                    // An empty array leaves both the key and the section empty when they are
                    // passed to the handler.
                    if (locatorList.Count > 0) {
                        connectionStringKey = locatorList[0];
                        if (locatorList.Count > 1) {
                            connectionStringSection = locatorList[1];
                        }
                    }
                }
                else {
                    // For example, the plain locator "Logs" gives the key "Logs" with an empty
                    // section.
                    connectionStringKey = sqlConnectionStringLocator;
                }
                
                // Once a locator is present, its result is returned as it is, even when empty; the
                // default connection string is not tried.
                return ConfigurationHandler.GetEnvironmentOrConfigurationConnectionString(connectionStringKey, connectionStringSection);
            }

            // Without a default, a section that has neither a connection string nor a locator
            // disables its sink at the caller.
            if (!provideDefaultConnectionString) {
                return string.Empty;
            }
            return ConfigurationHandler.GetConfigurationDefaultConnectionString();
        }

        /// <summary>
        /// Maps a column provider to a fixed table layout. Values other than the three handled here
        /// leave the result null.
        /// </summary>
        private ColumnOptions GenerateColumnOptions(LoggingSinkSqlColumnProvider logTarget) {
            ColumnOptions columnOptions = null;
            switch (logTarget)
            {
                case LoggingSinkSqlColumnProvider.EventLog:
                    // The event-log layout uses a bigint id as primary key and nvarchar columns
                    // for message, template and exception, where a DataLength of -1 means MAX. The
                    // additional columns are filled from event properties named after the
                    // LogProperties members, such as "ActionId".
                    columnOptions = new ColumnOptions {
                        DisableTriggers = true,
                        ClusteredColumnstoreIndex = false,
                        PrimaryKey = new SqlColumn {
                            ColumnName = "id", 
                            DataType = SqlDbType.BigInt
                        },
                        Message = new ColumnOptions.MessageColumnOptions {
                            ColumnName = "message", 
                            AllowNull = false, 
                            DataType = SqlDbType.NVarChar, 
                            DataLength = -1
                        },
                        MessageTemplate = new ColumnOptions.MessageTemplateColumnOptions {
                            ColumnName = "messageTemplate",
                            AllowNull = true,
                            DataType = SqlDbType.NVarChar,
                            DataLength = -1
                        },
                        Exception = new ColumnOptions.ExceptionColumnOptions {
                            ColumnName = "exception",
                            AllowNull = true,
                            DataType = SqlDbType.NVarChar,
                            DataLength = -1
                        },
                        AdditionalColumns = new Collection<SqlColumn> {
                        new SqlColumn {ColumnName = "actionId", PropertyName = nameof(logs.eventLog.logs.LogProperties.ActionId), DataType = SqlDbType.Int, AllowNull = false},
                        new SqlColumn {ColumnName = "statusId", PropertyName = nameof(logs.eventLog.logs.LogProperties.StatusId), DataType = SqlDbType.Int, AllowNull = false},
                        new SqlColumn {ColumnName = "categoryId", PropertyName = nameof(logs.eventLog.logs.LogProperties.CategoryId), DataType = SqlDbType.Int, AllowNull = false},
                        new SqlColumn {ColumnName = "userId", PropertyName = nameof(logs.eventLog.logs.LogProperties.UserId), DataType = SqlDbType.Int, AllowNull = false}
                       },
                        Store = new Collection<StandardColumn> {
                           StandardColumn.Message,
                           StandardColumn.MessageTemplate,
                           StandardColumn.Exception,
                           StandardColumn.Level,
                           StandardColumn.TimeStamp,
                           StandardColumn.LogEvent
                        }
                    };
                    // The properties column gets only the leftover properties as JSON. Excluding
                    // the additional and standard columns keeps actionId, level and the other
                    // column values from being stored twice.
                    columnOptions.LogEvent.ColumnName = "properties";
                    columnOptions.LogEvent.ExcludeAdditionalProperties = true;
                    columnOptions.LogEvent.ExcludeStandardColumns = true;
                    columnOptions.TimeStamp.ColumnName = "timeStamp";
                    columnOptions.Level.ColumnName = "level";
                    columnOptions.Level.AllowNull = false;
                    // Stores the level as its numeric enum value in a tinyint. For example,
                    // Warning is stored as 3.
                    columnOptions.Level.StoreAsEnum = true;
                    columnOptions.Level.DataType = SqlDbType.TinyInt;
                    break;
                case LoggingSinkSqlColumnProvider.DataAcquisition:
                    // The data-acquisition layout has an empty Store, so no standard columns are
                    // written and each row holds only these additional columns. Each column is
                    // filled from the event property with the same name as the column, its first
                    // letter raised (see the end of this method).
                    columnOptions = new ColumnOptions {
                        DisableTriggers = true,
                        ClusteredColumnstoreIndex = false,
                        AdditionalColumns = new Collection<SqlColumn> {
                        new SqlColumn {ColumnName = "operationID", DataType = SqlDbType.UniqueIdentifier, AllowNull = false},
                        new SqlColumn {ColumnName = "renderProcessType", DataType = SqlDbType.TinyInt, AllowNull = true},
                        new SqlColumn {ColumnName = "renderProcessSource", DataType = SqlDbType.TinyInt, AllowNull = true},
                        new SqlColumn {ColumnName = "renderProcessInitiatorName", DataType = SqlDbType.NVarChar, DataLength = 100, AllowNull = true},
                        new SqlColumn {ColumnName = "renderProcessInitiatorID", DataType = SqlDbType.Int, AllowNull = true},
                        new SqlColumn {ColumnName = "renderProcessID", DataType = SqlDbType.NVarChar, DataLength = 100, AllowNull = true},
                        new SqlColumn {ColumnName = "context", DataType = SqlDbType.TinyInt, AllowNull = true},
                        new SqlColumn {ColumnName = "customerID", DataType = SqlDbType.Int, AllowNull = true},
                        new SqlColumn {ColumnName = "interfaceID", DataType = SqlDbType.Int, AllowNull = true},
                        new SqlColumn {ColumnName = "serviceID", DataType = SqlDbType.NVarChar, DataLength = 50, AllowNull = true},
                        new SqlColumn {ColumnName = "rootChannelID", DataType = SqlDbType.BigInt, AllowNull = true},
                        new SqlColumn {ColumnName = "parentChannelID", DataType = SqlDbType.BigInt, AllowNull = true},
                        new SqlColumn {ColumnName = "channelID", DataType = SqlDbType.BigInt, AllowNull = true},
                        new SqlColumn {ColumnName = "clipID", DataType = SqlDbType.BigInt, AllowNull = true},
                        new SqlColumn {ColumnName = "totalDuration", DataType = SqlDbType.Int, AllowNull = true},
                        new SqlColumn {ColumnName = "fetchRetries", DataType = SqlDbType.Int, AllowNull = true},
                        new SqlColumn {ColumnName = "requestMethod", DataType = SqlDbType.VarChar, DataLength = 50, AllowNull = true},
                        new SqlColumn {ColumnName = "requestProtocol", DataType = SqlDbType.VarChar, DataLength = 10, AllowNull = true},
                        new SqlColumn {ColumnName = "requestHost", DataType = SqlDbType.NVarChar, DataLength = 200, AllowNull = true},
                        new SqlColumn {ColumnName = "requestUrl", DataType = SqlDbType.NVarChar, DataLength = 1024, AllowNull = true},
                        new SqlColumn {ColumnName = "requestPort", DataType = SqlDbType.Int, AllowNull = true},
                        new SqlColumn {ColumnName = "requestContentLength", DataType = SqlDbType.BigInt, AllowNull = true},
                        new SqlColumn {ColumnName = "requestContentType", DataType = SqlDbType.VarChar, DataLength = 50, AllowNull = true},
                        new SqlColumn {ColumnName = "requestContent", DataType = SqlDbType.NVarChar, DataLength = -1, AllowNull = true},
                        new SqlColumn {ColumnName = "requestContentXml", DataType = SqlDbType.NVarChar, DataLength = -1, AllowNull = true},
                        new SqlColumn {ColumnName = "operationStart", DataType = SqlDbType.DateTime, AllowNull = true},
                        new SqlColumn {ColumnName = "operationEnd", DataType = SqlDbType.DateTime, AllowNull = true}
                       },
                        Store = new Collection<StandardColumn>()
                    };

                    // No primary key column is defined for this layout.
                    break;
                case LoggingSinkSqlColumnProvider.DataAcquisitionDetail:
                    // The detail layout has a bigint id primary key plus the additional columns.
                    // As in the data-acquisition layout, each column is filled from the property
                    // with its own name, its first letter raised.
                    columnOptions = new ColumnOptions {
                        DisableTriggers = true,
                        ClusteredColumnstoreIndex = false,
                        PrimaryKey = new SqlColumn {
                            ColumnName = "id", 
                            DataType = SqlDbType.BigInt
                        },
                        AdditionalColumns = new Collection<SqlColumn> {
                        new SqlColumn {ColumnName = "parentID", DataType = SqlDbType.UniqueIdentifier, AllowNull = false},
                        new SqlColumn {ColumnName = "retryNr", DataType = SqlDbType.Int, AllowNull = true},
                        new SqlColumn {ColumnName = "localIP", DataType = SqlDbType.VarChar, DataLength = 20, AllowNull = true},
                        new SqlColumn {ColumnName = "requestDuration", DataType = SqlDbType.Int, AllowNull = true},
                        new SqlColumn {ColumnName = "responseDuration", DataType = SqlDbType.Int, AllowNull = true},
                        new SqlColumn {ColumnName = "responseStatusCode", DataType = SqlDbType.Int, AllowNull = true},
                        new SqlColumn {ColumnName = "responseContent", DataType = SqlDbType.NVarChar, DataLength = -1, AllowNull = true},
                        new SqlColumn {ColumnName = "responseContentXml", DataType = SqlDbType.NVarChar, DataLength = -1, AllowNull = true},
                        new SqlColumn {ColumnName = "responseContentLength", DataType = SqlDbType.BigInt, AllowNull = true},
                        new SqlColumn {ColumnName = "exceptionType", DataType = SqlDbType.VarChar, DataLength = -1, AllowNull = true},
                        new SqlColumn {ColumnName = "exceptionMessage", DataType = SqlDbType.VarChar, DataLength = -1, AllowNull = true},
                        new SqlColumn {ColumnName = "exceptionStatusCode", DataType = SqlDbType.Int, AllowNull = true},
                        new SqlColumn {ColumnName = "operationDetailStart", DataType = SqlDbType.DateTime, AllowNull = true},
                        new SqlColumn {ColumnName = "operationDetailEnd", DataType = SqlDbType.DateTime, AllowNull = true}
                       },
                        Store = new Collection<StandardColumn>()
                    };
                    break;
            }
            // Each additional column is filled from the event property that PropertyName names,
            // which is the column name when none is given. The data-acquisition columns are named
            // like the properties that ToPropertyEnricherArray writes, but with a lower-case first
            // letter (operationID for OperationID), and the sink matches names case-sensitively, so
            // the first letter is raised; the event-log names already start with a capital.
            foreach (var column in columnOptions?.AdditionalColumns ?? Enumerable.Empty<SqlColumn>()) {
                column.PropertyName = char.ToUpperInvariant(column.PropertyName[0]) + column.PropertyName.Substring(1);
            }
            // The same ColumnOptions object is never shared between sinks, because a new one is
            // built on every call.
            return columnOptions;
        }

    }
}
