// Stand-in for the phone (Android device): starts the servers the app talks to on this machine, the
// SQL Server stand-in and the Easypaisa stand-in, as the console start does.
using System;

namespace AndroidDevice
{
    public sealed class Servers : IDisposable
    {
        readonly SqlServer.TdsServer sql;

        Servers(SqlServer.TdsServer sql, Easypaisa.EasypaisaServer easypaisa)
        {
            this.sql = sql;
            Easypaisa = easypaisa;
        }

        public Easypaisa.EasypaisaServer Easypaisa { get; }

        // dataSql is run only when the database file is new.
        public static Servers StartAll(string databaseFile, string dataSql = null, int sqlPort = 14330, int easypaisaPort = 14380)
        {
            var sql = SqlServer.TdsServer.Start(sqlPort, databaseFile, dataSql);
            try
            {
                return new Servers(sql, global::Easypaisa.EasypaisaServer.Start(easypaisaPort));
            }
            catch
            {
                sql.Dispose();
                throw;
            }
        }

        public void Dispose()
        {
            Easypaisa.Dispose();
            sql.Dispose();
        }
    }
}
