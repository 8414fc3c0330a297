// Stand-in for Microsoft SQL Server, which can't be had here: a small TDS 7.4 server on 127.0.0.1 that
// System.Data.SqlClient connects to. It hands each statement to PostgreSQL after Rewriter has turned the
// T-SQL that PostgreSQL can't take into PostgreSQL; compat.sql teaches PostgreSQL the rest.
// Usage: SqlServer <port> <Npgsql connection string>
using System;
using System.Net;
using System.Net.Sockets;
using System.Threading;

static class Program
{
    static void Main(string[] args)
    {
        TcpListener listener = new TcpListener(IPAddress.Loopback, int.Parse(args[0]));
        listener.Start();
        Console.WriteLine("SQL Server stand-in listening on 127.0.0.1:" + args[0]);
        while (true)
        {
            TcpClient client = listener.AcceptTcpClient();
            new Thread(() => new Session(client, args[1]).Run()) { IsBackground = true }.Start();
        }
    }
}
