// Stands in for SQL Server: the TDS wire format (packets, tokens, typed values) that the stand-in reads and writes.
using System.Globalization;
using System.Numerics;
using System.Text;

namespace SqlServer;

enum Ty { TinyInt, SmallInt, Int, BigInt, Bit, Decimal, Money, DateTime, Float, NVarChar, VarBinary }

record Col(string Name, Ty Type, byte Prec = 0, byte Scale = 0);

class SqlError(int number, string message, byte cls = 16) : Exception(message)
{
    public int Number = number;
    public byte Class = cls;
}

static class Tds
{
    public static readonly DateTime Base = new(1900, 1, 1);
    public static readonly byte[] Collation = { 0x09, 0x04, 0xD0, 0x00, 0x34 };
    public static readonly CultureInfo Inv = CultureInfo.InvariantCulture;

    /// <summary>One whole message (all its packets), or null when the client has gone.</summary>
    public static (byte Type, byte Status, byte[] Data)? Read(Stream s)
    {
        var data = new MemoryStream();
        var h = new byte[8];
        byte status = 0;
        while (true)
        {
            if (!Fill(s, h)) return null;
            var body = new byte[(h[2] << 8 | h[3]) - 8];
            if (!Fill(s, body)) return null;
            data.Write(body);
            status |= h[1];
            if ((h[1] & 1) != 0) return (h[0], status, data.ToArray());
        }
    }

    public static bool Fill(Stream s, byte[] b)
    {
        for (int n = 0, r; n < b.Length; n += r)
            if ((r = s.Read(b, n, b.Length - n)) == 0) return false;
        return true;
    }

    /// <summary>The message cut into packets of at most packetSize bytes, headers included.</summary>
    public static IEnumerable<byte[]> Packets(byte type, byte[] data, int packetSize)
    {
        int id = 1, at = 0;
        do
        {
            int n = Math.Min(packetSize - 8, data.Length - at);
            var p = new byte[n + 8];
            p[0] = type;
            p[1] = (byte)(at + n == data.Length ? 1 : 0);
            p[2] = (byte)((n + 8) >> 8);
            p[3] = (byte)(n + 8);
            // Bytes 4 and 5 stay zero, whereas SQL Server puts the session's SPID in the header of
            // every packet it sends.
            p[6] = (byte)id++;
            Array.Copy(data, at, p, 8, n);
            at += n;
            yield return p;
        } while (at < data.Length);
    }

    /// <summary>MARS (option 4) as the client asks for it in its PRELOGIN.</summary>
    public static bool WantsMars(byte[] d)
    {
        for (int i = 0; d[i] != 0xFF; i += 5)
            if (d[i] == 4) return d[d[i + 1] << 8 | d[i + 2]] == 1;
        return false;
    }

    /// <summary>Version 15.0, no encryption (ENCRYPT_NOT_SUP), no instance, MARS as asked.</summary>
    public static byte[] PreloginReply(bool mars) => new byte[]
    {
        0, 0, 21, 0, 6, 1, 0, 27, 0, 1, 2, 0, 28, 0, 1, 4, 0, 29, 0, 1, 0xFF,
        15, 0, 0x07, 0xD0, 0, 0, 2, 0, (byte)(mars ? 1 : 0)
    };

    public static int DecLen(byte prec) => prec <= 9 ? 5 : prec <= 19 ? 9 : prec <= 28 ? 13 : 17;

    public static string Fmt(DateTime d) => d.ToString("yyyy-MM-dd HH:mm:ss.fff", Inv);

    public static decimal ToDecimal(object v) =>
        v is string s ? decimal.Parse(s, NumberStyles.Float, Inv) : Convert.ToDecimal(v, Inv);

    public static DateTime ToDateTime(object v) =>
        v is string s ? DateTime.Parse(s, Inv) : Base.AddDays(Convert.ToDouble(v, Inv));
}

/// <summary>The token stream of one reply.</summary>
class Tokens
{
    readonly MemoryStream ms = new();
    readonly BinaryWriter w;

    public Tokens() { w = new BinaryWriter(ms); }

    public byte[] ToArray() => ms.ToArray();

    void Uni(string s) => w.Write(Encoding.Unicode.GetBytes(s));
    void BStr(string s) { w.Write((byte)s.Length); Uni(s); }

    public void Done(byte token, ushort status, ushort curCmd, long count)
    {
        w.Write(token); w.Write(status); w.Write(curCmd); w.Write(count);
    }

    public void ReturnStatus(int value) { w.Write((byte)0x79); w.Write(value); }

    public void Error(int number, byte cls, string text)
    {
        // The server name, state and line number are fixed and the procedure name is empty,
        // whereas SQL Server reports the real ones.
        const string server = "127.0.0.1";
        w.Write((byte)0xAA);
        w.Write((ushort)(4 + 1 + 1 + 2 + text.Length * 2 + 1 + server.Length * 2 + 1 + 4));
        w.Write(number); w.Write((byte)1); w.Write(cls);
        w.Write((ushort)text.Length); Uni(text);
        BStr(server); BStr(""); w.Write(1);
    }

    public void EnvChange(byte type, string newValue, string oldValue)
    {
        w.Write((byte)0xE3); w.Write((ushort)(3 + (newValue.Length + oldValue.Length) * 2));
        w.Write(type); BStr(newValue); BStr(oldValue);
    }

    public void EnvChange(byte type, byte[] newValue, byte[] oldValue)
    {
        w.Write((byte)0xE3); w.Write((ushort)(3 + newValue.Length + oldValue.Length));
        w.Write(type); w.Write((byte)newValue.Length); w.Write(newValue); w.Write((byte)oldValue.Length); w.Write(oldValue);
    }

    public void LoginAck(uint tdsVersion)
    {
        const string name = "SQL stand-in";
        w.Write((byte)0xAD); w.Write((ushort)(1 + 4 + 1 + name.Length * 2 + 4)); w.Write((byte)1);
        w.Write(new[] { (byte)(tdsVersion >> 24), (byte)(tdsVersion >> 16), (byte)(tdsVersion >> 8), (byte)tdsVersion });
        BStr(name); w.Write(new byte[] { 15, 0, 0x07, 0xD0 });
    }

    public void ColMetadata(List<Col> cols)
    {
        w.Write((byte)0x81); w.Write((ushort)cols.Count);
        foreach (var c in cols)
        {
            // Every column gets user type 0 and is flagged nullable, whereas SQL Server sets these
            // flags from the column's definition, such as NOT NULL or identity.
            w.Write(0u); w.Write((ushort)1);
            switch (c.Type)
            {
                case Ty.TinyInt: w.Write((byte)0x26); w.Write((byte)1); break;
                case Ty.SmallInt: w.Write((byte)0x26); w.Write((byte)2); break;
                case Ty.Int: w.Write((byte)0x26); w.Write((byte)4); break;
                case Ty.BigInt: w.Write((byte)0x26); w.Write((byte)8); break;
                case Ty.Bit: w.Write((byte)0x68); w.Write((byte)1); break;
                case Ty.Decimal: w.Write((byte)0x6A); w.Write((byte)Tds.DecLen(c.Prec)); w.Write(c.Prec); w.Write(c.Scale); break;
                case Ty.Money: w.Write((byte)0x6E); w.Write((byte)8); break;
                case Ty.DateTime: w.Write((byte)0x6F); w.Write((byte)8); break;
                case Ty.Float: w.Write((byte)0x6D); w.Write((byte)8); break;
                // Text and binary columns are always described as nvarchar(max) and varbinary(max)
                // and sent in PLP chunks, whereas SQL Server reports the declared type and length.
                case Ty.NVarChar: w.Write((byte)0xE7); w.Write((ushort)0xFFFF); w.Write(Tds.Collation); break;
                case Ty.VarBinary: w.Write((byte)0xA5); w.Write((ushort)0xFFFF); break;
            }
            BStr(c.Name);
        }
    }

    public void Row(List<Col> cols, object[] values)
    {
        w.Write((byte)0xD1);
        for (int i = 0; i < cols.Count; i++)
        {
            var c = cols[i];
            var v = values[i];
            bool plp = c.Type is Ty.NVarChar or Ty.VarBinary;
            if (v == null || v is DBNull)
            {
                if (plp) w.Write(ulong.MaxValue); else w.Write((byte)0);
                continue;
            }
            switch (c.Type)
            {
                case Ty.TinyInt: w.Write((byte)1); w.Write((byte)Convert.ToInt64(v, Tds.Inv)); break;
                case Ty.SmallInt: w.Write((byte)2); w.Write((short)Convert.ToInt64(v, Tds.Inv)); break;
                case Ty.Int: w.Write((byte)4); w.Write((int)Convert.ToInt64(v, Tds.Inv)); break;
                case Ty.BigInt: w.Write((byte)8); w.Write(Convert.ToInt64(v, Tds.Inv)); break;
                case Ty.Bit: w.Write((byte)1); w.Write((byte)(Convert.ToInt64(v, Tds.Inv) != 0 ? 1 : 0)); break;
                case Ty.Decimal:
                    {
                        decimal d = Math.Round(Tds.ToDecimal(v), c.Scale);
                        var mag = new BigInteger(Math.Abs(d) * (decimal)Math.Pow(10, c.Scale)).ToByteArray();
                        int len = Tds.DecLen(c.Prec);
                        w.Write((byte)len); w.Write((byte)(d < 0 ? 0 : 1));
                        for (int k = 0; k < len - 1; k++) w.Write(k < mag.Length ? mag[k] : (byte)0);
                        break;
                    }
                case Ty.Money:
                    {
                        long m = (long)Math.Round(Tds.ToDecimal(v) * 10000);
                        w.Write((byte)8); w.Write((int)(m >> 32)); w.Write((uint)m);
                        break;
                    }
                case Ty.DateTime:
                    {
                        var t = Tds.ToDateTime(v);
                        w.Write((byte)8); w.Write((t.Date - Tds.Base).Days);
                        w.Write((uint)Math.Round(t.TimeOfDay.TotalMilliseconds * 0.3));
                        break;
                    }
                case Ty.Float: w.Write((byte)8); w.Write(Convert.ToDouble(v, Tds.Inv)); break;
                default:
                    {
                        var b = v as byte[] ?? (c.Type == Ty.NVarChar ? Encoding.Unicode : Encoding.UTF8)
                            .GetBytes(Convert.ToString(v, Tds.Inv));
                        w.Write((ulong)b.Length);
                        if (b.Length > 0) { w.Write((uint)b.Length); w.Write(b); }
                        w.Write(0u);
                        break;
                    }
            }
        }
    }
}

/// <summary>Reads a client message: ALL_HEADERS, strings, and the typed values of RPC parameters.</summary>
class Rd(byte[] b)
{
    public readonly byte[] B = b;
    public int P;

    public byte U8() => B[P++];
    public ushort U16() { P += 2; return BitConverter.ToUInt16(B, P - 2); }
    public int I32() { P += 4; return BitConverter.ToInt32(B, P - 4); }
    public uint U32() { P += 4; return BitConverter.ToUInt32(B, P - 4); }
    public ulong U64() { P += 8; return BitConverter.ToUInt64(B, P - 8); }
    public byte[] Bytes(int n) { P += n; return B[(P - n)..P]; }
    public string Uni(int chars) => Encoding.Unicode.GetString(Bytes(chars * 2));
    public string BStr() => Uni(U8());
    public void SkipHeaders() { int n = BitConverter.ToInt32(B, P); P += n; }

    static object Null => DBNull.Value;

    long Le(int n) { long v = 0; for (int i = n - 1; i >= 0; i--) v = v << 8 | B[P + i]; P += n; return v; }

    /// <summary>TYPE_INFO and value, as the SQLite value that is bound for it.</summary>
    public object Value()
    {
        byte t = U8();
        switch (t)
        {
            case 0x26: { U8(); int n = U8(); return n == 0 ? Null : n == 8 ? (long)U64() : n == 4 ? I32() : n == 2 ? (short)U16() : (long)U8(); }
            case 0x68: { U8(); int n = U8(); return n == 0 ? Null : (long)U8(); }
            case 0x6A: case 0x6C:
                {
                    U8(); U8(); byte scale = U8(); int n = U8();
                    if (n == 0) return Null;
                    bool positive = U8() == 1;
                    decimal d = (decimal)new BigInteger(Bytes(n - 1), isUnsigned: true) / (decimal)Math.Pow(10, scale);
                    // Decimal and numeric parameters are bound as double, so digits beyond a
                    // double's precision are lost, whereas SQL Server keeps the exact value;
                    // money, below, is handled the same way.
                    return (double)(positive ? d : -d);
                }
            case 0x6E: { U8(); int n = U8(); return n == 0 ? Null : (double)((n == 4 ? I32() : (long)I32() << 32 | U32()) / 10000m); }
            case 0x6F:
                {
                    U8(); int n = U8();
                    if (n == 0) return Null;
                    return Tds.Fmt(n == 4 ? Tds.Base.AddDays(U16()).AddMinutes(U16())
                        : Tds.Base.AddDays(I32()).AddMilliseconds(Math.Round(U32() / 0.3)));
                }
            case 0x6D: { U8(); int n = U8(); return n == 0 ? Null : n == 4 ? BitConverter.ToSingle(Bytes(4)) : BitConverter.ToDouble(Bytes(8)); }
            case 0xE7: case 0xEF: case 0xA7: case 0xAF:
                {
                    ushort max = U16(); P += 5;
                    var v = Var(max);
                    // The five collation bytes are skipped and single-byte text is read as Latin1,
                    // whereas SQL Server decodes it with the code page of the given collation.
                    return v == null ? Null : (t is 0xE7 or 0xEF ? Encoding.Unicode : Encoding.Latin1).GetString(v);
                }
            case 0xA5: case 0xAD: return (object)Var(U16()) ?? Null;
            case 0x28: return U8() == 0 ? Null : Tds.Fmt(DateTime.MinValue.AddDays(Le(3)));
            case 0x2A:
                {
                    byte scale = U8(); int n = U8();
                    if (n == 0) return Null;
                    long time = Le(n - 3);
                    return Tds.Fmt(DateTime.MinValue.AddDays(Le(3)).AddTicks(time * (long)Math.Pow(10, 7 - scale)));
                }
            case 0x24: { U8(); return U8() == 0 ? Null : new Guid(Bytes(16)).ToString(); }
            default: throw new SqlError(8016, $"The incoming parameter has an unsupported data type 0x{t:X2}.");
        }
    }

    byte[] Var(ushort max)
    {
        if (max != 0xFFFF)
        {
            ushort n = U16();
            return n == 0xFFFF ? null : Bytes(n);
        }
        if (U64() == ulong.MaxValue) return null;
        var ms = new MemoryStream();
        for (uint c; (c = U32()) != 0;) ms.Write(Bytes((int)c));
        return ms.ToArray();
    }
}
