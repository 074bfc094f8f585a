// Stand-in for SQL Server (not available here): a small TDS server on a loopback port. It answers
// the framework's SqlClient (PRELOGIN, LOGIN7, SQL batch, RPC sp_executesql with nvarchar and int
// parameters) and hands each statement, rewritten by SqlTranslator, to SQLite.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Mono.Data.Sqlite;

namespace SqlServerStandIn
{
   public sealed class TdsServer : IDisposable
   {
      private const int PacketSize = 4096;
      private static readonly byte[] Collation = { 0x09, 0x04, 0xD0, 0x00, 0x34 };
      private readonly TcpListener listener;
      private readonly SqliteConnection db;
      private readonly object dbLock = new object();

      /// <param name="databaseFile">SQLite database file, or :memory:</param>
      /// <param name="scripts">Run at start, in order: T-SQL scripts (the schema), and .csv files of
      /// rows for the table the file is named after (first line the column names, ';' between values)</param>
      public TdsServer(int port, string databaseFile, params string[] scripts)
      {
         SqlTranslator.Register();
         db = new SqliteConnection("Data Source=" + databaseFile);
         db.Open();
         foreach (string script in scripts)
         {
            if (script.EndsWith(".csv", StringComparison.OrdinalIgnoreCase)) LoadRows(script);
            else
            {
               using (var cmd = db.CreateCommand())
               {
                  cmd.CommandText = SqlTranslator.Translate(File.ReadAllText(script));
                  cmd.ExecuteNonQuery();
               }
            }
         }
         listener = new TcpListener(IPAddress.Loopback, port);
         listener.Start();
         new Thread(AcceptClients) { IsBackground = true }.Start();
      }

      private void LoadRows(string file)
      {
         string[] lines = File.ReadAllLines(file);
         string[] columns = lines[0].Split(';');
         string sql = string.Format("INSERT INTO \"{0}\" (\"{1}\") VALUES (@p{2})", Path.GetFileNameWithoutExtension(file),
            string.Join("\", \"", columns), string.Join(", @p", Enumerable.Range(0, columns.Length)));
         foreach (string line in lines.Skip(1).Where(line => line.Trim().Length > 0))
         {
            using (var cmd = db.CreateCommand())
            {
               cmd.CommandText = sql;
               string[] values = line.Split(';');
               for (int i = 0; i < columns.Length; i++) cmd.Parameters.AddWithValue("@p" + i, values[i]);
               cmd.ExecuteNonQuery();
            }
         }
      }

      public int Port => ((IPEndPoint)listener.LocalEndpoint).Port;

      public void Dispose()
      {
         listener.Stop();
         lock (dbLock) db.Dispose();
      }

      private void AcceptClients()
      {
         while (true)
         {
            TcpClient client;
            try { client = listener.AcceptTcpClient(); }
            catch (Exception) { return; }
            new Thread(() => Serve(client)) { IsBackground = true }.Start();
         }
      }

      private void Serve(TcpClient client)
      {
         using (client)
         using (NetworkStream stream = client.GetStream())
         {
            try
            {
               byte type;
               byte[] message;
               while ((message = ReadMessage(stream, out type)) != null)
               {
                  var reply = new TdsWriter();
                  switch (type)
                  {
                     case 0x12: WritePreLogin(reply); break;
                     // LOGIN7 is acknowledged without reading its contents, so any user name and
                     // password are accepted, and the database and packet size the client asks for
                     // are ignored, unlike SQL Server.
                     case 0x10: WriteLoginAck(reply); break;
                     case 0x01: RunBatch(message, reply); break;
                     case 0x03: RunRpc(message, reply); break;
                     // An attention is only acknowledged: each request runs to completion before
                     // the next is read, so nothing is cancelled as SQL Server would.
                     case 0x06: reply.Done(0xFD, 0x20, 0); break;
                     // Any other message type closes the connection; SQL Server also answers
                     // transaction-manager requests, which SqlClient sends for BeginTransaction.
                     default: return;
                  }
                  Send(stream, reply.ToArray());
               }
            }
            catch (IOException) { }
            catch (ObjectDisposedException) { }
         }
      }

      /// <summary>Reads packets until the one marked last; null when the client has gone.</summary>
      private static byte[] ReadMessage(Stream stream, out byte type)
      {
         var message = new MemoryStream();
         type = 0;
         while (true)
         {
            byte[] header = ReadExactly(stream, 8);
            if (header == null) return null;
            type = header[0];
            int length = (header[2] << 8) | header[3];
            byte[] body = ReadExactly(stream, length - 8);
            if (body == null) return null;
            message.Write(body, 0, body.Length);
            if ((header[1] & 0x01) != 0) return message.ToArray();
         }
      }

      private static byte[] ReadExactly(Stream stream, int count)
      {
         var buffer = new byte[count];
         for (int read = 0; read < count;)
         {
            int n = stream.Read(buffer, read, count - read);
            if (n <= 0) return null;
            read += n;
         }
         return buffer;
      }

      private static void Send(Stream stream, byte[] payload)
      {
         int offset = 0;
         byte packetId = 1;
         do
         {
            int size = Math.Min(PacketSize - 8, payload.Length - offset);
            bool last = offset + size == payload.Length;
            int length = size + 8;
            stream.Write(new byte[] { 0x04, (byte)(last ? 1 : 0), (byte)(length >> 8), (byte)length, 0, 0, packetId++, 0 }, 0, 8);
            stream.Write(payload, offset, size);
            offset += size;
         } while (offset < payload.Length);
         stream.Flush();
      }

      /// <summary>Options VERSION, ENCRYPTION (not supported: the session stays plain), INSTOPT, THREADID, MARS.</summary>
      private static void WritePreLogin(TdsWriter w)
      {
         byte[][] options = { new byte[] { 15, 0, 0x07, 0xD0, 0, 0 }, new byte[] { 0x02 }, new byte[] { 0 }, new byte[4], new byte[] { 0 } };
         int offset = options.Length * 5 + 1;
         for (int i = 0; i < options.Length; i++)
         {
            w.Bytes((byte)i, (byte)(offset >> 8), (byte)offset, 0, (byte)options[i].Length);
            offset += options[i].Length;
         }
         w.Bytes(0xFF);
         foreach (byte[] option in options) w.Bytes(option);
      }

      private static void WriteLoginAck(TdsWriter w)
      {
         w.EnvChange(1, TdsWriter.BVarChar("Dict"), TdsWriter.BVarChar("master"));
         var ack = new TdsWriter();
         ack.Bytes(1, 0x74, 0x00, 0x00, 0x04);
         ack.Bytes(TdsWriter.BVarChar("SQL Server stand-in"));
         ack.Bytes(15, 0, 0, 0);
         w.Bytes(0xAD);
         w.UShort(ack.Length);
         w.Bytes(ack.ToArray());
         w.EnvChange(4, TdsWriter.BVarChar(PacketSize.ToString()), TdsWriter.BVarChar(PacketSize.ToString()));
         w.EnvChange(7, new byte[] { 5 }, Collation, new byte[] { 0 });
         w.Done(0xFD, 0, 0);
      }

      private void RunBatch(byte[] message, TdsWriter w)
      {
         int headers = BitConverter.ToInt32(message, 0);
         string sql = Encoding.Unicode.GetString(message, headers, message.Length - headers);
         Execute(sql, new List<KeyValuePair<string, object>>(), w, false);
      }

      /// <summary>sp_executesql: @stmt, @params, then the values.</summary>
      private void RunRpc(byte[] message, TdsWriter w)
      {
         // The procedure name or id is read past and never checked, so every RPC runs as
         // sp_executesql, with its first parameter as the statement.
         var r = new TdsReader(message, BitConverter.ToInt32(message, 0));
         int nameLength = r.UShort();
         if (nameLength == 0xFFFF) r.UShort();
         else r.Skip(nameLength * 2);
         r.UShort();
         var values = new List<KeyValuePair<string, object>>();
         while (!r.AtEnd)
         {
            string name = r.Text(r.Byte());
            r.Byte();
            values.Add(new KeyValuePair<string, object>(name, r.Value()));
         }
         string sql = (string)values[0].Value;
         Execute(sql, values.GetRange(Math.Min(2, values.Count), Math.Max(0, values.Count - 2)), w, true);
         w.Bytes(0x79);
         w.Bytes(0, 0, 0, 0);
         w.Done(0xFE, 0, 0);
      }

      private void Execute(string sql, List<KeyValuePair<string, object>> parameters, TdsWriter w, bool inProc)
      {
         byte done = (byte)(inProc ? 0xFF : 0xFD);
         try
         {
            var results = new List<TdsWriter>();
            lock (dbLock)
            {
               using (SqliteCommand cmd = db.CreateCommand())
               {
                  cmd.CommandText = SqlTranslator.Translate(sql);
                  foreach (var p in parameters)
                     cmd.Parameters.AddWithValue(p.Key, p.Value ?? DBNull.Value);
                  using (SqliteDataReader reader = cmd.ExecuteReader())
                  {
                     do
                     {
                        if (reader.FieldCount > 0) results.Add(ReadResult(reader));
                     } while (reader.NextResult());
                     if (results.Count == 0) results.Add(new TdsWriter { Rows = Math.Max(0, reader.RecordsAffected) });
                  }
               }
            }
            for (int i = 0; i < results.Count; i++)
            {
               w.Bytes(results[i].ToArray());
               bool more = inProc || i < results.Count - 1;
               w.Done(done, (ushort)(0x10 | (more ? 0x01 : 0)), results[i].Rows);
            }
         }
         catch (Exception e)
         {
            w.Error(e.Message);
            w.Done(done, (ushort)(inProc ? 0x03 : 0x02), 0);
         }
      }

      /// <summary>COLMETADATA and ROW tokens; integer columns are INTN, the others NVARCHAR.</summary>
      private static TdsWriter ReadResult(SqliteDataReader reader)
      {
         var rows = new List<object[]>();
         while (reader.Read())
         {
            var row = new object[reader.FieldCount];
            reader.GetValues(row);
            rows.Add(row);
         }
         var w = new TdsWriter { Rows = rows.Count };
         var intSize = new int[reader.FieldCount];
         w.Bytes(0x81);
         w.UShort(reader.FieldCount);
         for (int c = 0; c < reader.FieldCount; c++)
         {
            // Columns of real, date or other non-integer types reach the client as nvarchar text,
            // and boolean values as int. So typed getters such as GetDateTime, GetDouble or
            // GetBoolean fail where SQL Server's typed columns would work.
            intSize[c] = IntegerSize(rows, c, reader.GetDataTypeName(c));
            w.Bytes(0, 0, 0, 0, 0x01, 0x00);
            if (intSize[c] > 0) w.Bytes(0x26, (byte)intSize[c]);
            else
            {
               // Every text column is declared as nvarchar of 8000 bytes, where SQL Server reports
               // the column's own type and length and sends nvarchar(max) values in PLP form.
               w.Bytes(0xE7);
               w.UShort(8000);
               w.Bytes(Collation);
            }
            w.Bytes(TdsWriter.BVarChar(reader.GetName(c)));
         }
         foreach (object[] row in rows)
         {
            w.Bytes(0xD1);
            for (int c = 0; c < row.Length; c++)
            {
               if (row[c] == null || row[c] is DBNull) w.Bytes(intSize[c] > 0 ? new byte[] { 0 } : new byte[] { 0xFF, 0xFF });
               else if (intSize[c] == 4) { w.Bytes(4); w.Bytes(BitConverter.GetBytes(Convert.ToInt32(row[c]))); }
               else if (intSize[c] == 8) { w.Bytes(8); w.Bytes(BitConverter.GetBytes(Convert.ToInt64(row[c]))); }
               else
               {
                  byte[] text = Encoding.Unicode.GetBytes(Convert.ToString(row[c], CultureInfo.InvariantCulture));
                  w.UShort(text.Length);
                  w.Bytes(text);
               }
            }
         }
         return w;
      }

      /// <summary>4 or 8 for a column of integers (by its values, else by its declared type), 0 otherwise.</summary>
      private static int IntegerSize(List<object[]> rows, int column, string declaredType)
      {
         bool any = false;
         bool wide = false;
         foreach (object[] row in rows)
         {
            object value = row[column];
            if (value == null || value is DBNull) continue;
            if (!(value is long || value is int || value is short || value is byte || value is bool)) return 0;
            long n = Convert.ToInt64(value);
            wide |= n < int.MinValue || n > int.MaxValue;
            any = true;
         }
         if (any) return wide ? 8 : 4;
         string type = (declaredType ?? string.Empty).ToUpperInvariant();
         return type.Contains("INT") || type == "BIT" ? 4 : 0;
      }
   }

   internal sealed class TdsWriter
   {
      private readonly MemoryStream buffer = new MemoryStream();
      public long Rows;
      public int Length => (int)buffer.Length;

      public void Bytes(params byte[] bytes) => buffer.Write(bytes, 0, bytes.Length);
      public void UShort(int value) => Bytes((byte)value, (byte)(value >> 8));
      public byte[] ToArray() => buffer.ToArray();

      public static byte[] BVarChar(string text)
      {
         byte[] bytes = Encoding.Unicode.GetBytes(text);
         var result = new byte[bytes.Length + 1];
         result[0] = (byte)text.Length;
         bytes.CopyTo(result, 1);
         return result;
      }

      public void EnvChange(byte type, params byte[][] values)
      {
         int length = 1;
         foreach (byte[] value in values) length += value.Length;
         Bytes(0xE3);
         UShort(length);
         Bytes(type);
         foreach (byte[] value in values) Bytes(value);
      }

      public void Done(byte token, ushort status, long rows)
      {
         Bytes(token);
         UShort(status);
         UShort(0);
         Bytes(BitConverter.GetBytes(rows));
      }

      public void Error(string message)
      {
         var e = new TdsWriter();
         e.Bytes(BitConverter.GetBytes(50000));
         e.Bytes(1, 16);
         e.UShort(message.Length);
         e.Bytes(Encoding.Unicode.GetBytes(message));
         e.Bytes(BVarChar("stand-in"));
         e.Bytes(0);
         e.Bytes(BitConverter.GetBytes(1));
         Bytes(0xAA);
         UShort(e.Length);
         Bytes(e.ToArray());
      }
   }

   internal sealed class TdsReader
   {
      private readonly byte[] data;
      private int pos;

      public TdsReader(byte[] data, int start)
      {
         this.data = data;
         pos = start;
      }

      public bool AtEnd => pos >= data.Length;
      public byte Byte() => data[pos++];
      public int UShort() { pos += 2; return data[pos - 2] | (data[pos - 1] << 8); }
      public void Skip(int count) => pos += count;

      public string Text(int chars)
      {
         pos += chars * 2;
         return Encoding.Unicode.GetString(data, pos - chars * 2, chars * 2);
      }

      /// <summary>A parameter's TYPE_INFO and value: NVARCHAR/NCHAR (also as PLP), VARCHAR, INTN, BITN.</summary>
      public object Value()
      {
         byte type = Byte();
         switch (type)
         {
            case 0xE7:
            case 0xEF:
            case 0xA7:
            case 0xAF:
               // The five collation bytes sent with a varchar parameter are skipped, and code page
               // 1252 is always used, whereas SQL Server decodes by that collation.
               Encoding encoding = type == 0xE7 || type == 0xEF ? Encoding.Unicode : Encoding.GetEncoding(1252);
               int maxLength = UShort();
               Skip(5);
               if (maxLength == 0xFFFF) return Plp(encoding);
               int length = UShort();
               if (length == 0xFFFF) return null;
               pos += length;
               return encoding.GetString(data, pos - length, length);
            case 0x26:
            case 0x68:
               Byte();
               int size = Byte();
               long value = 0;
               for (int i = 0; i < size; i++) value |= (long)data[pos + i] << (8 * i);
               pos += size;
               if (size == 0) return null;
               if (type == 0x68) return value != 0;
               return size == 8 ? value : size == 4 ? (int)value : (object)(short)value;
            // Other parameter types that SQL Server accepts, such as datetime, decimal, float or
            // varbinary, throw here.
            default:
               throw new NotSupportedException("parameter type 0x" + type.ToString("X2"));
         }
      }

      private string Plp(Encoding encoding)
      {
         if (BitConverter.ToUInt64(data, pos) == ulong.MaxValue) { pos += 8; return null; }
         pos += 8;
         var text = new MemoryStream();
         int chunk;
         while ((chunk = BitConverter.ToInt32(data, pos)) != 0)
         {
            text.Write(data, pos + 4, chunk);
            pos += 4 + chunk;
         }
         pos += 4;
         return encoding.GetString(text.ToArray());
      }
   }
}
