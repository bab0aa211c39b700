/*
 * A plain stand-in for SQL Server, not a database. It speaks just enough of the TDS protocol for
 * SqlClient to log in without encryption and for SqlBulkCopy (the Serilog MSSqlServer sink) to
 * write rows: it answers the bulk copy's metadata query from the table layouts of a schema script
 * (CREATE TABLE statements), takes the rows of the bulk load and hands each one on as a JSON line,
 * {"table":"eventLog","message":"...",...}. It runs no SQL and stores nothing.
 */
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.RegularExpressions;

namespace SqlServerStandIn
{
    /// <summary>
    /// One column of a table layout: its SQL type and its length (-1 for MAX). Every column is
    /// announced as nullable, so its NOT NULL is not kept.
    /// </summary>
    public record Column(string Name, string Type, int Length);

    public sealed class TdsServer : IDisposable
    {
        private const byte ColMetadataToken = 0x81, RowToken = 0xD1, DoneToken = 0xFD;
        private const ushort DoneMore = 0x01, DoneError = 0x02, DoneCount = 0x10;
        // Collation of the character columns: LCID 1033, SQL_Latin1_General_CP1_CI_AS (code page 1252).
        private static readonly byte[] Collation = { 0x09, 0x04, 0xD0, 0x00, 0x34 };

        private readonly TcpListener listener;
        private readonly Dictionary<string, List<Column>> tables;
        private readonly Action<string> onRow;

        public int Port => ((IPEndPoint)listener.LocalEndpoint).Port;

        /// <summary>
        /// Listens on 127.0.0.1 at the port (0 for a free one) and calls onRow with each row received.
        /// </summary>
        public TdsServer(int port, string schemaPath, Action<string> onRow)
        {
            Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);
            tables = ReadSchema(File.ReadAllText(schemaPath));
            this.onRow = onRow;
            listener = new TcpListener(IPAddress.Loopback, port);
            listener.Start();
            _ = AcceptAsync();
        }

        public void Dispose()
        {
            listener.Stop();
        }

        /// <summary>
        /// Reads the columns of each "CREATE TABLE [dbo].[name] (...);" in the script, one a line.
        /// </summary>
        public static Dictionary<string, List<Column>> ReadSchema(string script)
        {
            var result = new Dictionary<string, List<Column>>();
            foreach (Match table in Regex.Matches(script, @"CREATE TABLE \[\w+\]\.\[(\w+)\]\s*\((.*?)\);", RegexOptions.Singleline | RegexOptions.IgnoreCase))
            {
                result[table.Groups[1].Value] = Regex.Matches(table.Groups[2].Value, @"^\s*\[(\w+)\]\s+(\w+)(?:\((\w+)\))?", RegexOptions.Multiline)
                    .Select(column => new Column(column.Groups[1].Value, column.Groups[2].Value.ToUpperInvariant(),
                        column.Groups[3].Value.ToUpperInvariant() switch { "" => 0, "MAX" => -1, var length => int.Parse(length) }))
                    .ToList();
            }
            return result;
        }

        private async Task AcceptAsync()
        {
            while (true)
            {
                TcpClient client;
                try
                {
                    client = await listener.AcceptTcpClientAsync();
                }
                catch (Exception e) when (e is SocketException or ObjectDisposedException)
                {
                    return; // stopped
                }
                _ = ServeAsync(client);
            }
        }

        private async Task ServeAsync(TcpClient client)
        {
            using (client)
            {
                var stream = client.GetStream();
                string table = null;
                try
                {
                    while (true)
                    {
                        var (type, message) = await ReadMessageAsync(stream);
                        byte[] answer;
                        switch (type)
                        {
                            case 0x12: // PRELOGIN
                                answer = PreLogin();
                                break;
                            case 0x10: // LOGIN7
                                answer = LoginAck();
                                break;
                            case 0x01: // SQL batch: ALL_HEADERS (its first DWORD is its length), then the text
                                var headers = BitConverter.ToInt32(message, 0);
                                answer = Batch(Encoding.Unicode.GetString(message, headers, message.Length - headers), ref table);
                                break;
                            case 0x07: // bulk load
                                answer = Tokens(w => WriteDone(w, DoneCount, BulkLoad(message, table)));
                                break;
                            default:
                                answer = Tokens(w => WriteDone(w, 0, 0));
                                break;
                        }
                        await WriteMessageAsync(stream, answer);
                    }
                }
                catch (Exception e) when (e is IOException or EndOfStreamException or SocketException or ObjectDisposedException)
                {
                    // The client went away.
                }
            }
        }

        /// <summary>
        /// Reads one message: the payloads of its packets up to the one whose status ends the message.
        /// </summary>
        private static async Task<(byte Type, byte[] Payload)> ReadMessageAsync(Stream stream)
        {
            var payload = new MemoryStream();
            var header = new byte[8];
            do
            {
                await stream.ReadExactlyAsync(header);
                var body = new byte[(header[2] << 8 | header[3]) - header.Length];
                await stream.ReadExactlyAsync(body);
                payload.Write(body);
            } while ((header[1] & 0x01) == 0);
            return (header[0], payload.ToArray());
        }

        /// <summary>
        /// Sends the answer as tabular-result packets (type 4) of at most 4096 bytes.
        /// </summary>
        private static async Task WriteMessageAsync(Stream stream, byte[] payload)
        {
            const int bodySize = 4096 - 8;
            var offset = 0;
            byte packetId = 1;
            do
            {
                var length = Math.Min(bodySize, payload.Length - offset);
                var packet = new byte[length + 8];
                packet[0] = 0x04;
                packet[1] = (byte)(offset + length == payload.Length ? 0x01 : 0x00);
                packet[2] = (byte)(packet.Length >> 8);
                packet[3] = (byte)packet.Length;
                packet[6] = packetId++;
                Array.Copy(payload, offset, packet, 8, length);
                await stream.WriteAsync(packet);
                offset += length;
            } while (offset < payload.Length);
        }

        private static byte[] Tokens(Action<BinaryWriter> write)
        {
            var buffer = new MemoryStream();
            using (var writer = new BinaryWriter(buffer))
            {
                write(writer);
            }
            return buffer.ToArray();
        }

        /// <summary>
        /// VERSION and ENCRYPTION = not supported, so that the login and all after it go unencrypted.
        /// </summary>
        private static byte[] PreLogin()
        {
            return new byte[] {
                0x00, 0x00, 0x0B, 0x00, 0x06, // VERSION at 11, 6 bytes
                0x01, 0x00, 0x11, 0x00, 0x01, // ENCRYPTION at 17, 1 byte
                0xFF,
                16, 0, 0x03, 0xE8, 0, 0,
                0x02
            };
        }

        private static byte[] LoginAck()
        {
            const string program = "SQL Server stand-in";
            return Tokens(w =>
            {
                w.Write((byte)0xAD);
                w.Write((ushort)(1 + 4 + 1 + 2 * program.Length + 4));
                w.Write((byte)1);
                w.Write(new byte[] { 0x74, 0x00, 0x00, 0x04 }); // TDS 7.4
                WriteBVarChar(w, program);
                w.Write(new byte[] { 16, 0, 0x03, 0xE8 });
                WriteDone(w, 0, 0);
            });
        }

        /// <summary>
        /// Answers the bulk copy's metadata query and its "insert bulk" statement; any other batch
        /// gets a bare DONE.
        /// </summary>
        private byte[] Batch(string sql, ref string table)
        {
            var insert = Regex.Match(sql, @"^\s*insert bulk (?:\[\w+\]\.)?\[(\w+)\]", RegexOptions.IgnoreCase);
            if (insert.Success)
            {
                table = insert.Groups[1].Value;
                return Tokens(w => WriteDone(w, 0, 0));
            }
            var collations = Regex.Match(sql, @"sp_tablecollations_100 N'(?:\[\w+\]\.)?\[(\w+)\]'", RegexOptions.IgnoreCase);
            if (!collations.Success)
            {
                return Tokens(w => WriteDone(w, 0, 0));
            }
            var name = collations.Groups[1].Value;
            if (!tables.TryGetValue(name, out var columns))
            {
                return Tokens(w =>
                {
                    WriteError(w, 208, $"Invalid object name '{name}'.");
                    WriteDone(w, DoneError, 0);
                });
            }
            return Tokens(w =>
            {
                // SELECT @@TRANCOUNT
                WriteColumns(w, new[] { new Column("", "INT", 0) });
                WriteDone(w, DoneMore | DoneCount, 0);
                // SET FMTONLY ON; SELECT <columns> FROM the table
                WriteColumns(w, columns);
                WriteDone(w, DoneMore | DoneCount, 0);
                // sp_tablecollations_100: colid, name, tds_collation, collation_name; a row a column
                WriteColumns(w, new[] { new Column("colid", "INT", 0), new Column("name", "NVARCHAR", 128),
                    new Column("tds_collation", "NVARCHAR", 128), new Column("collation_name", "NVARCHAR", 128) });
                for (var i = 0; i < columns.Count; i++)
                {
                    w.Write(RowToken);
                    w.Write((byte)4);
                    w.Write(i + 1);
                    w.Write((ushort)(2 * columns[i].Name.Length));
                    w.Write(Encoding.Unicode.GetBytes(columns[i].Name));
                    w.Write(ushort.MaxValue);
                    w.Write(ushort.MaxValue);
                }
                WriteDone(w, DoneMore | DoneCount, (ulong)columns.Count);
                // The column aliases: two names a column, none here
                WriteColumns(w, new[] { new Column("name", "NVARCHAR", 128), new Column("alias", "NVARCHAR", 128) });
                WriteDone(w, DoneCount, 0);
            });
        }

        /// <summary>
        /// Reads the client's COLMETADATA and ROW tokens up to its DONE, hands each row on and
        /// returns the number of rows.
        /// </summary>
        private ulong BulkLoad(byte[] message, string table)
        {
            var reader = new BinaryReader(new MemoryStream(message));
            var columns = new List<(string Name, byte Type, int Length)>();
            ulong rows = 0;
            while (true)
            {
                switch (reader.ReadByte())
                {
                    case ColMetadataToken:
                        columns.Clear();
                        for (int i = 0, count = reader.ReadUInt16(); i < count; i++)
                        {
                            reader.ReadBytes(4 + 2); // user type, flags
                            var type = reader.ReadByte();
                            var length = type switch
                            {
                                0x26 or 0x24 or 0x6F => reader.ReadByte(), // INTN, GUIDN, DATETIMN
                                0xE7 or 0xA7 => reader.ReadUInt16(), // NVARCHAR, VARCHAR, then the collation
                                _ => 0
                            };
                            if (type is 0xE7 or 0xA7)
                            {
                                reader.ReadBytes(Collation.Length);
                            }
                            columns.Add((ReadBVarChar(reader), type, length));
                        }
                        break;
                    case RowToken:
                        var buffer = new MemoryStream();
                        using (var json = new Utf8JsonWriter(buffer, new JsonWriterOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping }))
                        {
                            json.WriteStartObject();
                            json.WriteString("table", table);
                            foreach (var column in columns)
                            {
                                json.WritePropertyName(column.Name);
                                WriteValue(json, reader, column.Type, column.Length);
                            }
                            json.WriteEndObject();
                        }
                        onRow(Encoding.UTF8.GetString(buffer.ToArray()));
                        rows++;
                        break;
                    case DoneToken:
                        return rows;
                    default:
                        throw new InvalidDataException("unexpected token in the bulk load");
                }
            }
        }

        /// <summary>
        /// Reads one value of the given TDS type from a ROW and writes it as JSON.
        /// </summary>
        private static void WriteValue(Utf8JsonWriter json, BinaryReader reader, byte type, int length)
        {
            switch (type)
            {
                case 0x26 or 0x24 or 0x6F: // INTN, GUIDN, DATETIMN: a length byte, 0 for NULL
                    var size = reader.ReadByte();
                    if (size == 0)
                    {
                        json.WriteNullValue();
                    }
                    else if (type == 0x24)
                    {
                        json.WriteStringValue(new Guid(reader.ReadBytes(size)).ToString());
                    }
                    else
                    {
                        WriteValue(json, reader, type == 0x6F ? (byte)0x3D : size switch { 1 => (byte)0x30, 2 => (byte)0x34, 4 => (byte)0x38, _ => (byte)0x7F }, size);
                    }
                    break;
                case 0x30: // TINYINT
                    json.WriteNumberValue(reader.ReadByte());
                    break;
                case 0x34: // SMALLINT
                    json.WriteNumberValue(reader.ReadInt16());
                    break;
                case 0x38: // INT
                    json.WriteNumberValue(reader.ReadInt32());
                    break;
                case 0x7F: // BIGINT
                    json.WriteNumberValue(reader.ReadInt64());
                    break;
                case 0x3D: // DATETIME: days since 1900-01-01, then ticks of 1/300 s
                    var days = reader.ReadInt32();
                    var ticks = reader.ReadUInt32();
                    json.WriteStringValue(new DateTime(1900, 1, 1).AddDays(days).AddTicks(ticks * TimeSpan.TicksPerSecond / 300)
                        .ToString("yyyy-MM-ddTHH:mm:ss.fff"));
                    break;
                case 0xE7 or 0xA7: // NVARCHAR, VARCHAR (code page 1252)
                    var encoding = type == 0xA7 ? Encoding.GetEncoding(1252) : Encoding.Unicode;
                    if (length != ushort.MaxValue)
                    {
                        var bytes = reader.ReadUInt16();
                        if (bytes == ushort.MaxValue)
                        {
                            json.WriteNullValue();
                        }
                        else
                        {
                            json.WriteStringValue(encoding.GetString(reader.ReadBytes(bytes)));
                        }
                        break;
                    }
                    // (MAX): the total length (all bits set for NULL), then chunks of a length
                    // and the data, up to a chunk of length 0.
                    if (reader.ReadUInt64() == ulong.MaxValue)
                    {
                        json.WriteNullValue();
                        break;
                    }
                    var text = new MemoryStream();
                    for (var chunk = reader.ReadUInt32(); chunk > 0; chunk = reader.ReadUInt32())
                    {
                        text.Write(reader.ReadBytes((int)chunk));
                    }
                    json.WriteStringValue(encoding.GetString(text.ToArray()));
                    break;
                default:
                    throw new NotSupportedException($"TDS type 0x{type:X2}");
            }
        }

        /// <summary>
        /// COLMETADATA of the columns, each marked nullable, with its TYPE_INFO and name.
        /// </summary>
        private static void WriteColumns(BinaryWriter w, IReadOnlyList<Column> columns)
        {
            w.Write(ColMetadataToken);
            w.Write((ushort)columns.Count);
            foreach (var column in columns)
            {
                w.Write(0u);
                w.Write((ushort)0x0001);
                switch (column.Type)
                {
                    case "BIGINT": w.Write(new byte[] { 0x26, 8 }); break;
                    case "INT": w.Write(new byte[] { 0x26, 4 }); break;
                    case "TINYINT": w.Write(new byte[] { 0x26, 1 }); break;
                    case "UNIQUEIDENTIFIER": w.Write(new byte[] { 0x24, 16 }); break;
                    case "DATETIME": w.Write(new byte[] { 0x6F, 8 }); break;
                    case "NVARCHAR":
                    case "VARCHAR":
                        w.Write((byte)(column.Type == "NVARCHAR" ? 0xE7 : 0xA7));
                        w.Write(column.Length < 0 ? ushort.MaxValue : (ushort)(column.Type == "NVARCHAR" ? 2 * column.Length : column.Length));
                        w.Write(Collation);
                        break;
                    default:
                        throw new NotSupportedException($"column type {column.Type}");
                }
                WriteBVarChar(w, column.Name);
            }
        }

        private static void WriteDone(BinaryWriter w, ushort status, ulong rows)
        {
            w.Write(DoneToken);
            w.Write(status);
            w.Write((ushort)0);
            w.Write(rows);
        }

        private static void WriteError(BinaryWriter w, int number, string text)
        {
            w.Write((byte)0xAA);
            w.Write((ushort)(4 + 1 + 1 + 2 + 2 * text.Length + 1 + 1 + 4));
            w.Write(number);
            w.Write((byte)1); // state
            w.Write((byte)16); // class
            WriteUsVarChar(w, text);
            WriteBVarChar(w, "");
            WriteBVarChar(w, "");
            w.Write(1); // line
        }

        private static void WriteBVarChar(BinaryWriter w, string text)
        {
            w.Write((byte)text.Length);
            w.Write(Encoding.Unicode.GetBytes(text));
        }

        private static void WriteUsVarChar(BinaryWriter w, string text)
        {
            w.Write((ushort)text.Length);
            w.Write(Encoding.Unicode.GetBytes(text));
        }

        private static string ReadBVarChar(BinaryReader reader)
        {
            return Encoding.Unicode.GetString(reader.ReadBytes(2 * reader.ReadByte()));
        }
    }
}
