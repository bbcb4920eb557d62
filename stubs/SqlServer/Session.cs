// Stands in for SQL Server: one client connection, its login, its database (a SQLite file) and its transaction.
using System.Text;
using System.Text.RegularExpressions;
using Microsoft.Data.Sqlite;

namespace SqlServer;

class Session(Server server, Stream net)
{
    int packetSize = 4096;
    string db, loginDb;
    SqliteConnection conn;
    long tran;
    bool init, mars, marsAsked;

    /// <summary>With MARS, each SMP session: the request being received and its status bits, last sequence received, last sent.</summary>
    readonly Dictionary<ushort, (MemoryStream Data, byte Status, uint Received, uint Sent)> smp = new();

    public void Run()
    {
        try
        {
            while (Next() is var (sid, type, status, data))
            {
                var t = new Tokens();
                int size = packetSize;
                // A reset-connection flag here only rolls back the open transaction and goes back
                // to the login's database, while SQL Server's reset also clears session settings,
                // temporary objects and the like.
                if ((status & 0x08) != 0) Reset();
                switch (type)
                {
                    case 0x12:
                        marsAsked = Tds.WantsMars(data);
                        Send(0, Tds.PreloginReply(marsAsked));
                        continue;
                    case 0x10: if (!Login(data, t, ref size)) { Send(sid, t.ToArray()); return; } break;
                    case 0x01:
                        {
                            var r = new Rd(data);
                            r.SkipHeaders();
                            Batch(r.Uni((data.Length - r.P) / 2), new(), t, false);
                            break;
                        }
                    case 0x03: Rpc(data, t); break;
                    case 0x0E: Transaction(data, t); break;
                    // An attention is answered with a DONE that carries the attention bit, and
                    // nothing is cancelled, because each earlier request has already been answered
                    // in full, unlike SQL Server, which stops a request still running.
                    case 0x06: t.Done(0xFD, 0x20, 0, 0); break;
                    default: return;
                }
                Send(sid, t.ToArray());
                packetSize = size;
                // The client frames everything after the login in SMP when MARS is on.
                mars |= type == 0x10 && marsAsked;
            }
        }
        catch (Exception e)
        {
            // A client that goes away or sends what this stand-in can't read loses its connection only.
            if (e is not IOException) Console.Error.WriteLine(e);
        }
        finally
        {
            conn?.Dispose();
            net.Dispose();
        }
    }

    /// <summary>The next whole request and the MARS session it came on (0 without MARS).</summary>
    (ushort, byte, byte, byte[])? Next()
    {
        if (!mars) return Tds.Read(net) is var (type, status, data) ? (0, type, status, data) : null;
        var h = new byte[16];
        while (Tds.Fill(net, h))
        {
            ushort sid = BitConverter.ToUInt16(h, 2);
            var body = new byte[BitConverter.ToInt32(h, 4) - 16];
            if (!Tds.Fill(net, body)) break;
            if (h[1] == 0x01) smp[sid] = (new MemoryStream(), 0, 0, 0);
            if (h[1] == 0x04) smp.Remove(sid);
            if (h[1] != 0x08) continue;
            var s = smp[sid];
            s.Data.Write(body, 8, body.Length - 8);
            bool last = (body[1] & 1) != 0;
            smp[sid] = s with { Status = last ? (byte)0 : (byte)(s.Status | body[1]), Received = BitConverter.ToUInt32(h, 8) };
            if (!last)
            {
                // More packets of this request follow: widen the window they may use.
                Smp(sid, 0x02, Array.Empty<byte>());
                continue;
            }
            var data = s.Data.ToArray();
            s.Data.SetLength(0);
            return (sid, body[0], (byte)(s.Status | body[1]), data);
        }
        return null;
    }

    void Send(ushort sid, byte[] data)
    {
        foreach (var p in Tds.Packets(0x04, data, packetSize))
            if (mars && smp.ContainsKey(sid)) Smp(sid, 0x08, p); else net.Write(p);
        net.Flush();
    }

    /// <summary>An SMP packet: DATA with one TDS packet, or an ACK; the window lets the client send 16 more.</summary>
    void Smp(ushort sid, byte flags, byte[] packet)
    {
        var s = smp[sid];
        if (flags == 0x08) smp[sid] = s = s with { Sent = s.Sent + 1 };
        var h = new byte[16];
        h[0] = 0x53;
        h[1] = flags;
        BitConverter.GetBytes(sid).CopyTo(h, 2);
        BitConverter.GetBytes(16 + packet.Length).CopyTo(h, 4);
        BitConverter.GetBytes(s.Sent).CopyTo(h, 8);
        BitConverter.GetBytes(s.Received + 16).CopyTo(h, 12);
        net.Write(h);
        net.Write(packet);
    }

    /// <summary>Runs a schema script (batches separated by GO) at start, creating tables only where missing.</summary>
    public string RunScript(string database, string script)
    {
        init = true;
        Open(database);
        foreach (var batch in Regex.Split(script, @"^\s*GO\s*$", RegexOptions.Multiline | RegexOptions.IgnoreCase))
        {
            var t = new Tokens();
            string error = Batch(batch, new(), t, false);
            if (error != null) return error;
        }
        conn.Dispose();
        return null;
    }

    void Open(string database)
    {
        conn?.Dispose();
        conn = new SqliteConnection($"Data Source={server.PathOf(database)};Pooling=False");
        conn.Open();
        db = database;
    }

    void Reset()
    {
        if (tran != 0) Exec("ROLLBACK");
        tran = 0;
        if (db != loginDb) Open(loginDb);
    }

    bool Login(byte[] d, Tokens t, ref int size)
    {
        string Str(int at) => Encoding.Unicode.GetString(d, BitConverter.ToUInt16(d, at), BitConverter.ToUInt16(d, at + 2) * 2);
        var pw = d.AsSpan(BitConverter.ToUInt16(d, 44), BitConverter.ToUInt16(d, 46) * 2).ToArray();
        for (int i = 0; i < pw.Length; i++)
        {
            int b = pw[i] ^ 0xA5;
            pw[i] = (byte)(b << 4 | b >> 4);
        }
        string user = Str(40), database = Str(68);
        if (database == "") database = "master";
        // Integrated (Windows) authentication is always refused here, though SQL Server can accept
        // it, so only the SQL logins held in server.Logins can connect.
        if ((d[25] & 0x80) != 0)
            return Fail(t, 18452, "Login failed. The login is from an untrusted domain and cannot be used with Integrated authentication.");
        if (!server.Logins.TryGetValue(user, out var password) || password != Encoding.Unicode.GetString(pw))
            return Fail(t, 18456, $"Login failed for user '{user}'.");
        if (!server.Exists(database))
            return Fail(t, 4060, $"Cannot open database \"{database}\" requested by the login. The login failed.");
        Open(database);
        loginDb = database;
        size = Math.Clamp(BitConverter.ToInt32(d, 8), 512, 32767);
        t.EnvChange(1, database, "master");
        t.EnvChange(7, Tds.Collation, Array.Empty<byte>());
        t.LoginAck(BitConverter.ToUInt32(d, 4));
        t.EnvChange(4, size.ToString(), packetSize.ToString());
        t.Done(0xFD, 0, 0, 0);
        return true;
    }

    static bool Fail(Tokens t, int number, string message)
    {
        t.Error(number, 14, message);
        t.Done(0xFD, 0x02, 0, 0);
        return false;
    }

    void Rpc(byte[] d, Tokens t)
    {
        var r = new Rd(d);
        r.SkipHeaders();
        ushort n = r.U16();
        string proc = n == 0xFFFF ? (r.U16() == 10 ? "sp_executesql" : "") : r.Uni(n);
        r.U16();
        var ps = new List<(string Name, object Value)>();
        try
        {
            while (r.P < d.Length)
            {
                string name = r.BStr();
                bool absent = (r.U8() & 0x02) != 0;
                ps.Add((name, r.Value()));
                if (absent && ps.Count > 2)
                    throw new SqlError(8178, $"The parameterized query '({ps[1].Value})' expects the parameter '{name}', which was not supplied.");
            }
            // Only sp_executesql can be called, by name or by procedure id 10, and any other
            // procedure gets error 2812 here, where SQL Server would run it if it existed.
            if (!proc.Equals("sp_executesql", StringComparison.OrdinalIgnoreCase) || ps.Count == 0 || ps[0].Value is not string)
                throw new SqlError(2812, $"Could not find stored procedure '{proc}'.");
        }
        catch (SqlError e)
        {
            t.Error(e.Number, e.Class, e.Message);
            t.Done(0xFE, 0x02, 0, 0);
            return;
        }
        Batch((string)ps[0].Value, ps.Skip(2).ToList(), t, true);
    }

    void Transaction(byte[] d, Tokens t)
    {
        var r = new Rd(d);
        r.SkipHeaders();
        var old = BitConverter.GetBytes(tran);
        try
        {
            // Only begin, commit and rollback requests are served, and save points and the other
            // transaction-manager requests that SQL Server accepts get error 50000.
            switch (r.U16())
            {
                case 5:
                    // SQLite's BEGIN IMMEDIATE takes the write lock for the whole database file,
                    // so other connections cannot write to it until this transaction ends, whereas
                    // SQL Server locks only what the transaction touches.
                    Exec("BEGIN IMMEDIATE");
                    tran = server.NextTransaction();
                    t.EnvChange(8, BitConverter.GetBytes(tran), Array.Empty<byte>());
                    break;
                case 7: Exec("COMMIT"); tran = 0; t.EnvChange(9, Array.Empty<byte>(), old); break;
                case 8: Exec("ROLLBACK"); tran = 0; t.EnvChange(10, Array.Empty<byte>(), old); break;
                default: throw new SqlError(50000, "This transaction request is not supported.");
            }
            t.Done(0xFD, 0, 0, 0);
        }
        catch (Exception e)
        {
            Error(t, e);
            t.Done(0xFD, 0x02, 0, 0);
        }
    }

    void Exec(string sql)
    {
        using var c = conn.CreateCommand();
        c.CommandText = sql;
        c.ExecuteNonQuery();
    }

    static void Error(Tokens t, Exception e)
    {
        // The messages are SQLite's own texts, not SQL Server's, and only SQLite's primary-key and
        // unique failures are renumbered, to 2627, while any other SQLite error becomes 50000 with
        // severity 16.
        int number = e is SqlError s ? s.Number
            : e is SqliteException q && q.SqliteExtendedErrorCode is 1555 or 2067 ? 2627 : 50000;
        t.Error(number, e is SqlError x ? x.Class : (byte)16, e.Message);
    }

    /// <summary>Runs a batch (or sp_executesql's statement); stops at the first error, which it returns.</summary>
    string Batch(string sql, List<(string Name, object Value)> ps, Tokens t, bool rpc)
    {
        byte done = rpc ? (byte)0xFF : (byte)0xFD;
        ushort final = 0;
        string error = null;
        try
        {
            var st = TSql.Split(sql);
            for (int i = 0; i < st.Count;) i = Unit(st, i, true, ps, t, done);
        }
        catch (Exception e)
        {
            Error(t, e);
            final = 0x02;
            error = e.Message;
        }
        if (rpc) { t.ReturnStatus(0); t.Done(0xFE, final, 0, 0); }
        else t.Done(0xFD, final, 0, 0);
        return error;
    }

    /// <summary>One statement, or IF ... [ELSE ...], or BEGIN ... END; returns the index after it.</summary>
    int Unit(List<List<Tok>> st, int i, bool run, List<(string Name, object Value)> ps, Tokens t, byte done)
    {
        if (i >= st.Count) throw new SqlError(102, "Incorrect syntax near the end of the batch.");
        var s = st[i];
        string w0 = TSql.Word(s, 0);
        if (w0 == "IF")
        {
            bool c = false;
            if (run)
            {
                using var cmd = Command($"SELECT CASE WHEN {TSql.Translate(s.Skip(1).ToList(), false)[0]} THEN 1 ELSE 0 END", ps);
                c = Convert.ToInt64(cmd.ExecuteScalar()) == 1;
            }
            int j = Unit(st, i + 1, run && c, ps, t, done);
            return j < st.Count && TSql.Word(st[j], 0) == "ELSE" ? Unit(st, j + 1, run && !c, ps, t, done) : j;
        }
        if (w0 == "BEGIN" && TSql.Word(s, 1) == null)
        {
            int j = i + 1;
            while (j < st.Count && TSql.Word(st[j], 0) != "END") j = Unit(st, j, run, ps, t, done);
            return j + 1;
        }
        if (w0 is "ELSE" or "END") throw new SqlError(156, $"Incorrect syntax near the keyword '{w0}'.");
        if (run) Statement(s, ps, t, done);
        return i + 1;
    }

    void Statement(List<Tok> s, List<(string Name, object Value)> ps, Tokens t, byte done)
    {
        var g = TSql.Sig(s);
        string w0 = TSql.Word(s, 0), w1 = TSql.Word(s, 1);
        string Arg(Tok k) => k.Kind == 'w' && k.Text.StartsWith('@')
            ? Convert.ToString(ps.FirstOrDefault(p => p.Name.Equals(k.Text, StringComparison.OrdinalIgnoreCase)).Value)
            : TSql.Unquote(k);
        // SET statements are acknowledged and then ignored, so options such as NOCOUNT or the
        // isolation level change nothing here, unlike in SQL Server.
        if (w0 == "SET") { t.Done(done, 0x01, 0, 0); return; }
        if (w0 == "USE")
        {
            string name = Arg(g[1]), old = db;
            if (!server.Exists(name)) throw new SqlError(911, $"Database '{name}' does not exist. Make sure that the name is entered correctly.");
            Open(name);
            t.EnvChange(1, name, old);
            t.Done(done, 0x01, 0, 0);
            return;
        }
        if (w0 == "CREATE" && w1 == "DATABASE")
        {
            string name = Arg(g[2]);
            if (server.Exists(name)) throw new SqlError(1801, $"Database '{name}' already exists. Choose a different database name.");
            // A new database is only an empty SQLite file, and any file, size or collation options
            // after the name are ignored.
            using (var c = new SqliteConnection($"Data Source={server.PathOf(name)};Pooling=False")) c.Open();
            t.Done(done, 0x01, 0, 0);
            return;
        }
        if (w0 is "BACKUP" or "RESTORE" && w1 == "DATABASE")
        {
            // A backup is a SQLite copy of the database, written and read back through SQLite's backup API.
            string name = Arg(g[2]);
            int k = g.FindIndex(x => x.Text.Equals("DISK", StringComparison.OrdinalIgnoreCase));
            string file = k > 0 && k + 2 < g.Count ? Arg(g[k + 2]) : "";
            if (w0 == "RESTORE" && !File.Exists(file))
                throw new SqlError(3201, $"Cannot open backup device '{file}'. Operating system error 2(The system cannot find the file specified.).");
            if (w0 == "BACKUP" && !server.Exists(name)) throw new SqlError(911, $"Database '{name}' does not exist.");
            // Because the backup file is a SQLite database, SQL Server cannot restore it, and a
            // SQL Server backup file cannot be restored here.
            using var other = new SqliteConnection($"Data Source={file};Pooling=False");
            using var target = new SqliteConnection($"Data Source={server.PathOf(name)};Pooling=False");
            other.Open();
            target.Open();
            if (w0 == "BACKUP") target.BackupDatabase(other); else other.BackupDatabase(target);
            t.Done(done, 0x01, 0, 0);
            return;
        }
        foreach (var sql in TSql.Translate(s, init))
        {
            using var cmd = Command(sql, ps);
            using var rd = cmd.ExecuteReader();
            if (rd.FieldCount > 0)
            {
                var rows = new List<object[]>();
                while (rd.Read())
                {
                    var v = new object[rd.FieldCount];
                    rd.GetValues(v);
                    rows.Add(v);
                }
                var cols = Columns(rd, rows);
                t.ColMetadata(cols);
                foreach (var v in rows) t.Row(cols, v);
                t.Done(done, 0x11, 0xC1, rows.Count);
            }
            else if (w0 is "INSERT" or "UPDATE" or "DELETE")
                t.Done(done, 0x11, (ushort)(w0 == "INSERT" ? 0xC3 : w0 == "DELETE" ? 0xC4 : 0xC5), rd.RecordsAffected);
            else t.Done(done, 0x01, 0, 0);
        }
    }

    SqliteCommand Command(string sql, List<(string Name, object Value)> ps)
    {
        var c = conn.CreateCommand();
        c.CommandText = sql;
        foreach (var p in ps)
            if (sql.Contains(p.Name, StringComparison.OrdinalIgnoreCase)) c.Parameters.AddWithValue(p.Name, p.Value);
        return c;
    }

    /// <summary>
    /// The SQL Server type of each result column: the declared type of the column it reads, else for
    /// an aggregate the type of the column it aggregates, else what its values hold.
    /// </summary>
    List<Col> Columns(SqliteDataReader rd, List<object[]> rows)
    {
        var schema = rd.GetSchemaTable();
        Dictionary<string, string> declared = null;
        var cols = new List<Col>();
        for (int i = 0; i < rd.FieldCount; i++)
        {
            string name = rd.GetName(i), decl = null;
            var info = schema.Rows[i];
            if (info["BaseTableName"] is string table && table != "" && info["BaseColumnName"] is string column)
            {
                using var c = Command("SELECT type FROM pragma_table_info(@t) WHERE name = @c COLLATE NOCASE",
                    new() { ("@t", table), ("@c", column) });
                decl = c.ExecuteScalar() as string;
            }
            else
            {
                if (name == "last_insert_rowid()") { cols.Add(new Col("", Ty.Decimal, 38, 0)); continue; }
                var m = Regex.Match(name, @"^(\w+)\s*\((.*)\)$");
                if (m.Success && m.Groups[1].Value.Equals("COUNT", StringComparison.OrdinalIgnoreCase)) decl = "INT";
                else if (m.Success)
                {
                    declared ??= Declared();
                    decl = Regex.Matches(m.Groups[2].Value, @"\w+").Select(x => declared.GetValueOrDefault(x.Value)).FirstOrDefault(x => x != null);
                }
                decl ??= Inferred(rows, i);
                if (!Regex.IsMatch(name, @"^\w+$")) name = "";
            }
            cols.Add(Map(name, decl ?? ""));
        }
        return cols;
    }

    Dictionary<string, string> Declared()
    {
        var d = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        using var c = Command("SELECT p.name, p.type FROM sqlite_master m, pragma_table_info(m.name) p WHERE m.type = 'table'", new());
        using var r = c.ExecuteReader();
        while (r.Read()) d.TryAdd(r.GetString(0), r.GetString(1));
        return d;
    }

    static string Inferred(List<object[]> rows, int i)
    {
        var values = rows.Select(r => r[i]).Where(v => v is not DBNull).ToList();
        if (values.Count > 0 && values.All(v => v is string x && Regex.IsMatch(x, @"^\d{4}-\d\d-\d\d \d\d:\d\d:\d\d\.\d{3}$")))
            return "DATETIME";
        if (values.Any(v => v is string)) return "NVARCHAR";
        if (values.Any(v => v is byte[])) return "VARBINARY";
        if (values.Any(v => v is double)) return "FLOAT";
        return values.All(v => (long)v is >= int.MinValue and <= int.MaxValue) ? "INT" : "BIGINT";
    }

    static Col Map(string name, string decl)
    {
        string d = decl.ToUpperInvariant().Replace("\"", "");
        if (d.Contains("BIGINT")) return new Col(name, Ty.BigInt);
        if (d.Contains("SMALLINT")) return new Col(name, Ty.SmallInt);
        if (d.Contains("TINYINT")) return new Col(name, Ty.TinyInt);
        if (d.Contains("INT")) return new Col(name, Ty.Int);
        if (d.StartsWith("BIT")) return new Col(name, Ty.Bit);
        if (d.Contains("MONEY")) return new Col(name, Ty.Money);
        if (d.StartsWith("DEC") || d.StartsWith("NUMERIC"))
        {
            var m = Regex.Match(d, @"\((\d+)\s*(?:,\s*(\d+))?\)");
            return new Col(name, Ty.Decimal, m.Success ? byte.Parse(m.Groups[1].Value) : (byte)18,
                m.Groups[2].Success ? byte.Parse(m.Groups[2].Value) : (byte)0);
        }
        if (d.Contains("DATE") || d.Contains("TIME")) return new Col(name, Ty.DateTime);
        if (d.Contains("FLOAT") || d.Contains("REAL") || d.Contains("DOUBLE")) return new Col(name, Ty.Float);
        if (d.Contains("BINARY") || d.Contains("IMAGE") || d.Contains("BLOB")) return new Col(name, Ty.VarBinary);
        return new Col(name, Ty.NVarChar);
    }
}
