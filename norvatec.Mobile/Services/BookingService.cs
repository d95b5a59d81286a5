/*
 * Reads and writes rows of the Booking table in SQL Server through ADO.NET, copying each row's
 * columns to and from Booking objects. Every method opens its own connection from the shared
 * Resources.ConnectionString inside Task.Run, so the blocking database calls run on a pool thread
 * while the caller awaits. No state is kept between calls, so the methods can be called in any
 * order. Reads filter by user id or booking id, while writes either insert a full row or change
 * only the Status column. Database and conversion errors surface as exceptions from the awaited
 * task.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using norvatec.Mobile.Models;
using norvatec.Mobile.Properties;
using System.Data.SqlClient;


namespace norvatec.Mobile.Services
{
    public class BookingService
    {
        /// <summary>
        /// Returns every booking for userId, newest DateTime first, or an empty list when the user
        /// has none. The list is filled inside the lambda and returned only after the await, so the
        /// caller never sees it half filled.
        /// </summary>
        public async Task<List<Booking>> GetBookingsByUser(String userId)
        {
            List<Booking> bookings = new List<Booking>();

            await Task.Run(() =>
            {
                using SqlConnection _connection = new SqlConnection(Resources.ConnectionString);
                _connection.Open();

                SqlCommand command = new SqlCommand("Select * from Booking where UserId=@UserId order by DateTime desc",_connection);
                command.Parameters.Add("@UserId", System.Data.SqlDbType.VarChar).Value = userId;

                SqlDataReader reader =command.ExecuteReader();

                while (reader.Read())
                {
                    // Columns are read by name. Convert.ToInt32 and Convert.ToDateTime throw on a
                    // NULL (DBNull) column, while ToString turns NULL into an empty string, so
                    // only the string fields tolerate NULLs.
                    Booking booking = new Booking()
                    {
                        Id = reader["Id"].ToString(),
                        TripId = Convert.ToInt32(reader["TripId"]),
                        UserId = reader["UserId"].ToString(),
                        DateTime = Convert.ToDateTime(reader["DateTime"]),
                        NoOfSeats = Convert.ToInt32(reader["NoOfSeats"]),
                        SeatNumbers = reader["SeatNumbers"].ToString(),
                        DepartureDate = Convert.ToDateTime(reader["DepartureDate"]),
                        DepartureTime = TimeSpan.Parse(reader["DepartureTime"].ToString()),
                        DepartureCity = reader["DepartureCity"].ToString(),
                        Status = reader["Status"].ToString(),
                    };

                    bookings.Add(booking);
                }
                // The using declaration also disposes the connection when the lambda ends,
                // including when an exception skips this Close.
                _connection.Close();

            });

            return bookings;
        }
        /// <summary>
        /// Returns a new Booking with default fields, not null, when no row has the id. If several
        /// rows match, each one overwrites the last, and with descending DateTime order the oldest
        /// row's values remain.
        /// </summary>
        public async Task<Booking> GetBookingById(String bookingId)
        {
            Booking booking = new Booking();

            await Task.Run(() =>
            {
                using SqlConnection _connection = new SqlConnection(Resources.ConnectionString);
                _connection.Open();

                SqlCommand command = new SqlCommand("Select * from Booking where Id=@Id order by DateTime desc", _connection);
                command.Parameters.Add("@Id", System.Data.SqlDbType.VarChar).Value = bookingId;

                SqlDataReader reader = command.ExecuteReader();

                while (reader.Read())
                {
                    booking.Id = reader["Id"].ToString();
                    booking.TripId = Convert.ToInt32(reader["TripId"]);
                    booking.UserId = reader["UserId"].ToString();
                    booking.DateTime = Convert.ToDateTime(reader["DateTime"]);
                    booking.NoOfSeats = Convert.ToInt32(reader["NoOfSeats"]);
                    booking.SeatNumbers = reader["SeatNumbers"].ToString();
                    booking.DepartureDate = Convert.ToDateTime(reader["DepartureDate"]);
                    booking.DepartureTime = TimeSpan.Parse(reader["DepartureTime"].ToString());
                    booking.DepartureCity = reader["DepartureCity"].ToString();
                    booking.Status = reader["Status"].ToString();

                }
                _connection.Close();

            });

            return booking;
        }
        /// <summary>
        /// Inserts every Booking field as one row, and the caller must supply Id because nothing
        /// here generates it. "OK" is returned only after ExecuteNonQuery completes; a failure such
        /// as a duplicate key throws from the await instead.
        /// </summary>
        public async Task<String> CreateBooking(Booking booking)
        {
            await Task.Run(() =>
            {
                using SqlConnection _connection = new SqlConnection(Resources.ConnectionString);
                _connection.Open();

                SqlCommand command = new SqlCommand("Insert into Booking " +
                                                    "(Id,TripId,UserId,DateTime,NoOfSeats,SeatNumbers,DepartureDate,DepartureTime,DepartureCity,Status) " +
                                                    "values(@Id,@TripId,@UserId,@DateTime,@NoOfSeats,@SeatNumbers,@DepartureDate,@DepartureTime,@DepartureCity,@Status)"
                                                    , _connection);
                command.Parameters.Add("@Id", System.Data.SqlDbType.VarChar).Value = booking.Id;
                command.Parameters.Add("@TripId", System.Data.SqlDbType.Int).Value = booking.TripId;
                command.Parameters.Add("@UserId", System.Data.SqlDbType.VarChar).Value = booking.UserId;
                command.Parameters.Add("@DateTime", System.Data.SqlDbType.DateTime).Value = booking.DateTime;
                command.Parameters.Add("@NoOfSeats", System.Data.SqlDbType.Int).Value = booking.NoOfSeats;
                command.Parameters.Add("@SeatNumbers", System.Data.SqlDbType.VarChar).Value = booking.SeatNumbers;
                // SqlDbType.Date keeps only the day part of DepartureDate, and SqlDbType.Time
                // stores DepartureTime as a time of day.
                command.Parameters.Add("@DepartureDate", System.Data.SqlDbType.Date).Value = booking.DepartureDate;
                command.Parameters.Add("@DepartureTime", System.Data.SqlDbType.Time).Value = booking.DepartureTime;
                command.Parameters.Add("@DepartureCity", System.Data.SqlDbType.VarChar).Value = booking.DepartureCity;
                command.Parameters.Add("@Status", System.Data.SqlDbType.VarChar).Value = booking.Status;

                command.ExecuteNonQuery();
                _connection.Close();

            });

            return "OK";

            
        }
        /// <summary>
        /// Marks the booking cancelled by setting Status to the fixed text "Booking Cancelled"
        /// rather than deleting the row, so it still appears in GetBookingsByUser. "OK" comes back
        /// even when no row has the id, because the affected-row count is ignored.
        /// </summary>
        public async Task<String> CancelBookingById(String bookingId)
        {
            await Task.Run(() => {


                using SqlConnection _connection = new SqlConnection(Resources.ConnectionString);
                _connection.Open();

                SqlCommand command = new SqlCommand("Update Booking set Status=@Status where Id=@Id", _connection);
                command.Parameters.Add("@Id", System.Data.SqlDbType.VarChar).Value = bookingId;
                command.Parameters.Add("@Status", System.Data.SqlDbType.VarChar).Value = "Booking Cancelled";

                command.ExecuteNonQuery();
                _connection.Close();

            });

            return "OK";

        }
        /// <summary>
        /// Runs the same update as CancelBookingById with caller-chosen status text, so passing
        /// "Booking Cancelled" gives the same result; an unknown id likewise still returns "OK".
        /// </summary>
        public async Task<String> UpdateStatusById(String bookingId, String status)
        {
            await Task.Run(() => {


                using SqlConnection _connection = new SqlConnection(Resources.ConnectionString);
                _connection.Open();

                SqlCommand command = new SqlCommand("Update Booking set Status=@Status where Id=@Id", _connection);
                command.Parameters.Add("@Id", System.Data.SqlDbType.VarChar).Value = bookingId;
                command.Parameters.Add("@Status", System.Data.SqlDbType.VarChar).Value = status;

                command.ExecuteNonQuery();
                _connection.Close();

            });

            return "OK";

        }
    }
}
