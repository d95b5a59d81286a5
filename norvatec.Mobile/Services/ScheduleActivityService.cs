/*
 * Loads the activities of one schedule day from the ScheduleActivity table, ordered by Time, and
 * turns each row into a ScheduleActivity. The blocking query runs inside Task.Run, fills a local
 * list, and the list is returned once that task finishes. ScheduleDayService calls this once per
 * day row and waits on its Result.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Threading.Tasks;
using norvatec.Mobile.Models;
using norvatec.Mobile.Properties;

namespace norvatec.Mobile.Services
{
    public class ScheduleActivityService
    {
        public async Task<List<ScheduleActivity>> GetScheduleActivities(int scheduleDayId)
        {
            List<ScheduleActivity> scheduleActivities = new List<ScheduleActivity>();
            await Task.Run(() =>
            {
                using var conn = new SqlConnection(Resources.ConnectionString);
                conn.Open();
                SqlCommand command = new SqlCommand("Select * from ScheduleActivity where ScheduleDayId=@ScheduleDayId order by Time", conn);
                command.Parameters.Add("@ScheduleDayId", SqlDbType.Int).Value = scheduleDayId;
                SqlDataReader reader = command.ExecuteReader();
                while (reader.Read())
                {
                    // ScheduleDayId is taken from the argument, not the row. Time is parsed from
                    // the column's text, so a stored value such as 09:30:00 becomes a TimeSpan of
                    // 9 hours 30 minutes.
                    scheduleActivities.Add(new ScheduleActivity()
                    {
                        Id = Convert.ToInt32(reader["Id"]),
                        ScheduleDayId = scheduleDayId,
                        Title = reader["Title"].ToString(),
                        ShortDescription = reader["ShortDescription"].ToString(),
                        Icon = reader["Icon"].ToString(),
                        Time = TimeSpan.Parse(reader["Time"].ToString())
                    });
                }
                conn.Close();
            });
            return scheduleActivities;
        }
    }
}
