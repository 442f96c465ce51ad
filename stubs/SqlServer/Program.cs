// A stand-in for SQL Server, for the tests and the example only: it accepts SqlClient connections
// on 127.0.0.1 (TDS 7.4, no TLS, any login) and runs each statement on an in-memory SQLite database
// through Microsoft.Data.Sqlite, so every result comes from SQLite. It knows only what SqlClient
// and LINQ to SQL use here: SQL batches, sp_executesql with int and string parameters (strings up
// to 4000 characters), transactions, and results of int and string columns.
// Usage: dotnet SqlServer.dll PORT [SCRIPT.sql ...]; each script runs once at start.
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using Microsoft.Data.Sqlite;

// One named in-memory database, shared by every connection while the first one stays open.
const string Database = "Data Source=sparrow;Mode=Memory;Cache=Shared;Foreign Keys=True";
var keeper = new SqliteConnection(Database);
keeper.Open();
foreach (var script in args.Skip(1))
{
    using var command = keeper.CreateCommand();
    command.CommandText = TdsSession.Rewrite(File.ReadAllText(script));
    command.ExecuteNonQuery();
}

var listener = new TcpListener(IPAddress.Loopback, int.Parse(args[0]));
listener.Start();
Console.WriteLine("listening on port " + args[0]);
while (true)
{
    var client = listener.AcceptTcpClient();
    new Thread(() => new TdsSession(client, new SqliteConnection(Database)).Serve()) { IsBackground = true }.Start();
}

class TdsSession
{
    const ushort DoneMore = 0x01, DoneError = 0x02, DoneCount = 0x10, SelectCommand = 0xC1;
    // SQL_Latin1_General_CP1_CI_AS
    static readonly byte[] Collation = { 0x09, 0x04, 0xD0, 0x00, 0x34 };
    static long transactions;

    readonly TcpClient client;
    readonly NetworkStream stream;
    readonly SqliteConnection db;
    readonly MemoryStream output = new MemoryStream();
    readonly BinaryWriter writer;
    long lastDone = -1;

    public TdsSession(TcpClient client, SqliteConnection db)
    {
        this.client = client;
        this.db = db;
        stream = client.GetStream();
        writer = new BinaryWriter(output, Encoding.Unicode);
    }

    /// <summary>
    /// Drops the [dbo]. prefix and moves each TOP (n) to a LIMIT n at the end of its SELECT.
    /// </summary>
    public static string Rewrite(string sql)
    {
        // Only these two forms are translated, and any other T-SQL reaches SQLite as written,
        // where SQL Server would run it natively.
        sql = sql.Replace("[dbo].", "");
        Match top;
        while ((top = Regex.Match(sql, @"\bTOP \((\d+)\)\s*", RegexOptions.IgnoreCase)).Success)
        {
            var rest = sql.Substring(top.Index + top.Length);
            int end = 0, depth = 0;
            for (; end < rest.Length; end++)
            {
                if (rest[end] == '(') depth++;
                else if (rest[end] == ')' && depth-- == 0) break;
                else if (rest[end] == ';' && depth == 0) break;
            }
            sql = sql.Substring(0, top.Index) + rest.Substring(0, end) + " LIMIT " + top.Groups[1].Value + " " + rest.Substring(end);
        }
        return sql;
    }

    public void Serve()
    {
        using (client)
        using (db)
        {
            db.Open();
            try
            {
                while (true)
                {
                    var (type, message) = Receive();
                    try
                    {
                        switch (type)
                        {
                            case 0x12: PreLogin(); break;
                            case 0x10: Login(); break;
                            case 0x01: Run(Encoding.Unicode.GetString(message[AllHeaders(message)..]), new List<SqliteParameter>(), false); break;
                            case 0x03: Rpc(message); break;
                            case 0x0E: Transaction(message); break;
                            // Any other message type is not carried out, unlike on SQL Server; it
                            // only gets a DONE token back.
                            default: Done(0xFD, 0x20, 0, 0); break;
                        }
                    }
                    catch (NotSupportedException e)
                    {
                        Error(e.Message);
                        Done(0xFD, DoneError, 0, 0);
                    }
                    Send();
                }
            }
            catch (EndOfStreamException) { }
            catch (IOException) { }
        }
    }

    (int, byte[]) Receive()
    {
        var message = new MemoryStream();
        var header = new byte[8];
        do
        {
            stream.ReadExactly(header);
            var body = new byte[(header[2] << 8 | header[3]) - 8];
            stream.ReadExactly(body);
            message.Write(body);
        }
        while ((header[1] & 0x01) == 0);
        return (header[0], message.ToArray());
    }

    void Send()
    {
        var data = output.ToArray();
        output.SetLength(0);
        lastDone = -1;
        byte packet = 1;
        for (var offset = 0; ; offset += 4088)
        {
            var length = Math.Min(4088, data.Length - offset);
            var last = offset + length >= data.Length;
            stream.Write(new byte[] { 0x04, (byte)(last ? 0x01 : 0x00), (byte)((length + 8) >> 8), (byte)(length + 8), 0, 0, packet++, 0 });
            stream.Write(data, offset, length);
            if (last) break;
        }
    }

    static int AllHeaders(byte[] message)
    {
        return BitConverter.ToInt32(message, 0);
    }

    void PreLogin()
    {
        // VERSION at offset 11 (6 bytes), ENCRYPTION at 17 (1 byte, NOT_SUP), terminator.
        writer.Write(new byte[] { 0x00, 0, 11, 0, 6, 0x01, 0, 17, 0, 1, 0xFF, 10, 50, 0, 0, 0, 0, 0x02 });
    }

    void Login()
    {
        // Nothing in the login message is read, so the requested database and user are ignored,
        // and the reply carries fixed values.
        EnvChange(7, Collation, new byte[0]);
        var program = Encoding.Unicode.GetBytes("stand-in");
        writer.Write((byte)0xAD);
        writer.Write((ushort)(1 + 4 + 1 + program.Length + 4));
        writer.Write(new byte[] { 0x01, 0x74, 0x00, 0x00, 0x04, (byte)(program.Length / 2) });
        writer.Write(program);
        writer.Write(new byte[] { 10, 50, 0, 0 });
        Done(0xFD, 0, 0, 0);
    }

    void Transaction(byte[] message)
    {
        var request = BitConverter.ToUInt16(message, AllHeaders(message));
        var descriptor = BitConverter.GetBytes(Interlocked.Increment(ref transactions));
        try
        {
            var begin = request == 5;
            // Only the begin and commit request codes are told apart, so any other request, such
            // as a savepoint, runs as ROLLBACK, where SQL Server acts on it.
            Execute(begin ? "BEGIN" : request == 7 ? "COMMIT" : "ROLLBACK");
            EnvChange((byte)(begin ? 8 : request == 7 ? 9 : 10), begin ? descriptor : new byte[0], begin ? new byte[0] : descriptor);
            Done(0xFD, 0, 0, 0);
        }
        catch (SqliteException e)
        {
            Error(e.Message);
            Done(0xFD, DoneError, 0, 0);
        }
    }

    void Execute(string sql)
    {
        using var command = db.CreateCommand();
        command.CommandText = sql;
        command.ExecuteNonQuery();
    }

    void Rpc(byte[] message)
    {
        var reader = new BinaryReader(new MemoryStream(message), Encoding.Unicode);
        reader.BaseStream.Position = AllHeaders(message);
        var nameLength = reader.ReadUInt16();
        var procedure = nameLength == 0xFFFF ? (reader.ReadUInt16() == 10 ? "sp_executesql" : "") : new string(reader.ReadChars(nameLength));
        reader.ReadUInt16();
        var values = new List<SqliteParameter>();
        while (reader.BaseStream.Position < message.Length)
        {
            var name = new string(reader.ReadChars(reader.ReadByte()));
            reader.ReadByte();
            values.Add(new SqliteParameter(name, ReadValue(reader) ?? DBNull.Value));
        }
        if (procedure != "sp_executesql")
        {
            Error("Only sp_executesql is served, not " + procedure);
            Done(0xFE, DoneError, 0, 0);
            return;
        }
        // @stmt, @params (the declarations, not needed by SQLite), then the values.
        Run((string)values[0].Value, values.Skip(2).ToList(), true);
    }

    static object ReadValue(BinaryReader reader)
    {
        var type = reader.ReadByte();
        if (type == 0x26)
        {
            reader.ReadByte();
            var size = reader.ReadByte();
            var bytes = reader.ReadBytes(size);
            return size == 0 ? null : size == 8 ? BitConverter.ToInt64(bytes) : size == 4 ? BitConverter.ToInt32(bytes) : size == 2 ? BitConverter.ToInt16(bytes) : bytes[0];
        }
        if (type != 0xE7 && type != 0xA7)
        {
            throw new NotSupportedException("parameter type 0x" + type.ToString("X2"));
        }
        var encoding = type == 0xE7 ? Encoding.Unicode : Encoding.Latin1;
        reader.ReadBytes(2 + 5);
        var length = reader.ReadUInt16();
        return length == 0xFFFF ? null : encoding.GetString(reader.ReadBytes(length));
    }

    void Run(string sql, List<SqliteParameter> parameters, bool rpc)
    {
        var status = (ushort)0;
        try
        {
            using var command = db.CreateCommand();
            command.CommandText = Rewrite(sql);
            command.Parameters.AddRange(parameters);
            using var reader = command.ExecuteReader();
            var results = 0;
            do
            {
                if (reader.FieldCount == 0)
                {
                    continue;
                }
                var rows = new List<object[]>();
                while (reader.Read())
                {
                    var row = new object[reader.FieldCount];
                    reader.GetValues(row);
                    rows.Add(row);
                }
                Rows(reader, rows);
                Done(rpc ? (byte)0xFF : (byte)0xFD, DoneMore | DoneCount, SelectCommand, rows.Count);
                results++;
            }
            while (reader.NextResult());
            if (results == 0)
            {
                Done(rpc ? (byte)0xFF : (byte)0xFD, DoneMore | DoneCount, 0, reader.RecordsAffected);
            }
        }
        catch (SqliteException e)
        {
            Error(e.Message);
            status = DoneError;
        }
        if (rpc)
        {
            Done(0xFE, status, 0, 0);
        }
        else if (status != 0 || lastDone < 0)
        {
            Done(0xFD, status, 0, 0);
        }
        else
        {
            // The last DONE of a response must not say that more follows.
            output.Position = lastDone;
            writer.Write((ushort)DoneCount);
            output.Position = output.Length;
        }
    }

    void Rows(SqliteDataReader reader, List<object[]> rows)
    {
        var integers = new bool[reader.FieldCount];
        writer.Write((byte)0x81);
        writer.Write((ushort)reader.FieldCount);
        for (var i = 0; i < reader.FieldCount; i++)
        {
            // Typed from the values; where all are null, from the declared type.
            var value = rows.Select(row => row[i]).FirstOrDefault(v => !(v is DBNull));
            // Types come from the returned values, not the table definition: a column is int when
            // its first non-null value is an integer and nvarchar otherwise, where SQL Server
            // sends the declared type, such as bigint, bit or datetime.
            integers[i] = value == null ? DeclaredInteger(reader, i) : value is long;
            writer.Write(0u);
            writer.Write((ushort)0x0001);
            if (integers[i])
            {
                writer.Write(new byte[] { 0x26, 4 });
            }
            else
            {
                writer.Write((byte)0xE7);
                writer.Write((ushort)8000);
                writer.Write(Collation);
            }
            BVarChar(reader.GetName(i));
        }
        foreach (var row in rows)
        {
            writer.Write((byte)0xD1);
            for (var i = 0; i < row.Length; i++)
            {
                if (row[i] is DBNull && integers[i])
                {
                    writer.Write((byte)0);
                }
                else if (row[i] is DBNull)
                {
                    writer.Write((ushort)0xFFFF);
                }
                else if (integers[i])
                {
                    writer.Write((byte)4);
                    writer.Write(Convert.ToInt32(row[i]));
                }
                else
                {
                    var text = Encoding.Unicode.GetBytes(Convert.ToString(row[i], System.Globalization.CultureInfo.InvariantCulture));
                    writer.Write((ushort)text.Length);
                    writer.Write(text);
                }
            }
        }
    }

    static bool DeclaredInteger(SqliteDataReader reader, int ordinal)
    {
        try
        {
            return reader.GetDataTypeName(ordinal).Contains("INT", StringComparison.OrdinalIgnoreCase);
        }
        catch (InvalidOperationException)
        {
            return false;
        }
    }

    void Done(byte token, ushort status, ushort command, long count)
    {
        writer.Write(token);
        lastDone = output.Position;
        writer.Write(status);
        writer.Write(command);
        writer.Write(count);
    }

    void EnvChange(byte type, byte[] newValue, byte[] oldValue)
    {
        writer.Write((byte)0xE3);
        writer.Write((ushort)(3 + newValue.Length + oldValue.Length));
        writer.Write(type);
        writer.Write((byte)newValue.Length);
        writer.Write(newValue);
        writer.Write((byte)oldValue.Length);
        writer.Write(oldValue);
    }

    void Error(string message)
    {
        var text = Encoding.Unicode.GetBytes(message);
        writer.Write((byte)0xAA);
        writer.Write((ushort)(4 + 1 + 1 + 2 + text.Length + 1 + 1 + 4));
        // Every error carries the same fixed number, state and class and no server or procedure
        // name, where SQL Server sends those of the actual error.
        writer.Write(50000);
        writer.Write(new byte[] { 1, 16 });
        writer.Write((ushort)message.Length);
        writer.Write(text);
        writer.Write(new byte[] { 0, 0 });
        writer.Write(0);
    }

    void BVarChar(string text)
    {
        writer.Write((byte)text.Length);
        writer.Write(Encoding.Unicode.GetBytes(text));
    }
}
