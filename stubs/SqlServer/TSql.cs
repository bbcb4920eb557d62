// Stands in for SQL Server: splits T-SQL batches into statements and rewrites the T-SQL that SQLite lacks.
using System.Text;

namespace SqlServer;

/// <summary>Kind: w word, s string, q quoted name, n number, p punctuation, ' ' space or comment.</summary>
record struct Tok(string Text, char Kind);

static class TSql
{
    /// <summary>
    /// GETDATE() becomes this text, in local time to the millisecond, whereas SQL Server returns a
    /// datetime value whose milliseconds are rounded to .000, .003 or .007.
    /// </summary>
    const string Now = "(strftime('%Y-%m-%d %H:%M:%f','now','localtime'))";

    static readonly HashSet<string> Starts = new()
    {
        "SELECT", "INSERT", "UPDATE", "DELETE", "IF", "ELSE", "BEGIN", "END", "CREATE", "DROP", "ALTER",
        "USE", "SET", "DECLARE", "BACKUP", "RESTORE", "EXEC", "EXECUTE", "TRUNCATE"
    };

    public static List<Tok> Lex(string s)
    {
        var r = new List<Tok>();
        for (int i = 0; i < s.Length;)
        {
            int st = i;
            char c = s[i], n = i + 1 < s.Length ? s[i + 1] : '\0', k;
            if (char.IsWhiteSpace(c)) { while (i < s.Length && char.IsWhiteSpace(s[i])) i++; k = ' '; }
            else if (c == '-' && n == '-') { i = s.IndexOf('\n', i); if (i < 0) i = s.Length; k = ' '; }
            else if (c == '/' && n == '*') { i = s.IndexOf("*/", i + 2); i = i < 0 ? s.Length : i + 2; k = ' '; }
            else if (c == '\'' || (c is 'N' or 'n' && n == '\''))
            {
                if (c != '\'') st = ++i;
                for (i++; i < s.Length; i++)
                    if (s[i] == '\'') { if (i + 1 < s.Length && s[i + 1] == '\'') i++; else break; }
                // A string that is never closed runs to the end of the batch here, whereas SQL
                // Server rejects it with error 105.
                i = Math.Min(i + 1, s.Length); k = 's';
            }
            else if (c == '[')
            {
                i = s.IndexOf(']', i) + 1;
                if (i == 0) throw new SqlError(105, "Unclosed quotation mark after the character string.");
                r.Add(new("\"" + s[(st + 1)..(i - 1)].Replace("\"", "\"\"") + "\"", 'q'));
                continue;
            }
            else if (c == '"') { i = s.IndexOf('"', i + 1); i = i < 0 ? s.Length : i + 1; k = 'q'; }
            else if (char.IsLetter(c) || c is '_' or '@' or '#')
            {
                while (i < s.Length && (char.IsLetterOrDigit(s[i]) || s[i] is '_' or '@' or '#' or '$')) i++;
                k = 'w';
            }
            else if (char.IsDigit(c)) { while (i < s.Length && (char.IsLetterOrDigit(s[i]) || s[i] == '.')) i++; k = 'n'; }
            else { i++; k = 'p'; }
            r.Add(new(s[st..i], k));
        }
        return r;
    }

    /// <summary>T-SQL needs no ';' between statements: a new one starts at its first keyword.</summary>
    public static List<List<Tok>> Split(string sql)
    {
        var res = new List<List<Tok>>();
        var cur = new List<Tok>();
        int depth = 0, cases = 0;
        string first = null, prev = null;
        bool values = false;
        void Flush()
        {
            if (first != null) res.Add(cur);
            cur = new(); first = prev = null; values = false; cases = 0;
        }
        foreach (var t in Lex(sql))
        {
            if (t.Kind == ' ') { cur.Add(t); continue; }
            string u = t.Text.ToUpperInvariant();
            if (depth == 0 && u == ";") { Flush(); continue; }
            if (depth == 0 && t.Kind == 'w' && first != null && Starts.Contains(u) && !Continues(u, first, prev, values, cases))
                Flush();
            cur.Add(t);
            if (u == "(") depth++;
            else if (u == ")") depth--;
            else if (u == "CASE") cases++;
            else if (u == "END" && cases > 0) cases--;
            else if (u == "VALUES") values = true;
            first ??= u;
            prev = u;
        }
        Flush();
        return res;
    }

    static bool Continues(string u, string first, string prev, bool values, int cases) =>
        (u is "END" or "ELSE" && cases > 0)
        || (u == "SELECT" && ((first == "INSERT" && !values) || prev is "AS" or "UNION" or "ALL" or "EXCEPT" or "INTERSECT"))
        || (u is "UPDATE" or "DELETE" && prev == "ON")
        || (u == "SET" && first == "UPDATE")
        || (u == "DROP" && first == "ALTER");

    public static List<Tok> Sig(IEnumerable<Tok> s) => s.Where(t => t.Kind != ' ').ToList();

    public static string Word(List<Tok> s, int n)
    {
        var g = Sig(s);
        return n < g.Count ? g[n].Text.ToUpperInvariant() : null;
    }

    public static string Unquote(Tok t) =>
        t.Kind == 'q' ? t.Text[1..^1].Replace("\"\"", "\"") : t.Kind == 's' ? t.Text[1..^1].Replace("''", "'") : t.Text;

    static int Next(List<Tok> s, int i)
    {
        for (i++; i < s.Count; i++) if (s[i].Kind != ' ') return i;
        return -1;
    }

    /// <summary>
    /// SQLite text for one statement. A CREATE TABLE with an IDENTITY column also gets the trigger
    /// that numbers its rows (the column keeps its declared type, which SQLite's own row id can't).
    /// </summary>
    public static List<string> Translate(List<Tok> s, bool ifNotExists)
    {
        var g = Sig(s);
        var skip = new HashSet<int>();
        var extra = new List<string>();
        bool create = g.Count > 2 && g[0].Text.ToUpperInvariant() == "CREATE" && g[1].Text.ToUpperInvariant() == "TABLE";
        if (create) Identity(s, skip, extra);
        var sb = new StringBuilder();
        string top = null, prev = null;
        int depth = 0;
        for (int i = 0; i < s.Count; i++)
        {
            if (skip.Contains(i)) continue;
            var t = s[i];
            string u = t.Text.ToUpperInvariant();
            int nx = Next(s, i);
            string un = nx < 0 ? null : s[nx].Text.ToUpperInvariant();
            if (u == "(") depth++;
            else if (u == ")") depth--;
            if (t.Kind is 'w' or 'q' && un == "." && Unquote(t).Equals("dbo", StringComparison.OrdinalIgnoreCase)) { i = nx; continue; }
            if (t.Kind == 'w')
            {
                switch (u)
                {
                    case "GETDATE" when un == "(": sb.Append(Now); i = Next(s, nx); continue;
                    case "ISNULL": sb.Append("IFNULL"); continue;
                    // @@IDENTITY and SCOPE_IDENTITY both become SQLite's last_insert_rowid, so the
                    // stub draws no line between them, unlike SQL Server, where @@IDENTITY also
                    // sees rows inserted by triggers.
                    case "@@IDENTITY": sb.Append("last_insert_rowid()"); continue;
                    case "SCOPE_IDENTITY": sb.Append("last_insert_rowid"); continue;
                    case "TOP" when prev is "SELECT" or "DISTINCT":
                        if (un == "(") { nx = Next(s, nx); top = s[nx].Text; nx = Next(s, nx); }
                        else top = s[nx].Text;
                        i = nx;
                        continue;
                    case "CLUSTERED" or "NONCLUSTERED" when create: continue;
                    case "ON" when create && depth == 0: i = s.Count; continue;
                    case "TABLE" when create && ifNotExists: sb.Append("TABLE IF NOT EXISTS"); continue;
                }
            }
            if (create && u == "(" && un == "MAX") { i = Next(s, nx); depth--; continue; }
            sb.Append(t.Text);
            if (t.Kind != ' ') prev = u;
        }
        if (top != null) sb.Append(" LIMIT ").Append(top);
        extra.Insert(0, sb.ToString());
        return extra;
    }

    static void Identity(List<Tok> s, HashSet<int> skip, List<string> extra)
    {
        int depth = 0;
        string table = null;
        var seg = new List<int>();
        void Column()
        {
            int k = seg.FindIndex(i => s[i].Text.Equals("IDENTITY", StringComparison.OrdinalIgnoreCase));
            if (k >= 0)
            {
                string col = Unquote(s[seg[0]]);
                for (int j = k; j < seg.Count; j++)
                {
                    skip.Add(seg[j]);
                    if (s[seg[j]].Text == ")" || (j == k && (j + 1 == seg.Count || s[seg[j + 1]].Text != "("))) break;
                }
                for (int j = 0; j + 1 < seg.Count; j++)
                    if (s[seg[j]].Text.ToUpperInvariant() == "NOT" && s[seg[j + 1]].Text.ToUpperInvariant() == "NULL")
                        skip.UnionWith(new[] { seg[j], seg[j + 1] });
                // The trigger fills the column only when it is NULL, so an explicit value is kept,
                // whereas SQL Server rejects one unless IDENTITY_INSERT is on; numbers follow the
                // rowid and ignore the seed and increment that were dropped above.
                extra.Add($"CREATE TRIGGER IF NOT EXISTS \"{table}_{col}_identity\" AFTER INSERT ON \"{table}\" FOR EACH ROW " +
                    $"WHEN NEW.\"{col}\" IS NULL BEGIN UPDATE \"{table}\" SET \"{col}\" = NEW.rowid WHERE rowid = NEW.rowid; END");
            }
            seg.Clear();
        }
        for (int i = 0; i < s.Count; i++)
        {
            var t = s[i];
            if (t.Kind == ' ') continue;
            if (t.Text == "(" && ++depth == 1) continue;
            if (t.Text == ")" && --depth == 0) { Column(); break; }
            if (depth == 0) table = Unquote(t);
            else if (depth == 1 && t.Text == ",") Column();
            else seg.Add(i);
        }
    }
}
