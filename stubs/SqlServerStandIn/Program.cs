/*
 * A plain stand-in for SQL Server, not a database (see TdsServer.cs). Listens on 127.0.0.1 at the
 * given port and prints every row that a bulk copy sends as one JSON line:
 *   dotnet run --project stubs/SqlServerStandIn -- PORT [SCHEMA.sql]
 */
using SqlServerStandIn;

if (args.Length < 1 || !int.TryParse(args[0], out var port))
{
    Console.Error.WriteLine("usage: SqlServerStandIn PORT [SCHEMA.sql]");
    return 2;
}
var schema = args.Length > 1 ? args[1] : Path.Combine(AppContext.BaseDirectory, "LogTables.sql");
using var server = new TdsServer(port, schema, Console.WriteLine);
Console.Error.WriteLine($"SQL Server stand-in listening on 127.0.0.1:{server.Port}, tables from {schema}");
await Task.Delay(Timeout.Infinite);
return 0;
