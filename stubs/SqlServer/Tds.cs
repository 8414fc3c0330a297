// Part of the SQL Server stand-in: reading and writing TDS values, RPC parameters and result columns.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Numerics;
using System.Text;

class TdsWriter
{
    // SQL_Latin1_General_CP1_CI_AS, SQL Server's default collation
    public static readonly byte[] Collation = { 0x09, 0x04, 0xD0, 0x00, 0x34 };
    readonly MemoryStream buffer = new MemoryStream();

    public int Length { get { return (int)buffer.Length; } }
    public byte[] ToArray() { return buffer.ToArray(); }
    public void Byte(byte b) { buffer.WriteByte(b); }
    public void Bytes(byte[] b) { buffer.Write(b, 0, b.Length); }
    public void UShort(ushort v) { Bytes(BitConverter.GetBytes(v)); }
    public void Int(int v) { Bytes(BitConverter.GetBytes(v)); }
    public void Long(long v) { Bytes(BitConverter.GetBytes(v)); }

    // TYPE_INFO of nvarchar(max), whose values go as Plp
    public void NVarCharMax()
    {
        Byte(0xE7);
        UShort(0xFFFF);
        Bytes(Collation);
    }

    public void BVarChar(string s)
    {
        Byte((byte)s.Length);
        Bytes(Encoding.Unicode.GetBytes(s));
    }

    // a (MAX) value: its length, then one chunk and the terminator
    public void Plp(byte[] b)
    {
        if (b == null)
        {
            Long(-1);
            return;
        }
        Long(b.Length);
        if (b.Length > 0)
        {
            Int(b.Length);
            Bytes(b);
        }
        Int(0);
    }
}

class TdsReader
{
    readonly byte[] data;
    public int Position;

    public TdsReader(byte[] data) { this.data = data; }

    public byte Byte() { return data[Position++]; }
    public ushort UShort() { Position += 2; return BitConverter.ToUInt16(data, Position - 2); }
    public int Int() { Position += 4; return BitConverter.ToInt32(data, Position - 4); }

    public byte[] Bytes(int n)
    {
        byte[] b = new byte[n];
        Array.Copy(data, Position, b, 0, n);
        Position += n;
        return b;
    }

    public string Unicode(int chars) { return Encoding.Unicode.GetString(Bytes(chars * 2)); }

    byte[] Plp()
    {
        long total = BitConverter.ToInt64(data, Position);
        Position += 8;
        if (total == -1) return null;
        MemoryStream value = new MemoryStream();
        for (int n = Int(); n != 0; n = Int()) value.Write(Bytes(n), 0, n);
        return value.ToArray();
    }

    // one RPC parameter: name, status, TYPE_INFO and value
    public Parameter Parameter()
    {
        Parameter p = new Parameter();
        p.Name = Unicode(Byte());
        p.Output = (Byte() & 0x01) != 0;
        int typeStart = Position;
        byte type = Byte();
        switch (type)
        {
            case 0x26: case 0x6F:
                Byte();
                break;
            case 0xE7: case 0xA7:
                UShort();
                Position += 5;
                break;
            case 0xF1:
                Byte();
                break;
        }
        p.TypeInfo = data.Skip(typeStart).Take(Position - typeStart).ToArray();
        p.Value = Value(type, p.TypeInfo);
        return p;
    }

    // the values the code sends: int, datetime, nvarchar, varchar and xml
    object Value(byte type, byte[] typeInfo)
    {
        byte[] b;
        switch (type)
        {
            case 0x26:
                int n = Byte();
                return n == 0 ? null : n == 4 ? Int() : (object)BitConverter.ToInt64(Bytes(8), 0);
            case 0x6F:
                n = Byte();
                if (n == 0) return null;
                return new DateTime(1900, 1, 1).AddDays(Int()).AddMilliseconds(Math.Round((uint)Int() / 0.3));
            case 0xE7: case 0xA7:
                b = BitConverter.ToUInt16(typeInfo, 1) == 0xFFFF ? Plp() : ReadShortValue();
                if (b == null) return null;
                return type == 0xE7 ? Encoding.Unicode.GetString(b) : Encoding.Latin1.GetString(b);
            case 0xF1:
                b = Plp();
                return b == null ? null : Encoding.Unicode.GetString(b).TrimStart('\uFEFF');
        }
        // An RPC parameter of any other TDS type, such as bit, decimal or uniqueidentifier, throws
        // here, and Run logs the exception and closes the connection. SQL Server accepts all of
        // these types.
        throw new InvalidDataException("TDS type " + type + " is not served");
    }

    byte[] ReadShortValue()
    {
        int n = UShort();
        return n == 0xFFFF ? null : Bytes(n);
    }
}

class Parameter
{
    public string Name;
    public bool Output;
    public byte[] TypeInfo;
    public object Value;

    // an OUTPUT parameter goes back in the type the client sent it in: an int of its size, else text
    public void WriteReturnValue(TdsWriter w)
    {
        w.Byte(0xAC); w.UShort(0); w.BVarChar(Name); w.Byte(1); w.Int(0); w.UShort(0);
        if (TypeInfo[0] == 0x26)
        {
            w.Bytes(TypeInfo);
            Column.WriteInt(w, TypeInfo[1], Value);
            return;
        }
        w.NVarCharMax();
        w.Plp(Value == null ? null : Encoding.Unicode.GetBytes(Convert.ToString(Value, CultureInfo.InvariantCulture)));
    }
}

// a result column in the TDS type that SqlClient reads back as the .NET type PostgreSQL gave
// (int, bigint, boolean, numeric, timestamp; text for the rest)
class Column
{
    readonly string name;
    readonly Type type;
    readonly int scale;

    public Column(string name, Type type, IEnumerable<object> values)
    {
        this.name = name;
        this.type = type;
        if (type == typeof(decimal))
        {
            // Precision is always 38, and the scale is the largest among this result's values: 1.5
            // and 2.25 give 2, and no rows give 0. SQL Server instead reports the column's
            // declared numeric(p,s).
            scale = values.OfType<decimal>().Select(d => (decimal.GetBits(d)[3] >> 16) & 0xFF).DefaultIfEmpty(0).Max();
        }
    }

    public void WriteMetadata(TdsWriter w)
    {
        w.Int(0); w.UShort(1);
        if (type == typeof(int) || type == typeof(long))
        {
            w.Byte(0x26); w.Byte((byte)(type == typeof(int) ? 4 : 8));
        }
        else if (type == typeof(bool)) { w.Byte(0x68); w.Byte(1); }
        else if (type == typeof(decimal)) { w.Byte(0x6A); w.Byte(17); w.Byte(38); w.Byte((byte)scale); }
        else if (type == typeof(DateTime)) { w.Byte(0x6F); w.Byte(8); }
        else { w.NVarCharMax(); }
        w.BVarChar(name);
    }

    public void WriteValue(TdsWriter w, object value)
    {
        if (value == DBNull.Value) value = null;
        if (type == typeof(int) || type == typeof(long))
        {
            WriteInt(w, type == typeof(int) ? 4 : 8, value);
        }
        else if (type == typeof(bool))
        {
            w.Byte((byte)(value == null ? 0 : 1));
            if (value != null) w.Byte((byte)((bool)value ? 1 : 0));
        }
        else if (type == typeof(decimal))
        {
            if (value == null) { w.Byte(0); return; }
            decimal d = (decimal)value;
            BigInteger units = new BigInteger(Math.Abs(d) * (decimal)BigInteger.Pow(10, scale));
            byte[] magnitude = new byte[16];
            units.ToByteArray(true).CopyTo(magnitude, 0);
            w.Byte(17); w.Byte((byte)(d < 0 ? 0 : 1)); w.Bytes(magnitude);
        }
        else if (type == typeof(DateTime))
        {
            if (value == null) { w.Byte(0); return; }
            DateTime t = (DateTime)value;
            w.Byte(8); w.Int((t.Date - new DateTime(1900, 1, 1)).Days); w.Int((int)Math.Round(t.TimeOfDay.TotalMilliseconds * 0.3));
        }
        else { w.Plp(value == null ? null : Encoding.Unicode.GetBytes(Convert.ToString(value, CultureInfo.InvariantCulture))); }
    }

    public static void WriteInt(TdsWriter w, int size, object value)
    {
        if (value == null) { w.Byte(0); return; }
        long v = Convert.ToInt64(value);
        w.Byte((byte)size);
        w.Bytes(BitConverter.GetBytes(v).Take(size).ToArray());
    }
}
