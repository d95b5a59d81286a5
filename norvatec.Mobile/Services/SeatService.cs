/*
 * Reads and changes seat availability for a trip in the Seat table. Listing returns every seat of
 * the trip. Booking and unbooking each run one UPDATE keyed by trip id and seat number and report
 * the outcome as a string, where "OK" means success. Every method opens a fresh connection on a
 * Task.Run worker.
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
    public class SeatService
    {
        public async Task<List<Seat>> GetSeatsByTripId(int tripId)
        {
            List<Seat> seats = new List<Seat>();
            await Task.Run(() =>
            {
                using var conn = new SqlConnection(Resources.ConnectionString);
                conn.Open();
                SqlCommand command = new SqlCommand("Select * from Seat where TripId=@TripId", conn);
                command.Parameters.Add("@TripId", SqlDbType.Int).Value = tripId;
                SqlDataReader reader = command.ExecuteReader();
                while (reader.Read())
                {
                    // TripId is filled from the argument rather than read from the row.
                    seats.Add(new Seat()
                    {
                        Id = Convert.ToInt32(reader["Id"]),
                        TripId = tripId,
                        Number = Convert.ToInt32(reader["Number"]),
                        IsAvailable = Convert.ToBoolean(reader["IsAvailable"])
                    });
                }
                conn.Close();
            });
            return seats;
        }

        public async Task<String> BookSeatByNumberAndTripId(int tripId, int seatNumber)
        {
            int booked = 0;
            await Task.Run(() =>
            {
                using var conn = new SqlConnection(Resources.ConnectionString);
                conn.Open();
                // The IsAvailable=1 condition makes the check and the change a single statement. A
                // seat that is already taken matches no row, so nothing is updated.
                SqlCommand command = new SqlCommand("Update Seat set IsAvailable=@IsAvailable where TripId=@TripId and Number=@SeatNumber and IsAvailable=1", conn);
                command.Parameters.Add("@TripId", SqlDbType.Int).Value = tripId;
                command.Parameters.Add("@SeatNumber", SqlDbType.Int).Value = seatNumber;
                command.Parameters.Add("@IsAvailable", SqlDbType.Bit).Value = false;
                // ExecuteNonQuery returns the number of rows changed. A result of 0 means no
                // available seat matched, for example seat 12 already booked or not present on
                // that trip, and that produces the "already booked" message.
                booked = command.ExecuteNonQuery();
                conn.Close();
            });
            return booked > 0 ? "OK" : "Seat #" + seatNumber + " is already booked.";
        }

        public async Task<String> UnbookSeatByNumberAndTripId(int tripId, int seatNumber)
        {
            await Task.Run(() =>
            {
                using var conn = new SqlConnection(Resources.ConnectionString);
                conn.Open();
                // Unlike booking, this statement has no availability condition and its row count
                // is ignored. The result is therefore "OK" even when no seat with that number
                // exists.
                SqlCommand command = new SqlCommand("Update Seat set IsAvailable=@IsAvailable where TripId=@TripId and Number=@SeatNumber", conn);
                command.Parameters.Add("@TripId", SqlDbType.Int).Value = tripId;
                command.Parameters.Add("@SeatNumber", SqlDbType.Int).Value = seatNumber;
                command.Parameters.Add("@IsAvailable", SqlDbType.Bit).Value = true;
                command.ExecuteNonQuery();
                conn.Close();
            });
            return "OK";
        }
    }
}
