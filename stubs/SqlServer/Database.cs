// Stand-in for SQL Server: the database, kept in SQLite; statements run one at a time.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Microsoft.Data.Sqlite;

namespace SqlServer
{
    class Database : IDisposable
    {
        readonly SqliteConnection connection;

        public Database(string file, string dataSql)
        {
            bool created = !File.Exists(file);
            connection = new SqliteConnection(new SqliteConnectionStringBuilder { DataSource = file, Pooling = false }.ToString());
            connection.Open();
            if (created)
            {
                Run(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "norvatec.sql")));
                if (dataSql != null)
                    Run(dataSql);
            }
        }

        public void Dispose()
        {
            lock (connection)
                connection.Dispose();
        }

        void Run(string sql)
        {
            using var transaction = connection.BeginTransaction();
            using var command = connection.CreateCommand();
            command.CommandText = Translate(sql);
            command.ExecuteNonQuery();
            transaction.Commit();
        }

        // Runs the statements and answers with their result sets (typed by the columns' declared types) and row counts.
        public byte[] Execute(string sql, List<(string Name, object Value)> parameters)
        {
            var w = new TdsWriter();
            lock (connection)
            {
                using var command = connection.CreateCommand();
                command.CommandText = Translate(sql);
                foreach (var (name, value) in parameters)
                    command.Parameters.AddWithValue(name, value ?? DBNull.Value);
                using var reader = command.ExecuteReader();
                bool results = reader.FieldCount > 0, any = results;
                while (results)
                {
                    var columns = Enumerable.Range(0, reader.FieldCount);
                    var types = columns.Select(i => TdsType(reader.GetDataTypeName(i))).ToArray();
                    w.Columns(columns.Select(reader.GetName).ToArray(), types);
                    int count = 0;
                    for (; reader.Read(); count++)
                    {
                        var values = new object[reader.FieldCount];
                        reader.GetValues(values);
                        w.Row(types, values);
                    }
                    results = reader.NextResult();
                    w.Done((ushort)(results ? 0x11 : 0x10), count);
                }
                if (!any)
                    w.Done((ushort)(reader.RecordsAffected >= 0 ? 0x10 : 0), Math.Max(reader.RecordsAffected, 0));
            }
            return w.ToArray();
        }

        static byte TdsType(string declared)
        {
            switch (declared.Split('(')[0].Trim().ToLowerInvariant())
            {
                case "int":
                case "integer":
                    return TdsWriter.Int;
                case "bit":
                    return TdsWriter.Bit;
                case "datetime":
                    return TdsWriter.DateTime;
                case "date":
                    return TdsWriter.Date;
                case "time":
                    return TdsWriter.Time;
                case "image":
                case "blob":
                    return TdsWriter.VarBinary;
                // Column types not listed here, such as bigint, decimal or float, are sent to the
                // client as nvarchar text. SQL Server would send each with its own type.
                default:
                    return TdsWriter.NVarChar;
            }
        }

        // What SQLite lacks: IDENTITY(1,1) keys in the schema, OUTPUT Inserted.X in inserts.
        static string Translate(string sql)
        {
            // Only the exact form "int IDENTITY(1,1) PRIMARY KEY" is rewritten. Other seeds or
            // increments, or IDENTITY without PRIMARY KEY, reach SQLite unchanged, whereas SQL
            // Server accepts all of them.
            sql = Regex.Replace(sql, @"\bint\s+IDENTITY\s*\(\s*1\s*,\s*1\s*\)\s+PRIMARY\s+KEY", "INTEGER PRIMARY KEY AUTOINCREMENT", RegexOptions.IgnoreCase);
            var output = Regex.Match(sql, @"\s+OUTPUT\s+(Inserted\.\w+(\s*,\s*Inserted\.\w+)*)", RegexOptions.IgnoreCase);
            if (output.Success)
                sql = sql.Remove(output.Index, output.Length).TrimEnd(' ', ';') + " RETURNING " + Regex.Replace(output.Groups[1].Value, @"Inserted\.", "", RegexOptions.IgnoreCase);
            return sql;
        }
    }
}
