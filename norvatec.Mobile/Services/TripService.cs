/*
 * Reads and inserts Trip rows. Each method opens its own connection on a Task.Run worker, maps
 * rows to Trip objects and returns once the task finishes. The list queries name their columns and
 * leave out Picture, so trips in those lists carry no image. GetUpcomingTripImages supplies the
 * pictures separately, using the same filter and ordering as GetUpcomingTrips. GetTripById is the
 * only read that fills Picture, and CreateTrip returns the identity of the inserted row.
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
    public class TripService
    {
        /// <summary>
        /// Returns a Trip filled from the row with this id. If no row matches, no exception is
        /// raised and the Trip comes back exactly as newly constructed, so callers have to check
        /// its fields to notice a missing trip.
        /// </summary>
        public async Task<Trip> GetTripById(int id)
        {
            Trip trip = new Trip();
            await Task.Run(() =>
            {
                using var conn = new SqlConnection(Resources.ConnectionString);
                conn.Open();
                SqlCommand command = new SqlCommand("Select * from Trip where Id=@Id", conn);
                command.Parameters.Add("@Id", SqlDbType.Int).Value = id;
                SqlDataReader reader = command.ExecuteReader();
                while (reader.Read())
                {
                    trip.Id = id;
                    trip.Title = reader["Title"].ToString();
                    trip.DateStart = Convert.ToDateTime(reader["DateStart"]);
                    // TimeStart is parsed from the column's text, so 14:00:00 becomes 14 hours.
                    // Text that TimeSpan.Parse rejects throws, and the exception surfaces through
                    // the awaited task.
                    trip.TimeStart = TimeSpan.Parse(reader["TimeStart"].ToString());
                    trip.DateEnd = Convert.ToDateTime(reader["DateEnd"]);
                    trip.Days = Convert.ToInt32(reader["Days"]);
                    // TicketRate and DiscountPercentage are stored as whole numbers, and no
                    // discounted price is computed here.
                    trip.TicketRate = Convert.ToInt32(reader["TicketRate"]);
                    trip.DiscountPercentage = Convert.ToInt32(reader["DiscountPercentage"]);
                    // The as cast yields null when Picture is DBNull, so a trip without an image
                    // gets a null Picture instead of an exception.
                    trip.Picture = reader["Picture"] as byte[];
                    trip.IsUpcoming = Convert.ToBoolean(reader["IsUpcoming"]);
                    trip.IsScheduled = Convert.ToBoolean(reader["IsScheduled"]);
                    trip.IsCustomized = Convert.ToBoolean(reader["IsCustomized"]);
                }
                conn.Close();
            });
            return trip;
        }

        /// <summary>
        /// Returns the trips flagged IsUpcoming, earliest DateStart first. Picture is not selected
        /// and stays unset on every result.
        /// </summary>
        public async Task<List<Trip>> GetUpcomingTrips()
        {
            List<Trip> trips = new List<Trip>();
            await Task.Run(() =>
            {
                using var conn = new SqlConnection(Resources.ConnectionString);
                conn.Open();
                SqlCommand command = new SqlCommand("Select Id,Title,DateStart,TimeStart,DateEnd,Days,TicketRate,DiscountPercentage,IsUpcoming,IsScheduled,IsCustomized from Trip where IsUpcoming=@IsUpcoming order by DateStart", conn);
                command.Parameters.Add("@IsUpcoming", SqlDbType.Bit).Value = true;
                SqlDataReader reader = command.ExecuteReader();
                while (reader.Read())
                {
                    trips.Add(new Trip()
                    {
                        Id = Convert.ToInt32(reader["Id"]),
                        Title = reader["Title"].ToString(),
                        DateStart = Convert.ToDateTime(reader["DateStart"]),
                        TimeStart = TimeSpan.Parse(reader["TimeStart"].ToString()),
                        DateEnd = Convert.ToDateTime(reader["DateEnd"]),
                        Days = Convert.ToInt32(reader["Days"]),
                        TicketRate = Convert.ToInt32(reader["TicketRate"]),
                        DiscountPercentage = Convert.ToInt32(reader["DiscountPercentage"]),
                        IsUpcoming = Convert.ToBoolean(reader["IsUpcoming"]),
                        IsScheduled = Convert.ToBoolean(reader["IsScheduled"]),
                        IsCustomized = Convert.ToBoolean(reader["IsCustomized"])
                    });
                }
                conn.Close();
            });
            return trips;
        }

        /// <summary>
        /// Returns one picture per upcoming trip, using the same filter and DateStart ordering as
        /// GetUpcomingTrips. A trip with no picture adds a null entry instead of being skipped, so
        /// the number of entries equals the number of upcoming trips.
        /// </summary>
        public async Task<List<byte[]>> GetUpcomingTripImages()
        {
            List<byte[]> tripImages = new List<byte[]>();
            await Task.Run(() =>
            {
                using var conn = new SqlConnection(Resources.ConnectionString);
                conn.Open();
                SqlCommand command = new SqlCommand("Select Picture from Trip where IsUpcoming=@IsUpcoming order by DateStart", conn);
                command.Parameters.Add("@IsUpcoming", SqlDbType.Bit).Value = true;
                SqlDataReader reader = command.ExecuteReader();
                while (reader.Read())
                {
                    tripImages.Add(reader["Picture"] as byte[]);
                }
                conn.Close();
            });
            return tripImages;
        }

        /// <summary>
        /// Returns the trips a user has booked, newest booking first. The join yields one row per
        /// matching booking, so a user with two bookings on the same trip gets that trip twice.
        /// </summary>
        public async Task<List<Trip>> GetTripsByUser(String userId)
        {
            List<Trip> trips = new List<Trip>();
            await Task.Run(() =>
            {
                using var conn = new SqlConnection(Resources.ConnectionString);
                conn.Open();
                SqlCommand command = new SqlCommand("Select Trip.Id,Trip.Title,Trip.DateStart,Trip.TimeStart,Trip.DateEnd,Trip.Days,Trip.TicketRate,Trip.DiscountPercentage,Trip.IsUpcoming,Trip.IsScheduled,Trip.IsCustomized from Trip join Booking on Booking.TripId=Trip.Id and UserId=@UserId order by Booking.DateTime desc", conn);
                command.Parameters.Add("@UserId", SqlDbType.VarChar).Value = userId;
                SqlDataReader reader = command.ExecuteReader();
                while (reader.Read())
                {
                    // Columns are read by their bare names, because the Trip. prefixes in the
                    // select list do not appear in the reader's column names.
                    trips.Add(new Trip()
                    {
                        Id = Convert.ToInt32(reader["Id"]),
                        Title = reader["Title"].ToString(),
                        DateStart = Convert.ToDateTime(reader["DateStart"]),
                        TimeStart = TimeSpan.Parse(reader["TimeStart"].ToString()),
                        DateEnd = Convert.ToDateTime(reader["DateEnd"]),
                        Days = Convert.ToInt32(reader["Days"]),
                        TicketRate = Convert.ToInt32(reader["TicketRate"]),
                        DiscountPercentage = Convert.ToInt32(reader["DiscountPercentage"]),
                        IsUpcoming = Convert.ToBoolean(reader["IsUpcoming"]),
                        IsScheduled = Convert.ToBoolean(reader["IsScheduled"]),
                        IsCustomized = Convert.ToBoolean(reader["IsCustomized"])
                    });
                }
                conn.Close();
            });
            return trips;
        }

        /// <summary>
        /// Uses the same columns and mapping as GetUpcomingTrips but filters on IsScheduled. A trip
        /// flagged both upcoming and scheduled appears in both lists.
        /// </summary>
        public async Task<List<Trip>> GetScheduledTrips()
        {
            List<Trip> trips = new List<Trip>();
            await Task.Run(() =>
            {
                using var conn = new SqlConnection(Resources.ConnectionString);
                conn.Open();
                SqlCommand command = new SqlCommand("Select Id,Title,DateStart,TimeStart,DateEnd,Days,TicketRate,DiscountPercentage,IsUpcoming,IsScheduled,IsCustomized from Trip where IsScheduled=@IsScheduled order by DateStart", conn);
                command.Parameters.Add("@IsScheduled", SqlDbType.Bit).Value = true;
                SqlDataReader reader = command.ExecuteReader();
                while (reader.Read())
                {
                    trips.Add(new Trip()
                    {
                        Id = Convert.ToInt32(reader["Id"]),
                        Title = reader["Title"].ToString(),
                        DateStart = Convert.ToDateTime(reader["DateStart"]),
                        TimeStart = TimeSpan.Parse(reader["TimeStart"].ToString()),
                        DateEnd = Convert.ToDateTime(reader["DateEnd"]),
                        Days = Convert.ToInt32(reader["Days"]),
                        TicketRate = Convert.ToInt32(reader["TicketRate"]),
                        DiscountPercentage = Convert.ToInt32(reader["DiscountPercentage"]),
                        IsUpcoming = Convert.ToBoolean(reader["IsUpcoming"]),
                        IsScheduled = Convert.ToBoolean(reader["IsScheduled"]),
                        IsCustomized = Convert.ToBoolean(reader["IsCustomized"])
                    });
                }
                conn.Close();
            });
            return trips;
        }

        /// <summary>
        /// Inserts a trip and returns the Id the database generated, read back through the OUTPUT
        /// Inserted.Id clause. The method returns 0 only when no row comes back. Picture is not
        /// part of the insert.
        /// </summary>
        public async Task<Int32> CreateTrip(Trip trip)
        {
            int tripId = 0;
            await Task.Run(() =>
            {
                using var conn = new SqlConnection(Resources.ConnectionString);
                conn.Open();
                SqlCommand command = new SqlCommand("Insert into Trip (Title,DateStart,TimeStart,DateEnd,Days,TicketRate,DiscountPercentage,IsUpcoming,IsScheduled,IsCustomized) OUTPUT Inserted.Id Values(@Title,@DateStart,@TimeStart,@DateEnd,@Days,@TicketRate,@DiscountPercentage,@IsUpcoming,@IsScheduled,@IsCustomized)", conn);
                command.Parameters.Add("@Title", SqlDbType.VarChar).Value = trip.Title;
                // DateStart and DateEnd are sent as SqlDbType.Date, so any time-of-day part of
                // these DateTime values is not stored. The start time travels separately in
                // TimeStart.
                command.Parameters.Add("@DateStart", SqlDbType.Date).Value = trip.DateStart;
                command.Parameters.Add("@TimeStart", SqlDbType.Time).Value = trip.TimeStart;
                command.Parameters.Add("@DateEnd", SqlDbType.Date).Value = trip.DateEnd;
                command.Parameters.Add("@Days", SqlDbType.Int).Value = trip.Days;
                command.Parameters.Add("@TicketRate", SqlDbType.Int).Value = trip.TicketRate;
                command.Parameters.Add("@DiscountPercentage", SqlDbType.Int).Value = trip.DiscountPercentage;
                command.Parameters.Add("@IsUpcoming", SqlDbType.Bit).Value = trip.IsUpcoming;
                command.Parameters.Add("@IsScheduled", SqlDbType.Bit).Value = trip.IsScheduled;
                command.Parameters.Add("@IsCustomized", SqlDbType.Bit).Value = trip.IsCustomized;
                // ExecuteReader is used because the OUTPUT clause returns the new Id as a result
                // set rather than as a row count.
                SqlDataReader reader = command.ExecuteReader();
                while (reader.Read())
                {
                    tripId = Convert.ToInt32(reader["Id"]);
                }
                conn.Close();
            });
            return tripId;
        }
    }
}
