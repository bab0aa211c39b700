/*
 * Builds a Serilog logger from the Logging:Logger configuration section, adding one sub-logger for
 * each known child key (DebugLogger, ConsoleLogger, FileLogger, EventLogger,
 * DataAcquisitionLogger, DataAcquisitionDetailLogger). InitLoggers first turns every LogLevel
 * entry into a LoggingLevelSwitch kept in the shared LoggingLevelSwitchContainer. It then binds
 * the root minimum level and each sub-logger to those switch objects. UpdateLogLevels later
 * rewrites the same switch objects in place, so levels change without rebuilding the logger, but
 * only after InitLoggers has filled the container. The SQL sinks get their connection string from
 * GetSqlConnectionString and their table layout from GenerateColumnOptions.
 */
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.Globalization;
using Serilog.Sinks.SystemConsole.Themes;
using syntax;
using syntax.DbFx.Logging;
using System.Linq;
using ConfigurationBridge.Configuration.Intermediaries;
using Microsoft.Extensions.Configuration;
using Newtonsoft.Json;
using Serilog;
using Serilog.Events;
using Serilog.Formatting.Elasticsearch;
using Serilog.Core;
using Serilog.Sinks.MSSqlServer;
using Serilog.Sinks.MSSqlServer.Sinks.MSSqlServer.Options;
using System;

namespace CALLATIA.Logging
{
	public partial class LoggerConfigurator
	{
		/// <summary>
		/// Source for every section and key lookup. Both constructors set it, so it is never left
		/// unassigned by construction.
		/// </summary>
		private readonly IConfiguration Configuration;
		/// <summary>
		/// Resolves environment-or-configuration variables and connection strings for the console
		/// settings and the SQL sinks. It always wraps the same configuration as Configuration.
		/// </summary>
		private readonly IConfigurationHandler ConfigurationHandler;

		/// <summary>
		/// Takes the handler's own Configuration, so both fields read from one source.
		/// </summary>
		public LoggerConfigurator(IConfigurationHandler configurationHandler)
		{
			ConfigurationHandler = configurationHandler;
			Configuration = ConfigurationHandler.Configuration;
		}

		/// <summary>
		/// Builds a ConfigurationHandler over the given configuration so that the handler-based
		/// lookups work in this path too.
		/// </summary>
		public LoggerConfigurator(IConfiguration configuration)
		{
			Configuration = configuration;
			// Any other handler would make environment lookups and section lookups read from
			// different sources.
			ConfigurationHandler = new ConfigurationBridge.Configuration.Intermediaries.ConfigurationHandler(Configuration);
		}

		/// <summary>
		/// Returns a new logger and does not assign it to the static Log.Logger. sourceId becomes
		/// the AppName property on every event.
		/// </summary>
		public ILogger InitLoggers(string sourceId)
		{
			var loggerSection = Configuration.GetSection("Logging:Logger");
			IConfigurationSection currentSubsection = null;

			if (loggerSection == null)
				throw new Exception($"{nameof(LoggerConfigurator)}: Configurationsection \"Logging:Logger\" not found");

			foreach (var loggerConfiguration in loggerSection.GetChildren())
			{
				// Each logger key gets its own switch dictionary. For example, ConsoleLogger with
				// LogLevel {"Default":"Warning"} yields
				// LoggingLevelSwitches["ConsoleLogger"]["Default"] at Warning. An empty value
				// falls back to Information. An unknown level name makes Enum.Parse throw
				// ArgumentException, which aborts InitLoggers.
				LoggingLevelSwitchContainer.LoggingLevelSwitches.Add(loggerConfiguration.Key,
					new Dictionary<string, LoggingLevelSwitch>());
				// The Information passed to the constructor is replaced at once by the
				// initializer's parsed MinimumLevel. Parsing ignores case, so "warning" works.
				foreach (var logLevelListConfiguration in loggerConfiguration.GetSection("LogLevel").GetChildren())
					LoggingLevelSwitchContainer.LoggingLevelSwitches[loggerConfiguration.Key].Add(
						logLevelListConfiguration.Key,
						new LoggingLevelSwitch(LogEventLevel.Information)
						{
							MinimumLevel = (LogEventLevel)System.Enum.Parse(typeof(LogEventLevel),
								(string.IsNullOrEmpty(logLevelListConfiguration.Value)
									? "Information"
									: logLevelListConfiguration.Value), ignoreCase: true)
						});
			}

			// The root minimum comes from Any:Default, else Information. An event below that level is dropped before
			// any sub-logger sees it, so a sub-logger's own switch can only raise its threshold,
			// never lower it. The AppName, MachineName and log-context properties are attached
			// here, and the console template reads AppName and MachineName.
			var minimumLogConfiguration = new LoggerConfiguration()
				.Enrich.WithProperty("AppName", sourceId)
				.Enrich.WithMachineName()
				.Enrich.FromLogContext()
				.MinimumLevel.ControlledBy(LoggingLevelSwitchContainer.LoggingLevelSwitches.GetValueOrDefault("Any")?.GetValueOrDefault("Default") ?? new LoggingLevelSwitch());
			if (LoggingLevelSwitchContainer.LoggingLevelSwitches.ContainsKey("Any"))
			{
				// Every Any entry other than Default becomes a source-context override. For
				// example, "Microsoft": "Error" makes events whose SourceContext starts with
				// Microsoft need Error, and that level still follows the switch when it is
				// updated.
				foreach (var singleLogType in LoggingLevelSwitchContainer.LoggingLevelSwitches["Any"])
				{
					if (!singleLogType.Key.Equals("Default", StringComparison.OrdinalIgnoreCase))
						minimumLogConfiguration.MinimumLevel.Override(singleLogType.Key, singleLogType.Value);
				}
			}

			//Debug configuration only if 'DebugLogger'-Block exists
			if (loggerSection.GetChildren().Any(item => item.Key == "DebugLogger"))
			{
				// Passing Verbose as the sub-logger restriction hands every event that passed the
				// root to this sub-logger. Its own DebugLogger:Default switch then does the
				// filtering.
				minimumLogConfiguration.WriteTo.Logger(debugLogger => debugLogger
						.MinimumLevel.ControlledBy(LoggingLevelSwitchContainer.LoggingLevelSwitches["DebugLogger"]["Default"])
						.WriteTo.Debug(
							outputTemplate:
							"[{Timestamp:HH:mm:ss} {Level:u3}] {Message:lj}{NewLine}{Exception}"),
					LogEventLevel.Verbose);
			}



			if (loggerSection.GetChildren().Any(item => item.Key == "ConsoleLogger"))
			{
				var consoleLoggerSection = Configuration.GetSection("Logging:Logger:ConsoleLogger");

				// Each console setting is looked up through the handler first. When that result
				// ends up null, the ConsoleLogger section key is read instead, with an empty
				// string as the final default, so the Equals calls below never see null.
				var logDataCollector = (ConfigurationHandler.GetEnvironmentOrConfigurationVariable<string>(
					"logging.logger.consolelogger.logDataCollector").AsNullIfEmptyString() ??
									consoleLoggerSection.GetValue("LogDataCollector", string.Empty));
				var logDataTarget = (ConfigurationHandler.GetEnvironmentOrConfigurationVariable<string>(
					"logging.logger.consolelogger.logDataTarget").AsNullIfEmptyString() ??
									consoleLoggerSection.GetValue("LogDataTarget", string.Empty));
				var logDataFormat = (ConfigurationHandler.GetEnvironmentOrConfigurationVariable<string>(
					"logging.logger.consolelogger.logDataFormat").AsNullIfEmptyString() ??
									 consoleLoggerSection.GetValue("LogDataFormat", string.Empty));
				var logDataFormatEnvironmentDependent = (ConfigurationHandler.GetEnvironmentOrConfigurationVariable<string>(
					"logging.logger.consolelogger.logDataFormatEnvironmentDependent").AsNullIfEmptyString() ??
														 consoleLoggerSection.GetValue("LogDataFormatEnvironmentDependent", string.Empty));

				// Convert.ToBoolean accepts "true" or "false" in any case and throws
				// FormatException on other text. A blank value leaves this null, which acts like
				// false below.
				bool? isFormatEnvironmentDependent = null;
				if (!string.IsNullOrWhiteSpace(logDataFormatEnvironmentDependent))
					isFormatEnvironmentDependent = Convert.ToBoolean(logDataFormatEnvironmentDependent);

				// JSON output needs both settings together. For example, format "json" with target
				// "file" still gives plain text.
				bool useElasticsearchJsonFormatter =
					logDataFormat.Equals("json", StringComparison.OrdinalIgnoreCase) &&
					logDataTarget.Equals("elasticsearch", StringComparison.OrdinalIgnoreCase);
				// Only an explicit true enables the override. Then, if either "environment" or
				// "aspnetcore.environment" equals Development (ignoring case), the console falls
				// back to plain text even when JSON was requested.
				if (isFormatEnvironmentDependent == true)
				{
					if (ConfigurationHandler.GetEnvironmentOrConfigurationVariable("environment", string.Empty).Equals("Development", StringComparison.OrdinalIgnoreCase) ||
						ConfigurationHandler.GetEnvironmentOrConfigurationVariable("aspnetcore.environment", string.Empty).Equals("Development", StringComparison.OrdinalIgnoreCase))
						useElasticsearchJsonFormatter = false;
				}
				minimumLogConfiguration.WriteTo.Logger(consoleLogger =>
					{
						// Read inside the callback, which runs during configuration, so the
						// ConsoleLogger section must have a LogLevel Default entry or the lookup
						// throws.
						consoleLogger.MinimumLevel.ControlledBy(LoggingLevelSwitchContainer.LoggingLevelSwitches["ConsoleLogger"]["Default"]);
						// The plain-text branch adds ExceptionEnricher before writing, because its
						// template prints {EscapedException} instead of the built-in {Exception}.
						// Both branches format with de-DE culture.
						if (useElasticsearchJsonFormatter)
							consoleLogger.WriteTo.Console(new ElasticsearchPropertyTypeNamedFormatter(
								false, null, true, new CultureInfo("de-DE"), null, false, true, false));
						else
							consoleLogger.Enrich.With(new ExceptionEnricher()).WriteTo.Console(
								outputTemplate:
								"[{Timestamp:HH:mm:ss} {Level:u3}] {AppName} {MachineName} {Message:lj} {EscapedException}{NewLine}",
								formatProvider: new CultureInfo("de-DE"));
					},
					LogEventLevel.Verbose);

			}

			if (loggerSection.GetChildren().Any(item => item.Key == "FileLogger"))
			{
				// ConfigureFileLogger is passed as the sub-logger setup callback. Like the others,
				// it receives every event that passed the root level.
				minimumLogConfiguration.WriteTo.Logger(ConfigureFileLogger, LogEventLevel.Verbose);
			}

			//add log producer which writes directly into db with individual sql table for errors, dialogs, opengine runs

			//Errors
			currentSubsection = loggerSection.GetChildren().FirstOrDefault(item => item.Key == "EventLogger");
			if (currentSubsection != null)
			{
				// Only EventLogger may fall back to the handler's default connection string. The
				// other two SQL sinks are skipped entirely when no string is configured.
				var sqlConnectionString = GetSqlConnectionString(currentSubsection.GetSection("SinkOptions"), provideDefaultConnectionString: true);
				if (!string.IsNullOrEmpty(sqlConnectionString))
				{
					//The SQL-Columns
					var sqlColumnProvider = (LoggingSinkSqlColumnProvider)
											Enum.Parse(typeof(LoggingSinkSqlColumnProvider),
												currentSubsection.GetValue<string>("SinkOptions:SqlColumnProvider", "eventLog"),
												ignoreCase: true);
					// Enum.GetName returns the member's declared casing. So a configured
					// "EVENTLOG" still produces the filter text 'EventLog'.
					var sqlColumnProviderName = Enum.GetName(typeof(LoggingSinkSqlColumnProvider), sqlColumnProvider);
					var tableName = currentSubsection.GetValue<string>("SinkOptions:SqlTableName",
						"eventLog");

					// Only events whose LogProperties.LogType equals the provider name and whose
					// LogProperties.LogTargetId is LogTarget.SQL reach this table. Debug and
					// Verbose are excluded whatever the switch says. autoCreateSqlTable is false,
					// so the table must already exist with the columns from GenerateColumnOptions.
					// By default rows are sent in batches of at most 25 every 10 seconds, and
					// non-numeric batch or period settings make Convert.ToInt32 throw
					// FormatException.
					minimumLogConfiguration.WriteTo.Logger(logger => logger
						.Filter.ByIncludingOnly($"LogProperties.LogType = '{sqlColumnProviderName}' and LogProperties.LogTargetId = {(int)LogTarget.SQL} and @Level <> 'Debug' and @Level <> 'Verbose'")
						.MinimumLevel.ControlledBy(LoggingLevelSwitchContainer.LoggingLevelSwitches["EventLogger"]["Default"])
						.WriteTo.MSSqlServer(sqlConnectionString, tableName, formatProvider: new CultureInfo(currentSubsection.GetValue<string>("SinkOptions:FormatProvider", "de-DE")), autoCreateSqlTable: false,
									restrictedToMinimumLevel: LogEventLevel.Verbose,
									batchPostingLimit: Convert.ToInt32(currentSubsection.GetValue<string>("SinkOptions:BatchPostingLimit", "25")),
									period: System.TimeSpan.FromSeconds(Convert.ToInt32(currentSubsection.GetValue<string>("SinkOptions:Period", "10"))), columnOptions: GenerateColumnOptions(sqlColumnProvider)));
				}
			}
			//Dialogs
			currentSubsection = loggerSection.GetChildren().FirstOrDefault(item => item.Key == "DataAcquisitionLogger");
			if (currentSubsection != null)
			{
				// No default connection string here. Without SqlConnectionString or
				// SqlConnectionStringLocator, this sink is not added.
				var sqlConnectionString = GetSqlConnectionString(currentSubsection.GetSection("SinkOptions"), provideDefaultConnectionString: false);
				if (!string.IsNullOrEmpty(sqlConnectionString))
				{
					var sqlColumnProvider = (LoggingSinkSqlColumnProvider)
											Enum.Parse(typeof(LoggingSinkSqlColumnProvider),
												currentSubsection.GetValue<string>("SinkOptions:SqlColumnProvider", "dataAcquisition"),
												ignoreCase: true);
					// Canonical enum name used in the filter below, for example DataAcquisition.
					var sqlColumnProviderName = Enum.GetName(typeof(LoggingSinkSqlColumnProvider), sqlColumnProvider);
					var tableName = currentSubsection.GetValue<string>("SinkOptions:SqlTableName",
						"dataAcquisition");

					// This filter tests top-level LogType and LogTargetId properties and has no
					// level exclusions. Debug events therefore reach the table whenever the root
					// and the DataAcquisitionLogger switch allow them.
					minimumLogConfiguration.WriteTo.Logger(logger => logger
						.Filter.ByIncludingOnly($"LogType = '{sqlColumnProviderName}' and LogTargetId = {(int)LogTarget.SQL}")
						.MinimumLevel.ControlledBy(LoggingLevelSwitchContainer.LoggingLevelSwitches["DataAcquisitionLogger"]["Default"])
						.WriteTo.MSSqlServer(sqlConnectionString, tableName, formatProvider: new CultureInfo(currentSubsection.GetValue<string>("SinkOptions:FormatProvider", "de-DE")), autoCreateSqlTable: false,
									restrictedToMinimumLevel: LogEventLevel.Verbose,
									batchPostingLimit: Convert.ToInt32(currentSubsection.GetValue<string>("SinkOptions:BatchPostingLimit", "25")),
									period: System.TimeSpan.FromSeconds(Convert.ToInt32(currentSubsection.GetValue<string>("SinkOptions:Period", "10"))), columnOptions: GenerateColumnOptions(sqlColumnProvider)));
				}
			}

			//OpEngine
			currentSubsection = loggerSection.GetChildren().FirstOrDefault(item => item.Key == "DataAcquisitionDetailLogger");
			if (currentSubsection != null)
			{
				// Same rule as the data-acquisition sink: no fallback, and the sink is omitted
				// when the result is empty.
				var sqlConnectionString = GetSqlConnectionString(currentSubsection.GetSection("SinkOptions"), provideDefaultConnectionString: false);
				if (!string.IsNullOrEmpty(sqlConnectionString))
				{
					var sqlColumnProvider = (LoggingSinkSqlColumnProvider)
											Enum.Parse(typeof(LoggingSinkSqlColumnProvider),
												currentSubsection.GetValue<string>("SinkOptions:SqlColumnProvider", "dataAcquisitionDetail"),
												ignoreCase: true);
					var sqlColumnProviderName = Enum.GetName(typeof(LoggingSinkSqlColumnProvider), sqlColumnProvider);
					var tableName = currentSubsection.GetValue<string>("SinkOptions:SqlTableName",
						"dataAcquisitionDetail");

					// Mirrors the data-acquisition sink, but is bound to the
					// DataAcquisitionDetailLogger switch and the detail column layout.
					minimumLogConfiguration.WriteTo.Logger(logger => logger
						.Filter.ByIncludingOnly($"LogType = '{sqlColumnProviderName}' and LogTargetId = {(int)LogTarget.SQL}")
						.MinimumLevel.ControlledBy(LoggingLevelSwitchContainer.LoggingLevelSwitches["DataAcquisitionDetailLogger"]["Default"])
						.WriteTo.MSSqlServer(sqlConnectionString, tableName, formatProvider: new CultureInfo(currentSubsection.GetValue<string>("SinkOptions:FormatProvider", "de-DE")), autoCreateSqlTable: false,
									restrictedToMinimumLevel: LogEventLevel.Verbose,
									batchPostingLimit: Convert.ToInt32(currentSubsection.GetValue<string>("SinkOptions:BatchPostingLimit", "25")),
									period: System.TimeSpan.FromSeconds(Convert.ToInt32(currentSubsection.GetValue<string>("SinkOptions:Period", "10"))), columnOptions: GenerateColumnOptions(sqlColumnProvider)));
				}
			}

			// Every sub-logger added above is part of this single logger instance.
			return minimumLogConfiguration.CreateLogger();
		}

		/// <summary>
		///		Acquires the log switches direct from appsettings.json
		/// </summary>
		public void UpdateLogLevels()
		{
			// Re-reads levels from the configuration captured at construction. With a reloading
			// provider, this picks up edited values.
			UpdateLogLevels(Configuration);
		}

		/// <summary>
		///		Acquires the log switches direct from appsettings.json
		/// </summary>
		public void UpdateLogLevels(IConfiguration configuration)
		{
			// Walks only switches created by InitLoggers, so a logger key or LogLevel entry added
			// to the configuration later is ignored. A key that is now missing resets its switch
			// to Information, not to its previous level. For example, removing
			// ConsoleLogger:LogLevel:Default moves a Warning switch to Information. Results are
			// reported through the static Log, not through the logger built here.
			foreach (var logTypes in LoggingLevelSwitchContainer.LoggingLevelSwitches)
				foreach (var logTypeDef in LoggingLevelSwitchContainer.LoggingLevelSwitches[logTypes.Key])
				{
					// The old level is captured before the assignment so the two can be compared
					// afterwards for the log message.
					LogEventLevel curLevel = logTypeDef.Value.MinimumLevel;
					logTypeDef.Value.MinimumLevel = (LogEventLevel)System.Enum.Parse(typeof(LogEventLevel),
						configuration.GetValue($"Logging:Logger:{logTypes.Key}:LogLevel:{logTypeDef.Key}", "Information"),
						ignoreCase: true);
					if (curLevel == logTypeDef.Value.MinimumLevel)
						Log.Information("Log level for logger {0}:{1} remained {2}", logTypes.Key, logTypeDef.Key,
							logTypeDef.Value.MinimumLevel);
					else
						Log.Warning("Log level for logger {0}:{1} changed from {2} to {3}", logTypes.Key,
							logTypeDef.Key, curLevel, logTypeDef.Value.MinimumLevel);
				}
		}

		/// <summary>
		/// Resolves in a fixed order: a literal SqlConnectionString, then
		/// SqlConnectionStringLocator, then (only when provideDefaultConnectionString is true) the
		/// handler's default connection string. Otherwise it returns an empty string, and callers
		/// treat empty as "skip this sink".
		/// </summary>
		private string GetSqlConnectionString(IConfigurationSection configSection, bool provideDefaultConnectionString)
		{
			// A non-empty direct value wins even if a locator is also set.
			var connectionString = configSection.GetValue<string>("SqlConnectionString");
			if (!string.IsNullOrEmpty(connectionString))
				return connectionString;

			string ConfigurationString;

			ConfigurationString = configSection.GetValue<string>("SqlConnectionStringLocator");
			if (!string.IsNullOrEmpty(ConfigurationString))
			{
				string ConnectionStringPath = string.Empty;
				string ConnectionStringIdent = string.Empty;
				// A locator that starts with "[" is read as a JSON string array of path and
				// optional ident. For example, ["ConnectionStrings","Main"] gives path
				// "ConnectionStrings" and ident "Main". An empty array passes two empty strings.
				if (ConfigurationString.TrimStart().StartsWith("["))
				{
					var list = JsonConvert.DeserializeObject<List<string>>(ConfigurationString);
					if (list.Count > 0)
					{
						ConnectionStringPath = list[0];
						if (list.Count > 1)
							ConnectionStringIdent = list[1];
					}
				}
				else
				{
					// Any other locator text is used whole as the path, with an empty ident.
					ConnectionStringPath = ConfigurationString;
				}

				// Once a locator is present, its result is returned as is, and the default
				// fallback below is not tried.
				return ConfigurationHandler.GetEnvironmentOrConfigurationConnectionString(ConnectionStringPath,
					ConnectionStringIdent);
			}

			// Returning empty instead of null lets the callers' IsNullOrEmpty check decide whether
			// to add the sink.
			if (!provideDefaultConnectionString)
				return string.Empty;
			return ConfigurationHandler.GetConfigurationDefaultConnectionString();
		}

		/// <summary>
		/// Generate ColumnOptions for SQL Serilog-sink
		/// With this parameter slightly different column names can be indicated
		/// </summary>
		/// <param name="logTarget"></param>
		/// <returns></returns>
		private ColumnOptions GenerateColumnOptions(LoggingSinkSqlColumnProvider logTarget)
		{
			// Stays null for any provider value without a case, so only EventLog, DataAcquisition
			// and DataAcquisitionDetail yield column options.
			ColumnOptions columnOptions = null;
			switch (logTarget)
			{
				case LoggingSinkSqlColumnProvider.EventLog:
				{
					// Standard columns are renamed to lower camel case and four required int
					// columns are filled from the matching event properties. A DataLength of -1
					// means nvarchar(max) in this sink.
					columnOptions = new ColumnOptions()
					{
						#region Only V5.0:
						DisableTriggers = true,
						ClusteredColumnstoreIndex = false,
						#endregion

						PrimaryKey = new SqlColumn() { ColumnName = "id", DataType = SqlDbType.BigInt },
						// "Null-Values" Aufgrund der Mockup-Daten
						Message = new ColumnOptions.MessageColumnOptions()
						{
							ColumnName = "message",
							AllowNull = false,
							DataType = SqlDbType.NVarChar,
							DataLength = -1,
						},
						MessageTemplate = new ColumnOptions.MessageTemplateColumnOptions()
						{
							ColumnName = "messageTemplate",
							AllowNull = true,
							DataType = SqlDbType.NVarChar,
							DataLength = -1
						},
						// Aufgrund der Mockup-Daten
						Exception = new ColumnOptions.ExceptionColumnOptions()
						{
							ColumnName = "exception",
							AllowNull = true,
							DataType = SqlDbType.NVarChar,
							DataLength = -1
						},
						AdditionalColumns = new List<SqlColumn>() {
							new SqlColumn() { ColumnName = "actionId", PropertyName = "ActionId", DataType = SqlDbType.Int, AllowNull = false },
							new SqlColumn() { ColumnName = "statusId", PropertyName = "StatusId", DataType = SqlDbType.Int, AllowNull = false },
							new SqlColumn() { ColumnName = "categoryId", PropertyName = "CategoryId", DataType = SqlDbType.Int, AllowNull = false },
							new SqlColumn() { ColumnName = "userId", PropertyName = "UserId", DataType = SqlDbType.Int, AllowNull = false },
						},
						Store = new List<StandardColumn>() { StandardColumn.Message, StandardColumn.MessageTemplate, StandardColumn.Exception,
																  StandardColumn.Level, StandardColumn.TimeStamp, StandardColumn.LogEvent
						}
					};
					// The remaining properties go as JSON into the properties column. Properties
					// already written to their own columns, and standard fields, are left out of
					// that JSON so they are not stored twice.
					columnOptions.LogEvent.ColumnName = "properties";
					columnOptions.LogEvent.ExcludeAdditionalProperties = true;
					columnOptions.LogEvent.ExcludeStandardColumns = true;
					columnOptions.TimeStamp.ColumnName = "timeStamp";
					columnOptions.Level.ColumnName = "level";
					columnOptions.Level.AllowNull = false;
					//Serilog standard is declared int? which will be written to DB as int map of enumeration
					columnOptions.Level.StoreAsEnum = true;
					// With StoreAsEnum, the level's numeric value is stored. For example,
					// Information becomes 2 in the tinyint column.
					columnOptions.Level.DataType = SqlDbType.TinyInt;
					break;
				}
				case LoggingSinkSqlColumnProvider.DataAcquisition:
				{
					// The empty Store list writes no standard columns at all, not even message or
					// timestamp. Each row holds only these additional columns, and with no
					// PropertyName set they are filled from the event property named like the
					// column.
					columnOptions = new ColumnOptions()
					{
						#region Only V5.0:
						DisableTriggers = true,
						ClusteredColumnstoreIndex = false,
						#endregion

						AdditionalColumns = new List<SqlColumn>() {
							new SqlColumn(){ColumnName = "operationID",DataType = SqlDbType.UniqueIdentifier,AllowNull = false},
							new SqlColumn(){ColumnName = "renderProcessType",DataType = SqlDbType.TinyInt,AllowNull = true},
							new SqlColumn(){ColumnName = "renderProcessSource",DataType = SqlDbType.TinyInt,AllowNull = true},
							new SqlColumn(){ColumnName = "renderProcessInitiatorName",DataType = SqlDbType.NVarChar,DataLength = 100,AllowNull = true},
							new SqlColumn(){ColumnName = "renderProcessInitiatorID",DataType = SqlDbType.Int,AllowNull = true},
							new SqlColumn(){ColumnName = "renderProcessID",DataType = SqlDbType.NVarChar,DataLength = 100,AllowNull = true},
							new SqlColumn(){ColumnName = "context",DataType = SqlDbType.TinyInt,AllowNull = true},
							new SqlColumn(){ColumnName = "customerID",DataType = SqlDbType.Int,AllowNull = true},
							new SqlColumn(){ColumnName = "interfaceID",DataType = SqlDbType.Int,AllowNull = true},
							new SqlColumn(){ColumnName = "serviceID",DataType = SqlDbType.NVarChar,DataLength = 50,AllowNull = true},
							new SqlColumn(){ColumnName = "rootChannelID",DataType = SqlDbType.BigInt,AllowNull = true},
							new SqlColumn(){ColumnName = "parentChannelID",DataType = SqlDbType.BigInt,AllowNull = true},
							new SqlColumn(){ColumnName = "channelID",DataType = SqlDbType.BigInt,AllowNull = true},
							new SqlColumn(){ColumnName = "clipID",DataType = SqlDbType.BigInt,AllowNull = true},
							new SqlColumn(){ColumnName = "totalDuration",DataType = SqlDbType.Int,AllowNull = true},
							new SqlColumn(){ColumnName = "fetchRetries",DataType = SqlDbType.Int,AllowNull = true},
							new SqlColumn(){ColumnName = "requestMethod",DataType = SqlDbType.VarChar,DataLength = 50,AllowNull = true},
							new SqlColumn(){ColumnName = "requestProtocol",DataType = SqlDbType.VarChar,DataLength = 10,AllowNull = true},
							new SqlColumn(){ColumnName = "requestHost",DataType = SqlDbType.NVarChar,DataLength = 200,AllowNull = true},
							new SqlColumn(){ColumnName = "requestUrl",DataType = SqlDbType.NVarChar,DataLength = 1024,AllowNull = true},
							new SqlColumn(){ColumnName = "requestPort",DataType = SqlDbType.Int,AllowNull = true},
							new SqlColumn(){ColumnName = "requestContentLength",DataType = SqlDbType.BigInt,AllowNull = true},
							new SqlColumn(){ColumnName = "requestContentType",DataType = SqlDbType.VarChar,DataLength = 50,AllowNull = true},
							new SqlColumn(){ColumnName = "requestContent",DataType = SqlDbType.NVarChar,DataLength = -1,AllowNull = true},
							new SqlColumn(){ColumnName = "requestContentXml",DataType = SqlDbType.NVarChar,DataLength = -1,AllowNull = true},
							new SqlColumn(){ColumnName = "operationStart",DataType = SqlDbType.DateTime,AllowNull = true},
							new SqlColumn(){ColumnName = "operationEnd",DataType = SqlDbType.DateTime,AllowNull = true}
						},
						Store = new List<StandardColumn>()
					};

					break;
				}
				case LoggingSinkSqlColumnProvider.DataAcquisitionDetail:
				{
					// Like the data-acquisition layout, this stores no standard columns, but it
					// declares a bigint id primary key. Rows link to a parent through the
					// uniqueidentifier parentID column.
					columnOptions = new ColumnOptions()
					{
						#region Only V5.0:
						DisableTriggers = true,
						ClusteredColumnstoreIndex = false,
						#endregion

						PrimaryKey = new SqlColumn() { ColumnName = "id", DataType = SqlDbType.BigInt },
						AdditionalColumns = new List<SqlColumn>() {
							new SqlColumn(){ColumnName = "parentID",DataType = SqlDbType.UniqueIdentifier,AllowNull = false},
							new SqlColumn(){ColumnName = "retryNr",DataType = SqlDbType.Int,AllowNull = true},
							new SqlColumn(){ColumnName = "localIP",DataType = SqlDbType.VarChar,DataLength = 20,AllowNull = true},
							new SqlColumn(){ColumnName = "requestDuration",DataType = SqlDbType.Int,AllowNull = true},
							new SqlColumn(){ColumnName = "responseDuration",DataType = SqlDbType.Int,AllowNull = true},
							new SqlColumn(){ColumnName = "responseStatusCode",DataType = SqlDbType.Int,AllowNull = true},
							new SqlColumn(){ColumnName = "responseContent",DataType = SqlDbType.NVarChar,DataLength = -1,AllowNull = true},
							new SqlColumn(){ColumnName = "responseContentXml",DataType = SqlDbType.NVarChar,DataLength = -1,AllowNull = true},
							new SqlColumn(){ColumnName = "responseContentLength",DataType = SqlDbType.BigInt,AllowNull = true},
							new SqlColumn(){ColumnName = "exceptionType",DataType = SqlDbType.VarChar,DataLength = -1,AllowNull = true},
							new SqlColumn(){ColumnName = "exceptionMessage",DataType = SqlDbType.VarChar,DataLength = -1,AllowNull = true},
							new SqlColumn(){ColumnName = "exceptionStatusCode",DataType = SqlDbType.Int,AllowNull = true},
							new SqlColumn(){ColumnName = "operationDetailStart",DataType = SqlDbType.DateTime,AllowNull = true},
							new SqlColumn(){ColumnName = "operationDetailEnd",DataType = SqlDbType.DateTime,AllowNull = true}
							},
						Store = new List<StandardColumn>() 
					};

					break;
				}
			}

			// The caller passes this straight to the sink as its columnOptions.
			return columnOptions;
		}
	}
}
