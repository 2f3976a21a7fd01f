// Stand-in for SQL Server (not the real server): starts the TDS listener on 127.0.0.1 and prints
// the connection string that System.Data.SqlClient uses to reach it. Data lives in memory and is
// gone when the program stops.
using SqlServerStandIn;

using var server = new TdsServer(args.Length > 0 ? int.Parse(args[0]) : 0);
Console.WriteLine(server.ConnectionString);
Console.WriteLine("Stand-in for SQL Server running; press Ctrl+C to stop.");
Thread.Sleep(Timeout.Infinite);
