/*
 * Loads the days of one schedule, ordered by Day, and attaches each day's activities by calling
 * ScheduleActivityService for every row read. The whole walk runs on one Task.Run worker. Each
 * nested call is waited on synchronously with Result while this reader's connection is still open,
 * and the nested call opens a connection of its own.
 */
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System;
using System.Threading.Tasks;
using norvatec.Mobile.Models;
using norvatec.Mobile.Properties;

namespace norvatec.Mobile.Services
{
    public class ScheduleDayService
    {
        public async Task<List<ScheduleDay>> GetScheduleDaysById(int scheduleId)
        {
            List<ScheduleDay> scheduleDays = new List<ScheduleDay>();
            await Task.Run(() =>
            {
                using var conn = new SqlConnection(Resources.ConnectionString);
                conn.Open();
                SqlCommand command = new SqlCommand("Select * from ScheduleDay where ScheduleId=@ScheduleId order by Day", conn);
                command.Parameters.Add("@ScheduleId", SqlDbType.Int).Value = scheduleId;
                SqlDataReader reader = command.ExecuteReader();
                while (reader.Read())
                {
                    // The row's Id is read twice: once as the day's own Id and once as the key
                    // used to load that day's activities.
                    scheduleDays.Add(new ScheduleDay()
                    {
                        Id = Convert.ToInt32(reader["Id"]),
                        ScheduleId = scheduleId,
                        Day = Convert.ToInt32(reader["Day"]),
                        Date = Convert.ToDateTime(reader["Date"]),
                        ScheduleActivities = new ScheduleActivityService().GetScheduleActivities(Convert.ToInt32(reader["Id"])).Result
                    });
                }
                conn.Close();
            });
            return scheduleDays;
        }
    }
}
