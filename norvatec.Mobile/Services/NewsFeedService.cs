/*
 * Reads news feed rows from SQL Server. Both public queries share Read, which runs the SQL on a
 * worker thread and maps each row to a NewsFeed.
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
    public class NewsFeedService
    {
        public async Task<List<NewsFeed>> GetNewsFeeds()
        {
            // Orders newest first; passing null tells Read to add no parameter.
            return await Read("Select * from NewsFeed order by Date desc", null);
        }

        public async Task<NewsFeed> GetNewsFeedById(int id)
        {
            List<NewsFeed> newsFeeds = await Read("Select * from NewsFeed where Id=@Id", id);
            // Id is the filter, so the first match is returned, or null when none exists.
            return newsFeeds.Count > 0 ? newsFeeds[0] : null;
        }

        async Task<List<NewsFeed>> Read(string sql, int? id)
        {
            List<NewsFeed> newsFeeds = new List<NewsFeed>();
            await Task.Run(() =>
            {
                using var conn = new SqlConnection(Resources.ConnectionString);
                conn.Open();
                SqlCommand command = new SqlCommand(sql, conn);
                if (id != null)
                    command.Parameters.Add("@Id", SqlDbType.Int).Value = id;
                SqlDataReader reader = command.ExecuteReader();
                while (reader.Read())
                {
                    newsFeeds.Add(new NewsFeed()
                    {
                        Id = Convert.ToInt32(reader["Id"]),
                        Title = reader["Title"].ToString(),
                        Date = Convert.ToDateTime(reader["Date"]),
                        Picture = reader["Picture"] as byte[],
                        Url = reader["Url"].ToString(),
                        Views = Convert.ToInt32(reader["Views"])
                    });
                }
                conn.Close();
            });
            return newsFeeds;
        }
    }
}
