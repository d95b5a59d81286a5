/*
 * Loads every customized trip from SQL Server, sorted by title, on a worker thread, opening and
 * closing its own connection.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Threading.Tasks;
using norvatec.Mobile.Models;
using norvatec.Mobile.Properties;

namespace norvatec.Mobile.Services
{
    public class CustomizedTripService
    {
        /// <summary>
        /// Returns an empty list when the table has no rows; any conversion failure throws and no
        /// partial list is returned.
        /// </summary>
        public async Task<List<CustomizedTrip>> GetCustomizedTrips()
        {
            List<CustomizedTrip> customizedTrips = new List<CustomizedTrip>();
            await Task.Run(() =>
            {
                using var conn = new SqlConnection(Resources.ConnectionString);
                conn.Open();
                SqlCommand command = new SqlCommand("Select * from CustomizedTrip order by Title", conn);
                SqlDataReader reader = command.ExecuteReader();
                while (reader.Read())
                {
                    customizedTrips.Add(new CustomizedTrip()
                    {
                        Id = Convert.ToInt32(reader["Id"]),
                        Title = reader["Title"].ToString(),
                        Days = Convert.ToInt32(reader["Days"]),
                        TicketRate = Convert.ToInt32(reader["TicketRate"]),
                        TimeStart = TimeSpan.Parse(reader["TimeStart"].ToString()),
                        TripId = Convert.ToInt32(reader["TripId"])
                    });
                }
                conn.Close();
            });
            return customizedTrips;
        }
    }
}
