// Stand-in for SQL Server: a TDS server on loopback that System.Data.SqlClient talks to, keeping the data in SQLite.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Microsoft.Data.Sqlite;

namespace SqlServer
{
    public class TdsServer : IDisposable
    {
        readonly TcpListener listener;
        readonly Database database;
        readonly List<TcpClient> clients = new List<TcpClient>();

        TdsServer(int port, Database database)
        {
            this.database = database;
            listener = new TcpListener(IPAddress.Loopback, port);
            listener.Start();
            new Thread(Accept) { IsBackground = true, Name = "TdsServer" }.Start();
        }

        public static TdsServer Start(int port, string databaseFile, string dataSql = null)
        {
            return new TdsServer(port, new Database(databaseFile, dataSql));
        }

        public void Dispose()
        {
            listener.Stop();
            lock (clients)
                foreach (var client in clients)
                    client.Close();
            database.Dispose();
        }

        void Accept()
        {
            try
            {
                while (true)
                {
                    var client = listener.AcceptTcpClient();
                    lock (clients)
                        clients.Add(client);
                    new Thread(() => Serve(client)) { IsBackground = true }.Start();
                }
            }
            catch (SocketException) { }
            catch (ObjectDisposedException) { }
        }

        void Serve(TcpClient client)
        {
            try
            {
                new Connection(client.GetStream(), database).Run();
            }
            catch (Exception e) when (e is IOException || e is ObjectDisposedException || e is SocketException) { }
            finally
            {
                client.Close();
                lock (clients)
                    clients.Remove(client);
            }
        }
    }

    class Connection
    {
        // Latin1_General_CI_AS (code page 1252)
        public static readonly byte[] Collation = { 0x09, 0x04, 0xD0, 0x00, 0x34 };

        readonly Stream stream;
        readonly Database database;
        int packetSize = 4096;

        public Connection(Stream stream, Database database)
        {
            this.stream = stream;
            this.database = database;
        }

        public void Run()
        {
            while (true)
            {
                var (type, data) = ReadMessage();
                switch (type)
                {
                    case 0x12:
                        Send(Prelogin());
                        break;
                    case 0x10:
                        Send(Login(data));
                        packetSize = BitConverter.ToInt32(data, 8);
                        break;
                    case 0x01:
                    case 0x03:
                        Send(Execute(type, data));
                        break;
                    case 0x06:
                        // An attention is answered with a DONE carrying the attention bit, but
                        // nothing is cancelled, because each request is answered in full before
                        // the next message is read. SQL Server stops the running request.
                        Send(new TdsWriter().Done(0x20, 0).ToArray());
                        break;
                    default:
                        throw new IOException("Unsupported TDS message type 0x" + type.ToString("X2"));
                }
            }
        }

        (byte, byte[]) ReadMessage()
        {
            var message = new MemoryStream();
            var header = new byte[8];
            while (true)
            {
                stream.ReadExactly(header);
                var body = new byte[(header[2] << 8 | header[3]) - 8];
                stream.ReadExactly(body);
                message.Write(body);
                if ((header[1] & 0x01) != 0)
                    return (header[0], message.ToArray());
            }
        }

        void Send(byte[] payload)
        {
            int size = packetSize - 8;
            byte id = 1;
            for (int offset = 0; offset < payload.Length; offset += size, id++)
            {
                int length = Math.Min(size, payload.Length - offset);
                bool last = offset + length == payload.Length;
                stream.Write(new byte[] { 0x04, (byte)(last ? 0x01 : 0x00), (byte)((length + 8) >> 8), (byte)(length + 8), 0, 0, id, 0 });
                stream.Write(payload, offset, length);
            }
            stream.Flush();
        }

        static byte[] Prelogin()
        {
            // VERSION, ENCRYPTION (not supported), INSTOPT, MARS (off)
            byte[] options = { 0x00, 0x01, 0x02, 0x04 };
            byte[][] values = { new byte[] { 15, 0, 0x07, 0xD0, 0, 0 }, new byte[] { 0x02 }, new byte[] { 0 }, new byte[] { 0 } };
            var w = new TdsWriter();
            int offset = options.Length * 5 + 1;
            for (int i = 0; i < options.Length; i++)
            {
                w.Write(new byte[] { options[i], (byte)(offset >> 8), (byte)offset, 0, (byte)values[i].Length });
                offset += values[i].Length;
            }
            w.Write((byte)0xFF);
            foreach (var value in values)
                w.Write(value);
            return w.ToArray();
        }

        static byte[] Login(byte[] login)
        {
            // No user name or password is checked. The database name is only echoed back in
            // ENVCHANGE, and every database name leads to the same SQLite file, unlike SQL Server,
            // which authenticates the login and opens the named database.
            string database = Encoding.Unicode.GetString(login, BitConverter.ToUInt16(login, 68), BitConverter.ToUInt16(login, 70) * 2);
            var w = new TdsWriter();
            w.EnvChange(1, database, "master");
            w.Token(0xE3, t =>
            {
                t.Write((byte)7);
                t.Write((byte)Collation.Length);
                t.Write(Collation);
                t.Write((byte)0);
            });
            w.EnvChange(2, "us_english", "");
            w.Token(0xAD, t =>
            {
                t.Write((byte)1);
                t.Write(new byte[] { 0x74, 0x00, 0x00, 0x04 });
                t.BVarChar("SqlServer stand-in");
                t.Write(new byte[] { 15, 0, 0x07, 0xD0 });
            });
            w.EnvChange(4, BitConverter.ToInt32(login, 8).ToString(), "4096");
            return w.Done(0, 0).ToArray();
        }

        byte[] Execute(byte type, byte[] data)
        {
            try
            {
                var r = new TdsReader(data, BitConverter.ToInt32(data, 0));
                if (type == 0x01)
                    return database.Execute(r.Unicode((data.Length - r.Position) / 2), new List<(string, object)>());

                int nameLength = r.UInt16();
                string procedure = nameLength == 0xFFFF ? (r.UInt16() == 10 ? "sp_executesql" : "") : r.Unicode(nameLength);
                if (!procedure.Equals("sp_executesql", StringComparison.OrdinalIgnoreCase))
                    throw new NotSupportedException("Only sp_executesql is supported.");
                r.UInt16(); // option flags
                var parameters = new List<(string Name, object Value)>();
                while (r.Position < data.Length)
                {
                    string name = r.Unicode(r.Byte());
                    r.Byte(); // status flags
                    parameters.Add((name, r.Value()));
                }
                // Only the statement (parameter 0) and the values from parameter 2 on are used.
                // The parameter declarations in parameter 1 are ignored, whereas SQL Server checks
                // values against them.
                return database.Execute((string)parameters[0].Value, parameters.Skip(2).ToList());
            }
            catch (Exception e)
            {
                int code = (e as SqliteException)?.SqliteExtendedErrorCode ?? 0;
                bool duplicate = code == 1555 || code == 2067;
                // SQLite primary-key and unique violations become 2627 with severity 14, the
                // number SQL Server uses for a violated PRIMARY KEY or UNIQUE constraint. Every
                // other failure becomes 50000 with severity 16 and SQLite's own message, where SQL
                // Server would give its own number and text.
                return new TdsWriter().Error(duplicate ? 2627 : 50000, duplicate ? (byte)14 : (byte)16, e.Message).Done(0x02, 0).ToArray();
            }
        }
    }
}
