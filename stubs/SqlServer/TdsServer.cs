// Stand-in for SQL Server (not the real server): speaks as much TDS 7.4 as System.Data.SqlClient
// needs without encryption (pre-login, any login, SQL batches, sp_executesql RPCs, result sets,
// row counts and errors) and hands every statement to Database, which keeps the data in SQLite.
using System.Net;
using System.Net.Sockets;
using System.Text;

namespace SqlServerStandIn;

/// <summary>
/// Accepts connections on the loopback address and serves each one on its own background thread.
/// Every client message is rebuilt from its packets and answered with a token stream built by
/// TokenWriter. That reply is split into packets of at most 4096 bytes. RPC payloads are parsed by
/// RpcReader. Batches and sp_executesql calls all go to the single Database, so data written on one
/// connection is visible on every other.
/// </summary>
public sealed class TdsServer : IDisposable
{
    private const int PacketSize = 4096;
    private readonly TcpListener _listener;
    private readonly Database _database = new();

    public TdsServer(int port = 0)
    {
        _listener = new TcpListener(IPAddress.Loopback, port);
        _listener.Start();
        Port = ((IPEndPoint)_listener.LocalEndpoint).Port;
        new Thread(AcceptLoop) { IsBackground = true }.Start();
    }

    public int Port { get; }

    public string ConnectionString => $"Server=127.0.0.1,{Port};User ID=sa;Password=stand-in;Encrypt=False;Pooling=False";

    public void Dispose()
    {
        _listener.Stop();
        _database.Dispose();
    }

    private void AcceptLoop()
    {
        while (true)
        {
            TcpClient client;
            try { client = _listener.AcceptTcpClient(); }
            catch (Exception) { return; }
            new Thread(() => Serve(client)) { IsBackground = true }.Start();
        }
    }

    private void Serve(TcpClient client)
    {
        using (client)
        {
            var stream = client.GetStream();
            try
            {
                while (ReadMessage(stream, out byte type, out byte[] payload))
                {
                    var response = new TokenWriter();
                    switch (type)
                    {
                        case 0x12: WritePreLogin(response); break;
                        case 0x10: WriteLoginAck(response); break;
                        case 0x01: WriteResults(response, _database.Run(BatchText(payload), new()), false); break;
                        case 0x03: RunRpc(response, payload); break;
                        case 0x06: response.Done(0x20, 0, false, 0); break;
                        default: return;
                    }
                    Send(stream, response.ToArray());
                }
            }
            catch (IOException) { }
            catch (ObjectDisposedException) { }
        }
    }

    private static bool ReadMessage(Stream stream, out byte type, out byte[] payload)
    {
        var message = new MemoryStream();
        var header = new byte[8];
        type = 0;
        while (true)
        {
            if (!ReadExactly(stream, header)) { payload = Array.Empty<byte>(); return false; }
            type = header[0];
            var body = new byte[((header[2] << 8) | header[3]) - 8];
            if (!ReadExactly(stream, body)) { payload = Array.Empty<byte>(); return false; }
            message.Write(body);
            if ((header[1] & 0x01) != 0) break;
        }
        payload = message.ToArray();
        return true;
    }

    private static bool ReadExactly(Stream stream, byte[] buffer)
    {
        int read = 0;
        while (read < buffer.Length)
        {
            int n = stream.Read(buffer, read, buffer.Length - read);
            if (n == 0) return false;
            read += n;
        }
        return true;
    }

    private static void Send(Stream stream, byte[] payload)
    {
        byte packetId = 1;
        int offset = 0;
        do
        {
            int size = Math.Min(PacketSize - 8, payload.Length - offset);
            bool last = offset + size >= payload.Length;
            var packet = new byte[size + 8];
            packet[0] = 0x04;
            packet[1] = (byte)(last ? 0x01 : 0x00);
            packet[2] = (byte)((size + 8) >> 8);
            packet[3] = (byte)(size + 8);
            packet[6] = packetId++;
            Array.Copy(payload, offset, packet, 8, size);
            stream.Write(packet);
            offset += size;
        } while (offset < payload.Length);
        stream.Flush();
    }

    /// <summary>
    /// Answers VERSION, ENCRYPTION (not supported, so nothing is encrypted), INSTOPT (matched),
    /// THREADID and MARS (off).
    /// </summary>
    private static void WritePreLogin(TokenWriter w)
    {
        byte[][] options = { new byte[] { 16, 0, 0, 0, 0, 0 }, new byte[] { 0x02 }, new byte[] { 0x00 }, new byte[4], new byte[] { 0x00 } };
        int offset = options.Length * 5 + 1;
        for (int i = 0; i < options.Length; i++)
        {
            w.Byte((byte)i);
            w.Byte((byte)(offset >> 8)); w.Byte((byte)offset);
            w.Byte(0); w.Byte((byte)options[i].Length);
            offset += options[i].Length;
        }
        w.Byte(0xFF);
        foreach (var option in options) w.Bytes(option);
    }

    private static void WriteLoginAck(TokenWriter w)
    {
        w.EnvChange(1, "master", "master");
        w.Byte(0xE3); w.UShort(8); w.Byte(7); w.Byte(5); w.Bytes(TokenWriter.Collation); w.Byte(0);
        var name = Encoding.Unicode.GetBytes("SqlServerStandIn");
        w.Byte(0xAD); w.UShort((ushort)(1 + 4 + 1 + name.Length + 4));
        w.Byte(1); w.Bytes(new byte[] { 0x74, 0x00, 0x00, 0x04 });
        w.Byte((byte)(name.Length / 2)); w.Bytes(name);
        w.Bytes(new byte[] { 16, 0, 0, 0 });
        w.EnvChange(4, PacketSize.ToString(), PacketSize.ToString());
        w.Done(0, 0, false, 0);
    }

    /// <summary>
    /// The packet starts with ALL_HEADERS, whose first DWORD is its own length; the SQL text
    /// follows in UTF-16.
    /// </summary>
    private static string BatchText(byte[] payload)
    {
        int headers = BitConverter.ToInt32(payload, 0);
        return Encoding.Unicode.GetString(payload, headers, payload.Length - headers);
    }

    private void RunRpc(TokenWriter w, byte[] payload)
    {
        var reader = new RpcReader(payload, BitConverter.ToInt32(payload, 0));
        string procedure = reader.ProcedureName();
        reader.UShort();
        var values = new List<(string Name, object? Value)>();
        while (!reader.AtEnd) values.Add(reader.Parameter());
        List<Result> results;
        // Only sp_executesql is run. Any other procedure name gets the not-found error, whereas
        // SQL Server runs any stored procedure that exists.
        if (!procedure.Equals("sp_executesql", StringComparison.OrdinalIgnoreCase) || values.Count == 0)
            results = new() { Result.Failure($"Could not find stored procedure '{procedure}'.") };
        else if (reader.NotSupplied.Count > 0)
            results = new() { Result.Failure($"The parameterized query expects the parameter '{reader.NotSupplied[0]}', which was not supplied.") };
        else
            results = _database.Run((string)values[0].Value!, values.Skip(2).ToList());
        WriteResults(w, results, true);
        w.Byte(0x79); w.Int(0);
        w.Byte(0xFE); w.UShort((ushort)(results.Any(r => r.Error != null) ? 0x02 : 0x00)); w.UShort(0); w.Long(0);
    }

    private static void WriteResults(TokenWriter w, List<Result> results, bool inProc)
    {
        if (results.Count == 0 && !inProc) w.Done(0, 0, false, 0);
        for (int i = 0; i < results.Count; i++)
        {
            var result = results[i];
            ushort more = (ushort)(inProc || i < results.Count - 1 ? 0x01 : 0x00);
            if (result.Error != null)
            {
                w.Error(result.Error);
                w.Done((ushort)(more | 0x02), 0, inProc, 0);
                continue;
            }
            if (result.Columns != null)
            {
                w.ColumnMetadata(result.Columns);
                foreach (var row in result.Rows) w.Row(result.Columns, row);
            }
            w.Done((ushort)(more | (result.Count >= 0 ? 0x10 : 0x00)), Math.Max(result.Count, 0), inProc, result.Command);
        }
    }
}

/// <summary>
/// Reads the procedure and parameters of an RPC request: the parameter types System.Data.SqlClient
/// sends for AddWithValue values.
/// </summary>
internal sealed class RpcReader
{
    private readonly byte[] _data;
    private int _pos;

    public RpcReader(byte[] data, int start) { _data = data; _pos = start; }

    /// <summary>Parameters sent with the default-value flag: a null value in SqlClient.</summary>
    public readonly List<string> NotSupplied = new();

    public bool AtEnd => _pos >= _data.Length || _data[_pos] == 0xFF || _data[_pos] == 0x80;

    public ushort UShort() { var v = BitConverter.ToUInt16(_data, _pos); _pos += 2; return v; }
    private byte Byte() => _data[_pos++];
    private byte[] Take(int count) { var v = _data.AsSpan(_pos, count).ToArray(); _pos += count; return v; }
    private string Unicode(int chars) => Encoding.Unicode.GetString(Take(chars * 2));

    public string ProcedureName()
    {
        int length = UShort();
        if (length != 0xFFFF) return Unicode(length);
        return UShort() == 10 ? "sp_executesql" : "unknown";
    }

    public (string, object?) Parameter()
    {
        string name = Unicode(Byte());
        if ((Byte() & 0x02) != 0) NotSupplied.Add(name);
        byte type = Byte();
        switch (type)
        {
            case 0x26:
                {
                    Byte();
                    int length = Byte();
                    var bytes = Take(length);
                    return (name, length switch { 0 => null, 1 => (long)bytes[0], 2 => (long)BitConverter.ToInt16(bytes), 4 => (long)BitConverter.ToInt32(bytes), _ => BitConverter.ToInt64(bytes) });
                }
            case 0x68:
                {
                    Byte();
                    int length = Byte();
                    return (name, length == 0 ? null : (long)Take(1)[0]);
                }
            case 0x6D:
                {
                    Byte();
                    int length = Byte();
                    var bytes = Take(length);
                    return (name, length switch { 0 => null, 4 => (double)BitConverter.ToSingle(bytes), _ => BitConverter.ToDouble(bytes) });
                }
            case 0x6A:
            case 0x6C:
                {
                    Byte();
                    Byte();
                    int scale = Byte();
                    int length = Byte();
                    if (length == 0) return (name, null);
                    bool positive = Byte() == 1;
                    var magnitude = new System.Numerics.BigInteger(Take(length - 1), isUnsigned: true);
                    // Decimal and numeric parameters are turned into double here, so digits beyond
                    // double precision are lost. SQL Server keeps them exactly.
                    double value = (double)magnitude / Math.Pow(10, scale);
                    return (name, positive ? value : -value);
                }
            case 0x6F:
                {
                    Byte();
                    int length = Byte();
                    if (length == 0) return (name, null);
                    var bytes = Take(length);
                    var value = length == 4
                        ? new DateTime(1900, 1, 1).AddDays(BitConverter.ToUInt16(bytes, 0)).AddMinutes(BitConverter.ToUInt16(bytes, 2))
                        : new DateTime(1900, 1, 1).AddDays(BitConverter.ToInt32(bytes, 0)).AddMilliseconds(Math.Round(BitConverter.ToUInt32(bytes, 4) / 0.3));
                    return (name, Values.DateText(value));
                }
            case 0x24:
                {
                    Byte();
                    int length = Byte();
                    return (name, length == 0 ? null : new Guid(Take(16)).ToString());
                }
            case 0xE7:
            case 0xEF:
            case 0xA7:
            case 0xAF:
                {
                    int max = UShort();
                    Take(5);
                    var bytes = max == 0xFFFF ? Plp() : Short();
                    if (bytes == null) return (name, null);
                    return (name, type is 0xE7 or 0xEF ? Encoding.Unicode.GetString(bytes) : Encoding.Latin1.GetString(bytes));
                }
            case 0xA5:
            case 0xAD:
                {
                    int max = UShort();
                    return (name, max == 0xFFFF ? Plp() : Short());
                }
            case 0x63:
            case 0x23:
                {
                    _pos += 4;
                    Take(5);
                    int length = BitConverter.ToInt32(_data, _pos);
                    _pos += 4;
                    if (length < 0) return (name, null);
                    var bytes = Take(length);
                    return (name, type == 0x63 ? Encoding.Unicode.GetString(bytes) : Encoding.Latin1.GetString(bytes));
                }
            default:
                // Other parameter types end here in NotSupportedException, for example datetime2
                // (0x2A) or date, though SQL Server accepts them.
                throw new NotSupportedException($"parameter type 0x{type:x2}");
        }
    }

    private byte[]? Short()
    {
        int length = UShort();
        return length == 0xFFFF ? null : Take(length);
    }

    private byte[]? Plp()
    {
        ulong total = BitConverter.ToUInt64(_data, _pos);
        _pos += 8;
        if (total == ulong.MaxValue) return null;
        var data = new MemoryStream();
        int chunk;
        while ((chunk = BitConverter.ToInt32(_data, _pos)) != 0)
        {
            _pos += 4;
            data.Write(Take(chunk));
        }
        _pos += 4;
        return data.ToArray();
    }
}

/// <summary>
/// Builds a TDS token stream: login acknowledgement, column metadata, rows, row counts and errors.
/// </summary>
internal sealed class TokenWriter
{
    private readonly MemoryStream _stream = new();

    public byte[] ToArray() => _stream.ToArray();
    public void Byte(byte value) => _stream.WriteByte(value);
    public void Bytes(byte[] value) => _stream.Write(value);
    public void UShort(ushort value) => Bytes(BitConverter.GetBytes(value));
    public void Int(int value) => Bytes(BitConverter.GetBytes(value));
    public void Long(long value) => Bytes(BitConverter.GetBytes(value));

    private void BVarChar(string value)
    {
        Byte((byte)value.Length);
        Bytes(Encoding.Unicode.GetBytes(value));
    }

    public void EnvChange(byte type, string newValue, string oldValue)
    {
        Byte(0xE3);
        UShort((ushort)(1 + 1 + newValue.Length * 2 + 1 + oldValue.Length * 2));
        Byte(type);
        BVarChar(newValue);
        BVarChar(oldValue);
    }

    public void Done(ushort status, long count, bool inProc, ushort command)
    {
        Byte(inProc ? (byte)0xFF : (byte)0xFD);
        UShort(status);
        UShort(command);
        Long(count);
    }

    public void Error(string message)
    {
        var text = Encoding.Unicode.GetBytes(message);
        var server = Encoding.Unicode.GetBytes("SqlServerStandIn");
        Byte(0xAA);
        UShort((ushort)(4 + 1 + 1 + 2 + text.Length + 1 + server.Length + 1 + 4));
        // Every error carries number 50000, state 1 and class 16, whereas SQL Server gives each
        // error its own number, state and severity.
        Int(50000);
        Byte(1);
        Byte(16);
        UShort((ushort)(text.Length / 2));
        Bytes(text);
        Byte((byte)(server.Length / 2));
        Bytes(server);
        Byte(0);
        Int(1);
    }

    public static readonly byte[] Collation = { 0x09, 0x04, 0xD0, 0x00, 0x34 };

    public void ColumnMetadata(List<Column> columns)
    {
        Byte(0x81);
        UShort((ushort)columns.Count);
        foreach (var column in columns)
        {
            Int(0);
            // Every column is sent with user type 0 and the nullable flag set, while SQL Server
            // reports each column's real nullability.
            UShort(0x0001);
            switch (column.Type)
            {
                case SqlType.Int: Byte(0x26); Byte((byte)column.Size); break;
                case SqlType.Bit: Byte(0x68); Byte(1); break;
                case SqlType.Float: Byte(0x6D); Byte(8); break;
                case SqlType.Decimal: Byte(0x6A); Byte(17); Byte((byte)column.Precision); Byte((byte)column.Scale); break;
                case SqlType.DateTime: Byte(0x6F); Byte(8); break;
                case SqlType.Guid: Byte(0x24); Byte(16); break;
                case SqlType.NVarChar: Byte(0xE7); UShort(column.IsMax ? (ushort)0xFFFF : (ushort)8000); Bytes(Collation); break;
                case SqlType.VarBinary: Byte(0xA5); UShort(column.IsMax ? (ushort)0xFFFF : (ushort)8000); break;
            }
            BVarChar(column.Name);
        }
    }

    public void Row(List<Column> columns, object?[] values)
    {
        Byte(0xD1);
        for (int i = 0; i < columns.Count; i++)
        {
            var column = columns[i];
            var value = values[i];
            switch (column.Type)
            {
                case SqlType.Int:
                    if (value == null) { Byte(0); break; }
                    Byte((byte)column.Size);
                    long number = Values.ToLong(value);
                    Bytes(BitConverter.GetBytes(number).AsSpan(0, column.Size).ToArray());
                    break;
                case SqlType.Bit:
                    if (value == null) { Byte(0); break; }
                    Byte(1); Byte(Values.ToBool(value) ? (byte)1 : (byte)0);
                    break;
                case SqlType.Float:
                    if (value == null) { Byte(0); break; }
                    Byte(8); Bytes(BitConverter.GetBytes(Values.ToDouble(value)));
                    break;
                case SqlType.Decimal:
                    if (value == null) { Byte(0); break; }
                    Byte(17);
                    decimal d = Math.Round(Values.ToDecimal(value), column.Scale);
                    Byte(d < 0 ? (byte)0 : (byte)1);
                    var bits = decimal.GetBits(decimal.Truncate(Math.Abs(d) * Values.Power(column.Scale)));
                    Int(bits[0]); Int(bits[1]); Int(bits[2]); Int(0);
                    break;
                case SqlType.DateTime:
                    if (value == null) { Byte(0); break; }
                    var date = Values.ToDateTime(value);
                    Byte(8);
                    Int((date.Date - new DateTime(1900, 1, 1)).Days);
                    Int((int)Math.Round(date.TimeOfDay.TotalMilliseconds * 0.3));
                    break;
                case SqlType.Guid:
                    if (value == null) { Byte(0); break; }
                    Byte(16); Bytes(Values.ToGuid(value).ToByteArray());
                    break;
                case SqlType.NVarChar:
                    Variable(column.IsMax, value == null ? null : Encoding.Unicode.GetBytes(Values.ToText(value)));
                    break;
                case SqlType.VarBinary:
                    Variable(column.IsMax, value == null ? null : value as byte[] ?? Encoding.UTF8.GetBytes(Values.ToText(value)));
                    break;
            }
        }
    }

    private void Variable(bool isMax, byte[]? data)
    {
        if (!isMax)
        {
            if (data == null) { UShort(0xFFFF); return; }
            UShort((ushort)data.Length);
            Bytes(data);
            return;
        }
        if (data == null) { Long(-1); return; }
        Long(data.Length);
        if (data.Length > 0) { Int(data.Length); Bytes(data); }
        Int(0);
    }
}
