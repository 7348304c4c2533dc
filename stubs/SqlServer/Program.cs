// Stand-in for SQL Server: speaks enough TDS 7.4 for the managed System.Data.SqlClient of Mono,
// and hands the SQL to SQLite (Sql.cs).  Usage: SqlServer <port> <database file> <schema .sql>
using System.Net;
using System.Net.Sockets;
using System.Text;
using SqlServerStandIn;

int port = int.Parse(args[0]);
string file = args[1];
Sql.CreateIfNew(file, args[2]);
var listener = new TcpListener(IPAddress.Loopback, port);
listener.Start();
Console.WriteLine($"SQL Server stand-in on 127.0.0.1:{port}, database {file}");
while (true)
{
    var client = await listener.AcceptTcpClientAsync();
    _ = Task.Run(() => new Tds(client, file).Serve());
}

/// <summary>One client connection: TDS messages in, token streams out.</summary>
sealed class Tds(TcpClient client, string file)
{
    const int PacketSize = 4096;
    readonly NetworkStream net = client.GetStream();
    readonly MemoryStream reply = new();
    Sql sql;

    public void Serve()
    {
        try
        {
            using (client)
            using (sql = new Sql(file))
                while (Receive(out byte type) is { } message)
                    switch (type)
                    {
                        case 0x12: PreLogin(); break;
                        // Login never reads the login message, so any user, password or requested
                        // database is accepted here, unlike SQL Server, which checks them.
                        case 0x10: Login(); break;
                        case 0x01: Batch(message); break;
                        case 0x06: Done(0x20, 0, 0); Send(); break;   // attention: acknowledged
                        // Only SQL batches are run. An RPC request, which SqlClient sends for a
                        // command with parameters, gets error 50000 in this stub, unlike SQL
                        // Server, which runs it.
                        default: Error(50000, $"TDS message {type:X2} is not served by this stand-in"); Send(); break;
                    }
        }
        catch (IOException) { }
    }

    /// <summary>Reads one whole message, however many packets it spans; null at the end of the stream.</summary>
    byte[] Receive(out byte type)
    {
        var message = new MemoryStream();
        var header = new byte[8];
        type = 0;
        while (true)
        {
            if (!ReadFull(header)) return null;
            type = header[0];
            var body = new byte[((header[2] << 8) | header[3]) - 8];
            if (!ReadFull(body)) return null;
            message.Write(body);
            if ((header[1] & 0x01) != 0) return message.ToArray();   // end of message; the reset flag (0x08) asks nothing of us
        }
    }

    bool ReadFull(byte[] buffer)
    {
        for (int read = 0, n; read < buffer.Length; read += n)
            if ((n = net.Read(buffer, read, buffer.Length - read)) == 0) return false;
        return true;
    }

    void PreLogin()
    {
        // VERSION, ENCRYPTION = not supported, INSTOPT, MARS off; then the option data.
        byte[] options = [0x00, 0, 21, 0, 6, 0x01, 0, 27, 0, 1, 0x02, 0, 28, 0, 1, 0x04, 0, 29, 0, 1, 0xFF,
                          12, 0, 0x07, 0xD0, 0, 0, 0x02, 0x00, 0x00];
        reply.Write(options);
        Send();
    }

    void Login()
    {
        EnvChange(1, Text("tox_99"), Text("master"));
        EnvChange(7, [5, 0x09, 0x04, 0xD0, 0x00, 0x34], [0]);       // collation: Latin1_General, case-insensitive
        EnvChange(4, Text(PacketSize.ToString()), Text(PacketSize.ToString()));
        var ack = new MemoryStream();
        ack.WriteByte(1);
        ack.Write([0x74, 0x00, 0x00, 0x04]);                         // TDS 7.4
        ack.Write(Text("TEST4 SQL Server stand-in"));
        ack.Write([12, 0, 0x07, 0xD0]);
        Token(0xAD, ack.ToArray());
        Done(0, 0, 0);
        Send();
    }

    void Batch(byte[] message)
    {
        int headers = BitConverter.ToInt32(message, 0);              // ALL_HEADERS, then the SQL text
        string text = Encoding.Unicode.GetString(message, headers, message.Length - headers);
        var results = new List<Result>();
        SqlError failure = null;
        try { sql.Run(text, results.Add); }
        catch (SqlError e) { failure = e; }
        for (int i = 0; i < results.Count; i++) Write(results[i], more: failure != null || i < results.Count - 1);
        if (failure != null) Error(failure.Number, failure.Message);
        else if (results.Count == 0) Done(0, 0, 0);
        Send();
    }

    void Write(Result result, bool more)
    {
        ushort status = (ushort)(0x10 | (more ? 0x01 : 0));
        if (result.Columns.Length == 0) { Done(status, 0, result.Count); return; }
        reply.WriteByte(0x81);
        reply.Write(BitConverter.GetBytes((ushort)result.Columns.Length));
        foreach (var column in result.Columns)
        {
            reply.Write([0, 0, 0, 0, 0x01, 0x00]);                   // user type, flags: nullable
            // Every column goes out as nullable nvarchar(4000) and longer values are cut to 4000
            // characters, unlike SQL Server, which sends each column with its own type.
            reply.Write([0xE7, 0x40, 0x1F, 0x09, 0x04, 0xD0, 0x00, 0x34]);   // nvarchar(4000) with its collation
            reply.Write(Text(column));
        }
        foreach (var row in result.Rows)
        {
            reply.WriteByte(0xD1);
            foreach (var value in row)
            {
                if (value == null) { reply.Write([0xFF, 0xFF]); continue; }
                var bytes = Encoding.Unicode.GetBytes(value.Length > 4000 ? value[..4000] : value);
                reply.Write(BitConverter.GetBytes((ushort)bytes.Length));
                reply.Write(bytes);
            }
        }
        Done(status, 0xC1, result.Count);
    }

    void Error(int number, string message)
    {
        var token = new MemoryStream();
        token.Write(BitConverter.GetBytes(number));
        token.Write([1, 16]);                                        // state, class
        token.Write(BitConverter.GetBytes((ushort)message.Length));
        token.Write(Encoding.Unicode.GetBytes(message));
        token.Write(Text("127.0.0.1"));
        token.Write(Text(""));
        token.Write(BitConverter.GetBytes(1));
        Token(0xAA, token.ToArray());
        Done(0x02, 0, 0);
    }

    void EnvChange(byte type, byte[] newValue, byte[] oldValue) => Token(0xE3, [type, .. newValue, .. oldValue]);

    void Token(byte token, byte[] data)
    {
        reply.WriteByte(token);
        reply.Write(BitConverter.GetBytes((ushort)data.Length));
        reply.Write(data);
    }

    void Done(ushort status, ushort command, long count)
    {
        reply.WriteByte(0xFD);
        reply.Write(BitConverter.GetBytes(status));
        reply.Write(BitConverter.GetBytes(command));
        reply.Write(BitConverter.GetBytes(count));
    }

    /// <summary>B_VARCHAR: a length in characters, then UCS-2.</summary>
    static byte[] Text(string s) => [(byte)s.Length, .. Encoding.Unicode.GetBytes(s)];

    /// <summary>Sends what was written as tabular-result packets.</summary>
    void Send()
    {
        var data = reply.ToArray();
        reply.SetLength(0);
        int offset = 0;
        byte id = 1;
        do
        {
            int length = Math.Min(PacketSize - 8, data.Length - offset);
            bool last = offset + length == data.Length;
            net.Write([0x04, (byte)(last ? 1 : 0), (byte)((length + 8) >> 8), (byte)((length + 8) & 0xFF), 0, 0, id++, 0]);
            net.Write(data, offset, length);
            offset += length;
        } while (offset < data.Length);
    }
}
