/*
 * Builds a trip's full schedule. It reads the Schedule row for a trip id and loads its days, which
 * in turn load their activities. If no row matches, it returns a newly constructed Schedule with
 * its Id and TripId left unset and no days loaded.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Threading.Tasks;
using norvatec.Mobile.Models;
using norvatec.Mobile.Properties;

namespace norvatec.Mobile.Services
{
    public class ScheduleService
    {
        public async Task<Schedule> GetScheduleByTripId(int tripId)
        {
            Schedule schedule = new Schedule();
            await Task.Run(() =>
            {
                using var conn = new SqlConnection(Resources.ConnectionString);
                conn.Open();
                SqlCommand command = new SqlCommand("Select * from Schedule where TripId=@TripId", conn);
                command.Parameters.Add("@TripId", SqlDbType.Int).Value = tripId;
                SqlDataReader reader = command.ExecuteReader();
                // If several rows match the trip, each pass overwrites the same object, so the
                // last row read wins.
                while (reader.Read())
                {
                    schedule.Id = Convert.ToInt32(reader["Id"]);
                    schedule.TripId = Convert.ToInt32(reader["TripId"]);
                    schedule.ScheduleDays = new ScheduleDayService().GetScheduleDaysById(schedule.Id).Result;
                }
                conn.Close();
            });
            return schedule;
        }
    }
}
