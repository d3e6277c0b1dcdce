// Stand-in for SQL Server: TDS data types, and the reader and writer of message bodies.
using System.Numerics;
using System.Text;

namespace SqlServerStandIn;

public sealed class TdsReader
{
    readonly byte[] data;
    int pos;

    public TdsReader(byte[] data) { this.data = data; }

    public bool AtEnd => pos >= data.Length;
    public void Skip(long n) => pos += (int)n;
    public byte Byte() => data[pos++];
    public ushort UInt16() { ushort v = BitConverter.ToUInt16(data, pos); pos += 2; return v; }
    public uint UInt32() { uint v = BitConverter.ToUInt32(data, pos); pos += 4; return v; }
    public ulong UInt64() { ulong v = BitConverter.ToUInt64(data, pos); pos += 8; return v; }
    public byte[] Bytes(int n) { var b = new byte[n]; Array.Copy(data, pos, b, 0, n); pos += n; return b; }
    public string UnicodeString(int chars) => Encoding.Unicode.GetString(Bytes(chars * 2));
}

/// <summary>A TDS TYPE_INFO: the type byte and its length, precision and scale. The types here are
/// those of the parameters that SqlClient sends for the library's and the membership provider's
/// values (NumericN for decimal) and of the result columns that the schema returns (DecimalN).</summary>
public sealed class TdsType
{
    public const byte IntN = 0x26, FltN = 0x6d, DateTimeN = 0x6f, BitN = 0x68, Guid = 0x24,
        DecimalN = 0x6a, NumericN = 0x6c, NVarChar = 0xe7, VarBinary = 0xa5;
    static readonly byte[] Collation = { 0x09, 0x04, 0xd0, 0x00, 0x34 };
    static readonly DateTime Epoch1900 = new DateTime(1900, 1, 1);

    public byte Type;
    public int Length;
    public byte Precision, Scale;

    public static TdsType Int => new TdsType { Type = IntN, Length = 4 };
    public static TdsType BigInt => new TdsType { Type = IntN, Length = 8 };
    public static TdsType Float => new TdsType { Type = FltN, Length = 8 };
    public static TdsType DateTime => new TdsType { Type = DateTimeN, Length = 8 };
    public static TdsType Bit => new TdsType { Type = BitN, Length = 1 };
    public static TdsType UniqueIdentifier => new TdsType { Type = Guid, Length = 16 };
    public static TdsType String => new TdsType { Type = NVarChar, Length = 0xffff };
    public static TdsType Bytes => new TdsType { Type = VarBinary, Length = 0xffff };
    /// <summary>
    /// Every decimal column is reported with precision 38 and scale at most 28, whatever precision
    /// the MariaDB column has; SQL Server reports the column's declared precision.
    /// </summary>
    public static TdsType Decimal(int scale) => new TdsType { Type = DecimalN, Length = 17, Precision = 38, Scale = (byte)Math.Min(scale, 28) };

    bool IsUShortLength => Type == NVarChar || Type == VarBinary;
    bool HasPrecision => Type == DecimalN || Type == NumericN;

    public static TdsType Read(TdsReader r)
    {
        var t = new TdsType { Type = r.Byte() };
        t.Length = t.IsUShortLength ? r.UInt16() : r.Byte();
        if (t.HasPrecision) { t.Precision = r.Byte(); t.Scale = r.Byte(); }
        if (t.Type == NVarChar) r.Skip(5);
        return t;
    }

    public object ReadValue(TdsReader r)
    {
        byte[] raw;
        if (IsUShortLength && Length == 0xffff) raw = ReadPlp(r);
        else if (IsUShortLength) { int n = r.UInt16(); raw = n == 0xffff ? null : r.Bytes(n); }
        else { int n = r.Byte(); raw = n == 0 ? null : r.Bytes(n); }
        if (raw == null) return DBNull.Value;
        switch (Type)
        {
            // Only 4- and 8-byte IntN values are read; SQL Server also accepts 1- and 2-byte
            // tinyint and smallint parameters.
            case IntN: return raw.Length == 4 ? BitConverter.ToInt32(raw) : (object)BitConverter.ToInt64(raw);
            case FltN: return BitConverter.ToDouble(raw);
            case BitN: return raw[0] != 0;
            case Guid: return new System.Guid(raw);
            case NumericN:
                var magnitude = new BigInteger(raw.AsSpan(1), isUnsigned: true);
                decimal d = (decimal)magnitude / (decimal)BigInteger.Pow(10, Scale);
                return raw[0] == 1 ? d : -d;
            case DateTimeN:
                return Epoch1900.AddDays(BitConverter.ToInt32(raw)).AddMilliseconds(Math.Round(BitConverter.ToUInt32(raw, 4) * 10 / 3.0));
            case NVarChar: return Encoding.Unicode.GetString(raw);
            default: return raw;
        }
    }

    static byte[] ReadPlp(TdsReader r)
    {
        if (r.UInt64() == ulong.MaxValue) return null;
        var all = new MemoryStream();
        for (uint n = r.UInt32(); n != 0; n = r.UInt32()) all.Write(r.Bytes((int)n));
        return all.ToArray();
    }

    public void WriteInfo(TdsReply w)
    {
        w.Bytes(Type);
        if (IsUShortLength) w.UInt16((ushort)Length);
        else w.Bytes((byte)Length);
        if (HasPrecision) w.Bytes(Precision, Scale);
        if (Type == NVarChar) w.Bytes(Collation);
    }

    /// <summary>Writes a value in this type's form: a result column's (PLP for strings and bytes) or
    /// an output parameter's.</summary>
    public void WriteValue(TdsReply w, object value)
    {
        bool isNull = value == null || value is DBNull;
        switch (Type)
        {
            case NVarChar:
            case VarBinary:
                // Strings and bytes are always sent as max-length PLP values, while SQL Server
                // uses the column's declared length and sends shorter types without PLP chunks.
                byte[] data = isNull ? null : Type == VarBinary ? (byte[])value : Encoding.Unicode.GetBytes(Convert.ToString(value, System.Globalization.CultureInfo.InvariantCulture));
                if (isNull) { w.UInt64(ulong.MaxValue); return; }
                w.UInt64((ulong)data.Length);
                if (data.Length > 0) { w.UInt32((uint)data.Length); w.Bytes(data); }
                w.UInt32(0);
                return;
        }
        if (isNull) { w.Bytes(0); return; }
        w.Bytes((byte)Length);
        switch (Type)
        {
            case IntN:
                long n = Convert.ToInt64(value);
                w.Bytes(BitConverter.GetBytes(n).AsSpan(0, Length).ToArray());
                return;
            case FltN: w.Bytes(BitConverter.GetBytes(Convert.ToDouble(value))); return;
            case BitN: w.Bytes(Convert.ToBoolean(value) ? (byte)1 : (byte)0); return;
            case Guid: w.Bytes((value is System.Guid g ? g : System.Guid.Parse(value.ToString())).ToByteArray()); return;
            case DateTimeN:
                var dt = Convert.ToDateTime(value);
                w.UInt32((uint)(dt.Date - Epoch1900).Days);
                w.UInt32((uint)Math.Min(Math.Round(dt.TimeOfDay.Ticks * 3 / 100000.0), 25919999));
                return;
            case DecimalN:
                decimal dec = Math.Round(Convert.ToDecimal(value), Scale);
                int[] bits = decimal.GetBits(dec);
                var mantissa = ((BigInteger)(uint)bits[2] << 64) | ((BigInteger)(uint)bits[1] << 32) | (uint)bits[0];
                var scaled = mantissa * BigInteger.Pow(10, Scale - ((bits[3] >> 16) & 0xff));
                w.Bytes(dec < 0 ? (byte)0 : (byte)1);
                var mag = new byte[16];
                scaled.ToByteArray(isUnsigned: true).CopyTo(mag, 0);
                w.Bytes(mag);
                return;
            // NumericN is read but not written, so a decimal output parameter that SqlClient sends
            // as NumericN throws here, where SQL Server returns it.
            default: throw new NotSupportedException("type 0x" + Type.ToString("x2") + " is not written");
        }
    }
}

/// <summary>A reply message being built: tokens in TDS byte order.</summary>
public sealed class TdsReply
{
    readonly MemoryStream ms = new MemoryStream();

    public void Bytes(params byte[] b) => ms.Write(b);
    public void UInt16(ushort v) => ms.Write(BitConverter.GetBytes(v));
    public void UInt32(uint v) => ms.Write(BitConverter.GetBytes(v));
    public void UInt64(ulong v) => ms.Write(BitConverter.GetBytes(v));
    public void Name(string s) { Bytes((byte)s.Length); Bytes(Encoding.Unicode.GetBytes(s)); }
    public void UsString(string s) { UInt16((ushort)s.Length); Bytes(Encoding.Unicode.GetBytes(s)); }
    public byte[] ToArray() => ms.ToArray();

    public static byte[] Done(byte token, ushort status, ushort command, ulong count)
    {
        var r = new TdsReply();
        r.Bytes(token);
        r.UInt16(status);
        r.UInt16(command);
        r.UInt64(count);
        return r.ToArray();
    }

    public void ColumnMetadata(IList<(string Name, TdsType Type)> columns)
    {
        Bytes(0x81);
        UInt16((ushort)columns.Count);
        foreach (var c in columns)
        {
            UInt32(0);
            Bytes(0x09, 0x00);
            c.Type.WriteInfo(this);
            Name(c.Name);
        }
    }

    public void Error(int number, string message, string procedure)
    {
        var body = new TdsReply();
        body.UInt32((uint)number);
        body.Bytes(1, 16);
        body.UsString(message);
        body.Name("dorrevex");
        body.Name(procedure ?? "");
        body.UInt32(1);
        byte[] b = body.ToArray();
        Bytes(0xaa);
        UInt16((ushort)b.Length);
        Bytes(b);
    }

    public void ReturnStatus(int status) { Bytes(0x79); UInt32((uint)status); }

    public void ReturnValue(int ordinal, CallParameter p, object value)
    {
        Bytes(0xac);
        UInt16((ushort)ordinal);
        Name("@" + p.Name);
        Bytes(0x01);
        UInt32(0);
        Bytes(0x09, 0x00);
        p.Type.WriteInfo(this);
        p.Type.WriteValue(this, value);
    }
}
