// Stands in for SQL Server: a TDS listener on 127.0.0.1 that keeps each database in a SQLite file.
using System.Net;
using System.Net.Sockets;
using System.Text.RegularExpressions;
using Microsoft.Data.Sqlite;

namespace SqlServer;

/// <summary>
/// Runs any --init scripts, then accepts loopback TCP connections, each served by a Session on its
/// own background thread, all sharing one Server that keeps each database as a SQLite file.
/// </summary>
static class Program
{
    static int Main(string[] args)
    {
        if (args.Length < 2)
        {
            Console.Error.WriteLine("usage: SqlServer <port> <dataFolder> [--init <database>=<script.sql> ...]");
            return 1;
        }
        var server = new Server(Path.GetFullPath(args[1]));
        for (int i = 2; i + 1 < args.Length; i += 2)
        {
            var init = args[i + 1].Split('=', 2);
            if (args[i] == "--init" && server.Init(init[0], init[1]) is string error)
            {
                Console.Error.WriteLine($"{init[1]}: {error}");
                return 1;
            }
        }
        var listener = new TcpListener(IPAddress.Loopback, int.Parse(args[0]));
        listener.Start();
        Console.WriteLine("listening");
        while (true)
        {
            var client = listener.AcceptTcpClient();
            client.NoDelay = true;
            new Thread(() => new Session(server, client.GetStream()).Run()) { IsBackground = true }.Start();
        }
    }
}

class Server
{
    readonly string folder;
    long transactions;

    /// <summary>User name and password of each login, from logins.txt beside the program ("user=password" lines).</summary>
    public readonly Dictionary<string, string> Logins = new(StringComparer.OrdinalIgnoreCase);

    public Server(string folder)
    {
        this.folder = folder;
        Directory.CreateDirectory(folder);
        foreach (var line in File.ReadAllLines(Path.Combine(AppContext.BaseDirectory, "logins.txt")))
            if (line.Split('=', 2) is [var user, var password] && !line.StartsWith('#')) Logins[user.Trim()] = password;
    }

    public string PathOf(string database) => Path.Combine(folder, database.ToLowerInvariant() + ".db");

    /// <summary>
    /// Here master counts as existing even with no file behind it, matching SQL Server, where
    /// master is always present.
    /// </summary>
    public bool Exists(string database) =>
        database.Equals("master", StringComparison.OrdinalIgnoreCase) || File.Exists(PathOf(database));

    public long NextTransaction() => Interlocked.Increment(ref transactions);

    /// <summary>Runs the script on the database when any table it creates is missing.</summary>
    public string Init(string database, string scriptFile)
    {
        string script = File.ReadAllText(scriptFile);
        using (var c = new SqliteConnection($"Data Source={PathOf(database)};Pooling=False"))
        {
            c.Open();
            bool missing = false;
            foreach (Match m in Regex.Matches(script, @"CREATE\s+TABLE\s+(?:\[?dbo\]?\.)?\[?(\w+)", RegexOptions.IgnoreCase))
            {
                using var cmd = c.CreateCommand();
                cmd.CommandText = "SELECT COUNT(*) FROM sqlite_master WHERE type = 'table' AND name = @n COLLATE NOCASE";
                cmd.Parameters.AddWithValue("@n", m.Groups[1].Value);
                missing |= (long)cmd.ExecuteScalar() == 0;
            }
            if (!missing) return null;
        }
        return new Session(this, Stream.Null).RunScript(database, script);
    }
}
