// Part of the SQL Server stand-in: one client connection, its TDS messages and the answers to them.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Text;
using Npgsql;

class Session
{
    // TDS token and message numbers
    const byte Reply = 0x04, ColMetadata = 0x81, Row = 0xD1, Done = 0xFD, DoneProc = 0xFE, DoneInProc = 0xFF,
        ReturnStatus = 0x79, Error = 0xAA, LoginAck = 0xAD, EnvChange = 0xE3;
    const ushort DoneMore = 0x01, DoneError = 0x02, DoneCount = 0x10, DoneAttn = 0x20, CmdSelect = 0xC1, CmdOther = 0xC3;

    readonly TcpClient client;
    readonly NetworkStream stream;
    readonly string pgConnectionString;
    NpgsqlConnection db;
    byte packetId;

    public Session(TcpClient client, string pgConnectionString)
    {
        this.client = client;
        stream = client.GetStream();
        this.pgConnectionString = pgConnectionString;
    }

    public void Run()
    {
        try
        {
            byte type;
            byte[] message;
            while (ReadMessage(out type, out message))
            {
                TdsWriter w = new TdsWriter();
                switch (type)
                {
                    case 0x12: Prelogin(w); break;
                    case 0x10: Login(w); break;
                    case 0x01: Batch(w, message); break;
                    case 0x03: Rpc(w, message); break;
                    case 0x06: WriteDone(w, Done, DoneAttn, 0, 0); break;
                    default: throw new InvalidDataException("TDS message type " + type + " is not served");
                }
                Send(w.ToArray());
            }
        }
        catch (Exception e) when (e is IOException || e is SocketException || e is ObjectDisposedException)
        {
        }
        catch (Exception e)
        {
            Console.Error.WriteLine(e);
        }
        finally
        {
            if (db != null) db.Dispose();
            client.Close();
        }
    }

    bool ReadMessage(out byte type, out byte[] message)
    {
        MemoryStream body = new MemoryStream();
        byte[] header = new byte[8];
        type = 0;
        while (true)
        {
            if (!ReadFully(header, 8))
            {
                message = null;
                return false;
            }
            type = header[0];
            int length = (header[2] << 8) | header[3];
            byte[] part = new byte[length - 8];
            if (!ReadFully(part, part.Length)) throw new IOException("connection closed within a packet");
            body.Write(part, 0, part.Length);
            if ((header[1] & 0x01) != 0) break;
        }
        message = body.ToArray();
        return true;
    }

    bool ReadFully(byte[] buffer, int count)
    {
        int read = 0;
        while (read < count)
        {
            int n = stream.Read(buffer, read, count - read);
            if (n == 0) return false;
            read += n;
        }
        return true;
    }

    void Send(byte[] payload)
    {
        const int maxData = 4096 - 8;
        int offset = 0;
        do
        {
            int n = Math.Min(maxData, payload.Length - offset);
            bool last = offset + n == payload.Length;
            byte[] header = { Reply, (byte)(last ? 1 : 0), (byte)((n + 8) >> 8), (byte)(n + 8), 0, 0, ++packetId, 0 };
            stream.Write(header, 0, 8);
            stream.Write(payload, offset, n);
            offset += n;
        } while (offset < payload.Length);
    }

    void Prelogin(TdsWriter w)
    {
        // options: VERSION, ENCRYPTION (not supported), INSTOPT, THREADID, MARS (off)
        byte[][] data = { new byte[] { 16, 0, 0, 0, 0, 0 }, new byte[] { 2 }, new byte[] { 0 }, new byte[4], new byte[] { 0 } };
        int offset = data.Length * 5 + 1;
        for (int i = 0; i < data.Length; i++)
        {
            w.Byte((byte)i);
            w.Byte((byte)(offset >> 8)); w.Byte((byte)offset);
            w.Byte(0); w.Byte((byte)data[i].Length);
            offset += data[i].Length;
        }
        w.Byte(0xFF);
        foreach (byte[] d in data) w.Bytes(d);
    }

    /// <summary>
    /// Any login succeeds here. The LOGIN7 message is never read, so the user name, password and
    /// requested database are ignored, and the session always works in the database of the
    /// PostgreSQL connection string. SQL Server, by contrast, checks the credentials and rejects a
    /// wrong password with error 18456.
    /// </summary>
    void Login(TdsWriter w)
    {
        db = new NpgsqlConnection(pgConnectionString);
        db.Open();
        TdsWriter ack = new TdsWriter();
        ack.Byte(1);
        ack.Bytes(new byte[] { 0x74, 0x00, 0x00, 0x04 });
        ack.BVarChar("Microsoft SQL Server");
        ack.Bytes(new byte[] { 16, 0, 0, 0 });
        w.Byte(LoginAck); w.UShort((ushort)ack.Length); w.Bytes(ack.ToArray());

        TdsWriter env = new TdsWriter();
        env.Byte(1); env.BVarChar(db.Database); env.BVarChar("");
        w.Byte(EnvChange); w.UShort((ushort)env.Length); w.Bytes(env.ToArray());
        env = new TdsWriter();
        env.Byte(7); env.Byte((byte)TdsWriter.Collation.Length); env.Bytes(TdsWriter.Collation); env.Byte(0);
        w.Byte(EnvChange); w.UShort((ushort)env.Length); w.Bytes(env.ToArray());
        WriteDone(w, Done, 0, 0, 0);
    }

    void Batch(TdsWriter w, byte[] message)
    {
        int start = BitConverter.ToInt32(message, 0);
        string sql = Encoding.Unicode.GetString(message, start, message.Length - start);
        try
        {
            Execute(w, Rewriter.Rewrite(sql, null), Done);
            WriteDone(w, Done, 0, 0, 0);
        }
        catch (PostgresException e)
        {
            WriteError(w, e.MessageText + (e.Detail != null ? " " + e.Detail : ""));
            WriteDone(w, Done, DoneError, 0, 0);
        }
    }

    void Rpc(TdsWriter w, byte[] message)
    {
        TdsReader r = new TdsReader(message);
        r.Position = BitConverter.ToInt32(message, 0);
        while (r.Position < message.Length)
        {
            int nameLength = r.UShort();
            string procedure = nameLength == 0xFFFF ? "#" + r.UShort() : r.Unicode(nameLength);
            r.UShort();
            List<Parameter> parameters = new List<Parameter>();
            while (r.Position < message.Length && message[r.Position] != 0xFF && message[r.Position] != 0x80)
            {
                parameters.Add(r.Parameter());
            }
            if (r.Position < message.Length) r.Position++;
            try
            {
                if (procedure == "#10" || procedure.EndsWith("sp_executesql", StringComparison.OrdinalIgnoreCase))
                {
                    Execute(w, Rewriter.Rewrite((string)parameters[0].Value, parameters.Skip(2).ToList()), DoneInProc);
                }
                else
                {
                    CallProcedure(w, procedure, parameters);
                }
                // The return status is always 0 here, whereas SQL Server sends the value of the
                // procedure's RETURN statement.
                w.Byte(ReturnStatus); w.Int(0);
                foreach (Parameter p in parameters.Where(p => p.Output)) p.WriteReturnValue(w);
                WriteDone(w, DoneProc, r.Position < message.Length ? DoneMore : (ushort)0, 0, 0);
            }
            catch (PostgresException e)
            {
                WriteError(w, e.MessageText + (e.Detail != null ? " " + e.Detail : ""));
                WriteDone(w, DoneProc, DoneError, 0, 0);
                return;
            }
        }
    }

    // A stored procedure is a PostgreSQL function of the same name, called with the parameters by name
    // (lower case, as PostgreSQL keeps the names of a function created without quotes)
    void CallProcedure(TdsWriter w, string procedure, List<Parameter> parameters)
    {
        string name = procedure.Split('.').Last().Trim('[', ']');
        string returns;
        using (NpgsqlCommand look = new NpgsqlCommand("select prorettype::regtype::text from pg_proc where proname = lower(@name) limit 1", db))
        {
            look.Parameters.AddWithValue("name", name);
            returns = (string)look.ExecuteScalar();
        }
        if (returns == null)
        {
            throw new PostgresException("Could not find stored procedure '" + name + "'.", "ERROR", "ERROR", "42883");
        }
        string call = name + "(" + string.Join(", ", parameters.Where(p => !p.Output).Select(p => "\"" + p.Name.TrimStart('@').ToLowerInvariant() + "\" => " + Rewriter.Literal(p.Value))) + ")";
        if (returns == "void")
        {
            Execute(w, "select " + call, DoneInProc, false);
        }
        else if (returns == "rowcount")
        {
            using (NpgsqlCommand command = new NpgsqlCommand("select " + call, db))
            {
                WriteDone(w, DoneInProc, DoneMore | DoneCount, CmdOther, Convert.ToInt64(command.ExecuteScalar()));
            }
        }
        else if (parameters.Any(p => p.Output))
        {
            using (NpgsqlCommand command = new NpgsqlCommand("select * from " + call, db))
            using (NpgsqlDataReader reader = command.ExecuteReader())
            {
                if (reader.Read())
                {
                    foreach (Parameter p in parameters.Where(p => p.Output))
                    {
                        int i = reader.GetOrdinal(p.Name.TrimStart('@'));
                        p.Value = reader.IsDBNull(i) ? null : reader.GetValue(i);
                    }
                }
            }
        }
        else
        {
            Execute(w, "select * from " + call, DoneInProc);
        }
    }

    void Execute(TdsWriter w, string sql, byte doneToken, bool sendResults = true)
    {
        using (NpgsqlCommand command = new NpgsqlCommand(sql, db))
        using (NpgsqlDataReader reader = command.ExecuteReader())
        {
            do
            {
                if (reader.FieldCount > 0 && sendResults)
                {
                    WriteDone(w, doneToken, DoneMore | DoneCount, CmdSelect, WriteResult(w, reader));
                }
            } while (reader.NextResult());
            if (reader.RecordsAffected >= 0)
            {
                WriteDone(w, doneToken, DoneMore | DoneCount, CmdOther, reader.RecordsAffected);
            }
        }
    }

    static int WriteResult(TdsWriter w, NpgsqlDataReader reader)
    {
        List<object[]> rows = new List<object[]>();
        while (reader.Read())
        {
            object[] row = new object[reader.FieldCount];
            reader.GetValues(row);
            rows.Add(row);
        }
        Column[] columns = new Column[reader.FieldCount];
        for (int i = 0; i < columns.Length; i++)
        {
            columns[i] = new Column(reader.GetName(i), reader.GetFieldType(i), rows.Select(row => row[i]));
        }
        w.Byte(ColMetadata); w.UShort((ushort)columns.Length);
        foreach (Column c in columns) c.WriteMetadata(w);
        foreach (object[] row in rows)
        {
            w.Byte(Row);
            for (int i = 0; i < columns.Length; i++) columns[i].WriteValue(w, row[i]);
        }
        return rows.Count;
    }

    static void WriteDone(TdsWriter w, byte token, ushort status, ushort command, long rows)
    {
        w.Byte(token); w.UShort(status); w.UShort(command); w.Long(rows);
    }

    static void WriteError(TdsWriter w, string text)
    {
        TdsWriter e = new TdsWriter();
        e.Int(50000); e.Byte(1); e.Byte(16);
        e.UShort((ushort)text.Length); e.Bytes(Encoding.Unicode.GetBytes(text));
        e.BVarChar("SqlServerStandIn"); e.BVarChar(""); e.Int(1);
        w.Byte(Error); w.UShort((ushort)e.Length); w.Bytes(e.ToArray());
    }
}
