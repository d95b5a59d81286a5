// Stand-in for SQL Server: the request values and response tokens of the TDS protocol.
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;

namespace SqlServer
{
    class TdsReader
    {
        static readonly Encoding Cp1252;
        readonly byte[] data;
        public int Position;

        static TdsReader()
        {
            Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);
            Cp1252 = Encoding.GetEncoding(1252);
        }

        public TdsReader(byte[] data, int position)
        {
            this.data = data;
            Position = position;
        }

        public byte Byte() => data[Position++];

        public int UInt16() => Byte() | Byte() << 8;

        public int Int32() => UInt16() | UInt16() << 16;

        public byte[] Bytes(int count)
        {
            var bytes = data.AsSpan(Position, count).ToArray();
            Position += count;
            return bytes;
        }

        public string Unicode(int chars) => Encoding.Unicode.GetString(Bytes(chars * 2));

        // A parameter's TYPE_INFO and value, as SQLite keeps it: integers, ISO text for dates and times, blobs.
        public object Value()
        {
            byte type = Byte();
            byte[] bytes;
            switch (type)
            {
                case 0x26: // INTN
                case 0x68: // BITN
                case 0x6F: // DATETIMN
                    Byte();
                    bytes = Bytes(Byte());
                    if (bytes.Length == 0)
                        return null;
                    if (type == 0x68)
                        return bytes[0] != 0 ? 1L : 0L;
                    if (type == 0x6F)
                        return new DateTime(1900, 1, 1).AddDays(BitConverter.ToInt32(bytes, 0))
                            .AddMilliseconds(Math.Round(BitConverter.ToUInt32(bytes, 4) / 0.3))
                            .ToString("yyyy-MM-dd HH:mm:ss.fff", CultureInfo.InvariantCulture);
                    return bytes.Length switch { 1 => bytes[0], 2 => BitConverter.ToInt16(bytes), 4 => BitConverter.ToInt32(bytes), _ => BitConverter.ToInt64(bytes) };
                case 0x28: // DATEN
                    bytes = Bytes(Byte());
                    return bytes.Length == 0 ? null : DateTime.MinValue.AddDays(Little(bytes)).ToString("yyyy-MM-dd", CultureInfo.InvariantCulture);
                case 0x29: // TIMEN
                    int scale = Byte();
                    bytes = Bytes(Byte());
                    return bytes.Length == 0 ? null : Time(new TimeSpan(Little(bytes) * (long)Math.Pow(10, 7 - scale)));
                case 0xA5: // BIGVARBIN
                case 0xA7: // BIGVARCHR
                case 0xE7: // NVARCHAR
                    int maxLength = UInt16();
                    if (type != 0xA5)
                        Bytes(5);
                    if (maxLength == 0xFFFF)
                        return Decode(type, Plp());
                    int length = UInt16();
                    return Decode(type, length == 0xFFFF ? null : Bytes(length));
                case 0x22: // IMAGE
                case 0x23: // TEXT
                case 0x63: // NTEXT
                    Int32();
                    if (type != 0x22)
                        Bytes(5);
                    length = Int32();
                    return Decode(type, length == -1 ? null : Bytes(length));
                // Any other parameter type, such as float, decimal or uniqueidentifier, is refused
                // with an exception here, while SQL Server accepts them.
                default:
                    throw new NotSupportedException("Unsupported parameter type 0x" + type.ToString("X2"));
            }
        }

        byte[] Plp()
        {
            long total = BitConverter.ToInt64(Bytes(8));
            if (total == -1)
                return null;
            var bytes = new MemoryStream();
            for (int chunk; (chunk = Int32()) != 0;)
                bytes.Write(Bytes(chunk));
            return bytes.ToArray();
        }

        static object Decode(byte type, byte[] bytes)
        {
            if (bytes == null || type == 0xA5 || type == 0x22)
                return bytes;
            // The 5-byte collation skipped for varchar and text is ignored. Their bytes are always
            // decoded as code page 1252, whereas SQL Server uses the code page of the collation
            // sent.
            return (type == 0xE7 || type == 0x63 ? Encoding.Unicode : Cp1252).GetString(bytes);
        }

        static long Little(byte[] bytes) => bytes.Reverse().Aggregate(0L, (value, b) => value << 8 | b);

        static string Time(TimeSpan time) =>
            time.ToString(time.Ticks % TimeSpan.TicksPerSecond == 0 ? @"hh\:mm\:ss" : @"hh\:mm\:ss\.fffffff", CultureInfo.InvariantCulture);
    }

    class TdsWriter : BinaryWriter
    {
        public const byte Int = 0x26, Bit = 0x68, DateTime = 0x6F, Date = 0x28, Time = 0x29, VarBinary = 0xA5, NVarChar = 0xE7;

        public TdsWriter() : base(new MemoryStream()) { }

        public byte[] ToArray() => ((MemoryStream)OutStream).ToArray();

        public void BVarChar(string value)
        {
            Write((byte)value.Length);
            Write(Encoding.Unicode.GetBytes(value));
        }

        public void Token(byte token, Action<TdsWriter> write)
        {
            var body = new TdsWriter();
            write(body);
            Write(token);
            Write((ushort)body.ToArray().Length);
            Write(body.ToArray());
        }

        public void EnvChange(byte type, string newValue, string oldValue) =>
            Token(0xE3, t =>
            {
                t.Write(type);
                t.BVarChar(newValue);
                t.BVarChar(oldValue);
            });

        public TdsWriter Error(int number, byte severity, string message)
        {
            Token(0xAA, t =>
            {
                // State is always 1, the server and procedure names are empty and the line number
                // is 1. SQL Server fills in its real server name, procedure and line.
                t.Write(number);
                t.Write((byte)1);
                t.Write(severity);
                t.Write((ushort)message.Length);
                t.Write(Encoding.Unicode.GetBytes(message));
                t.BVarChar("");
                t.BVarChar("");
                t.Write(1);
            });
            return this;
        }

        public TdsWriter Done(ushort status, long count)
        {
            Write((byte)0xFD);
            Write(status);
            Write((ushort)0);
            Write(count);
            return this;
        }

        public void Columns(string[] names, byte[] types)
        {
            Write((byte)0x81);
            Write((ushort)names.Length);
            for (int i = 0; i < names.Length; i++)
            {
                // Every column is reported with user type 0 and only the nullable flag, whatever
                // the table declares. SQL Server reports each column's real nullability and
                // identity flags.
                Write(0);
                Write((ushort)0x0001);
                Write(types[i]);
                switch (types[i])
                {
                    case Int: Write((byte)4); break;
                    case Bit: Write((byte)1); break;
                    case DateTime: Write((byte)8); break;
                    case Time: Write((byte)7); break;
                    // Binary and text columns are always described as max-length types and sent in
                    // PLP chunks. SQL Server sends the declared length and uses PLP only for max
                    // columns.
                    case VarBinary: Write((ushort)0xFFFF); break;
                    case NVarChar: Write((ushort)0xFFFF); Write(Connection.Collation); break;
                }
                BVarChar(names[i]);
            }
        }

        public void Row(byte[] types, object[] values)
        {
            Write((byte)0xD1);
            for (int i = 0; i < types.Length; i++)
            {
                object value = values[i] is DBNull ? null : values[i];
                string text = Convert.ToString(value, CultureInfo.InvariantCulture);
                switch (types[i])
                {
                    case Int:
                        Fixed(value == null ? null : BitConverter.GetBytes(Convert.ToInt32(value, CultureInfo.InvariantCulture)));
                        break;
                    case Bit:
                        Fixed(value == null ? null : new[] { (byte)(Convert.ToInt64(value, CultureInfo.InvariantCulture) != 0 ? 1 : 0) });
                        break;
                    case DateTime:
                        var dateTime = value == null ? default : System.DateTime.Parse(text, CultureInfo.InvariantCulture);
                        Fixed(value == null ? null : BitConverter.GetBytes((dateTime.Date - new System.DateTime(1900, 1, 1)).Days)
                            .Concat(BitConverter.GetBytes((uint)Math.Round(dateTime.TimeOfDay.Ticks * 300.0 / TimeSpan.TicksPerSecond))).ToArray());
                        break;
                    case Date:
                        Fixed(value == null ? null : BitConverter.GetBytes(System.DateTime.Parse(text, CultureInfo.InvariantCulture).Date.Ticks / TimeSpan.TicksPerDay)[..3]);
                        break;
                    case Time:
                        Fixed(value == null ? null : BitConverter.GetBytes(TimeSpan.Parse(text, CultureInfo.InvariantCulture).Ticks)[..5]);
                        break;
                    default:
                        Plp(value == null ? null : types[i] == VarBinary ? (byte[])value : Encoding.Unicode.GetBytes(text));
                        break;
                }
            }
        }

        void Fixed(byte[] bytes)
        {
            Write((byte)(bytes?.Length ?? 0));
            if (bytes != null)
                Write(bytes);
        }

        void Plp(byte[] bytes)
        {
            if (bytes == null)
            {
                Write(ulong.MaxValue);
                return;
            }
            Write((ulong)bytes.Length);
            if (bytes.Length > 0)
            {
                Write(bytes.Length);
                Write(bytes);
            }
            Write(0);
        }
    }
}
