// Stand-in for the phone (Android device): starts the servers the app talks to on this machine, the
// SQL Server, Easypaisa and website stand-ins, as the console start does.
using System;

namespace AndroidDevice
{
    public sealed class Servers : IDisposable
    {
        SqlServer.TdsServer sql;
        Website.WebsiteServer website;

        Servers() { }

        public Easypaisa.EasypaisaServer Easypaisa { get; private set; }

        // dataSql is run only when the database file is new.
        public static Servers StartAll(string databaseFile, string dataSql = null, int sqlPort = 14330, int easypaisaPort = 14380, int websitePort = 14370)
        {
            var servers = new Servers();
            try
            {
                servers.sql = SqlServer.TdsServer.Start(sqlPort, databaseFile, dataSql);
                servers.Easypaisa = global::Easypaisa.EasypaisaServer.Start(easypaisaPort);
                servers.website = global::Website.WebsiteServer.Start(websitePort);
            }
            catch
            {
                servers.Dispose();
                throw;
            }
            return servers;
        }

        public void Dispose()
        {
            website?.Dispose();
            Easypaisa?.Dispose();
            sql?.Dispose();
        }
    }
}
