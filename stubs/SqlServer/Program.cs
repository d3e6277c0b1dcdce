// Stand-in for SQL Server, which is the host of this library and can't run here.
// It speaks the part of SqlClient's wire protocol (TDS) that the library and ASP.NET's
// SqlMembershipProvider use, and hands every call on to MariaDB (see TdsSession.cs and
// MariaDbCalls.cs). Settings, as environment variables:
//   TDS_LISTEN         address and port to listen on (default 127.0.0.1:1433)
//   MARIADB_CONNECTION MySqlConnector connection string (default: the dorrevex database on this machine)
using System.Net;
using System.Net.Sockets;

namespace SqlServerStandIn;

public static class Program
{
    public static void Main()
    {
        string listen = Environment.GetEnvironmentVariable("TDS_LISTEN") ?? "127.0.0.1:1433";
        string mariaDb = Environment.GetEnvironmentVariable("MARIADB_CONNECTION")
            ?? "Server=127.0.0.1;Port=3306;Database=dorrevex;User ID=dorrevex;Password=dorrevex";
        var listener = new TcpListener(IPEndPoint.Parse(listen));
        listener.Start();
        Console.WriteLine("SQL Server stand-in listening on " + listen);
        while (true)
        {
            TcpClient client = listener.AcceptTcpClient();
            new Thread(() => new TdsSession(client, mariaDb).Run()) { IsBackground = true }.Start();
        }
    }
}
