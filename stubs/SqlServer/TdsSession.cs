// Stand-in for SQL Server: one client connection. Reads SqlClient's TDS messages (PRELOGIN,
// LOGIN7, RPC, SQL batch, transaction manager request) and answers them, running each call on
// MariaDB.
using System.Net.Sockets;
using System.Text;

namespace SqlServerStandIn;

public sealed class TdsSession
{
    const byte PreLogin = 0x12, Login7 = 0x10, Rpc = 0x03, SqlBatch = 0x01, TransactionManager = 0x0e;
    static readonly byte[] PreLoginReply =
    {
        0x00, 0x00, 0x1a, 0x00, 0x06, 0x01, 0x00, 0x20, 0x00, 0x01, 0x02, 0x00, 0x21, 0x00, 0x01,
        0x03, 0x00, 0x22, 0x00, 0x00, 0x04, 0x00, 0x22, 0x00, 0x01, 0xff, 0x0b, 0x00, 0x0b, 0xb8,
        0x00, 0x00, 0x02, 0x00, 0x00,
    };

    readonly TcpClient client;
    readonly NetworkStream stream;
    readonly MariaDbCalls calls;
    long transactions;

    public TdsSession(TcpClient client, string mariaDb)
    {
        this.client = client;
        stream = client.GetStream();
        calls = new MariaDbCalls(mariaDb);
    }

    public void Run()
    {
        try
        {
            while (true)
            {
                byte type;
                byte[] body = ReadMessage(out type);
                if (body == null) break;
                switch (type)
                {
                    case PreLogin: Send(PreLoginReply); break;
                    // The LOGIN7 body, user name and password included, is never read, so every
                    // login succeeds, unlike SQL Server, which checks them.
                    case Login7: Send(LoginReply()); break;
                    case Rpc: Send(Answer(() => ReadRpc(body), false)); break;
                    case SqlBatch: Send(Answer(() => ReadBatch(body), true)); break;
                    case TransactionManager: Send(Transaction(body)); break;
                    // An attention (cancel) message is not served: like any other unlisted type,
                    // it ends the connection, whereas SQL Server cancels the running request.
                    default: throw new InvalidDataException("unexpected TDS message type " + type);
                }
            }
        }
        catch (Exception ex) when (ex is IOException || ex is InvalidDataException || ex is EndOfStreamException)
        {
            Console.Error.WriteLine("connection closed: " + ex.Message);
        }
        finally
        {
            calls.Dispose();
            client.Close();
        }
    }

    byte[] Answer(Func<Call> read, bool batch)
    {
        var reply = new TdsReply();
        try
        {
            calls.Run(read(), reply, batch);
        }
        catch (Exception ex) when (!(ex is IOException))
        {
            Console.Error.WriteLine(ex);
            reply = new TdsReply();
            reply.Error(50000, ex.Message, null);
            reply.Bytes(TdsReply.Done(batch ? (byte)0xfd : (byte)0xfe, 0x0002, 0xe0, 0));
        }
        return reply.ToArray();
    }

    // Transaction manager request: ALL_HEADERS, then the request type: 5 begin, 7 commit, 8 roll
    // back a local transaction, on this session's MariaDB connection (isolation level left to
    // MariaDB). The reply's ENVCHANGE hands SqlClient the transaction's 8-byte descriptor.
    byte[] Transaction(byte[] body)
    {
        int request = BitConverter.ToUInt16(body, BitConverter.ToInt32(body, 0));
        var reply = new TdsReply();
        try
        {
            calls.Execute(request switch
            {
                5 => "START TRANSACTION",
                7 => "COMMIT",
                8 => "ROLLBACK",
                _ => throw new NotSupportedException("transaction manager request " + request + " is not served"),
            });
            byte[] descriptor = BitConverter.GetBytes(request == 5 ? ++transactions : transactions);
            reply.Bytes(0xe3, 11, 0x00, (byte)(request == 5 ? 8 : request + 2));
            if (request != 5) reply.Bytes(0x00);
            reply.Bytes(0x08);
            reply.Bytes(descriptor);
            if (request == 5) reply.Bytes(0x00);
            reply.Bytes(TdsReply.Done(0xfd, 0, 0, 0));
        }
        catch (Exception ex) when (!(ex is IOException))
        {
            reply = new TdsReply();
            reply.Error(50000, ex.Message, null);
            reply.Bytes(TdsReply.Done(0xfd, 0x0002, 0, 0));
        }
        return reply.ToArray();
    }

    static byte[] LoginReply()
    {
        var r = new TdsReply();
        r.Bytes(0xe3, 0x08, 0x00, 0x07, 0x05, 0x09, 0x04, 0xd0, 0x00, 0x34, 0x00);
        byte[] name = Encoding.Unicode.GetBytes("Microsoft SQL Server");
        r.Bytes(0xad, 0x32, 0x00, 0x01, 0x74, 0x00, 0x00, 0x04, (byte)(name.Length / 2));
        r.Bytes(name);
        r.Bytes(0x0b, 0x00, 0x0b, 0xb8);
        r.Bytes(TdsReply.Done(0xfd, 0, 0, 0));
        return r.ToArray();
    }

    // SQL batch: ALL_HEADERS, then the text. Only a procedure's bare name is served.
    static Call ReadBatch(byte[] body)
    {
        int headers = BitConverter.ToInt32(body, 0);
        string text = Encoding.Unicode.GetString(body, headers, body.Length - headers).Trim().TrimEnd(';').Trim();
        return new Call { Procedure = text };
    }

    static Call ReadRpc(byte[] body)
    {
        var r = new TdsReader(body);
        r.Skip(r.UInt32() - 4);
        var call = new Call();
        int nameLength = r.UInt16();
        if (nameLength == 0xffff)
        {
            int procId = r.UInt16();
            // Other well-known ids, such as sp_prepare or sp_execute, throw here, and Answer turns
            // that into an error reply.
            if (procId != 10) throw new NotSupportedException("procedure id " + procId + " is not served");
        }
        else
        {
            call.Procedure = r.UnicodeString(nameLength);
        }
        r.UInt16();
        while (!r.AtEnd)
        {
            string name = r.UnicodeString(r.Byte());
            byte status = r.Byte();
            TdsType type = TdsType.Read(r);
            object value = type.ReadValue(r);
            call.Parameters.Add(new CallParameter
            {
                Name = name.TrimStart('@'),
                IsOutput = (status & 0x01) != 0,
                Type = type,
                Value = (status & 0x02) != 0 ? DBNull.Value : value,
            });
        }
        if (call.Procedure == null)
        {
            call.Text = (string)call.Parameters[0].Value;
            call.Parameters.RemoveRange(0, 2);
        }
        return call;
    }

    byte[] ReadMessage(out byte type)
    {
        var body = new MemoryStream();
        type = 0;
        var header = new byte[8];
        while (true)
        {
            if (!ReadExactly(header)) return null;
            type = header[0];
            int length = (header[2] << 8) | header[3];
            var data = new byte[length - 8];
            if (!ReadExactly(data)) return null;
            body.Write(data);
            if ((header[1] & 0x01) != 0) return body.ToArray();
        }
    }

    bool ReadExactly(byte[] buffer)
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

    void Send(byte[] message)
    {
        const int size = 4096;
        byte id = 1;
        for (int offset = 0; offset < message.Length || offset == 0; offset += size - 8)
        {
            int chunk = Math.Min(size - 8, message.Length - offset);
            bool last = offset + chunk >= message.Length;
            var packet = new byte[chunk + 8];
            packet[0] = 0x04;
            packet[1] = (byte)(last ? 0x01 : 0x00);
            packet[2] = (byte)(packet.Length >> 8);
            packet[3] = (byte)packet.Length;
            packet[6] = id++;
            Array.Copy(message, offset, packet, 8, chunk);
            stream.Write(packet);
            if (last) break;
        }
    }
}

public sealed class Call
{
    public string Procedure;
    public string Text;
    public List<CallParameter> Parameters = new List<CallParameter>();
}

public sealed class CallParameter
{
    public string Name;
    public bool IsOutput;
    public TdsType Type;
    public object Value;
}
