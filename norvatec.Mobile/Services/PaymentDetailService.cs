/*
 * Stores and fetches the payment figures of a booking in SQL Server's PaymentDetail table. Create
 * and Update both go through Execute, which binds every PaymentDetail field as a parameter, so the
 * two statements must name exactly the parameters Execute supplies. Each call opens its own
 * connection inside Task.Run, and database errors propagate to the awaiting caller.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Threading.Tasks;
using norvatec.Mobile.Models;
using norvatec.Mobile.Properties;

namespace norvatec.Mobile.Services
{
    public class PaymentDetailService
    {
        /// <summary>
        /// Adds a new row and returns OK only after the insert has run.
        /// </summary>
        public async Task<String> CreatePaymentDetail(PaymentDetail paymentDetail)
        {
            await Execute("Insert into PaymentDetail (BookingId,SeparateRoomCharges,Discount,TotalAmount,RemainingAmount,PaidAmount) Values(@BookingId,@SeparateRoomCharges,@Discount,@TotalAmount,@RemainingAmount,@PaidAmount)", paymentDetail);
            return "OK";
        }

        /// <summary>
        /// Rewrites all the amounts of the row whose BookingId matches. If no row matches, nothing
        /// changes and OK is still returned.
        /// </summary>
        public async Task<String> UpdatePaymentDetail(PaymentDetail paymentDetail)
        {
            await Execute("Update PaymentDetail set SeparateRoomCharges=@SeparateRoomCharges,Discount=@Discount,TotalAmount=@TotalAmount,RemainingAmount=@RemainingAmount,PaidAmount=@PaidAmount where BookingId=@BookingId", paymentDetail);
            return "OK";
        }

        /// <summary>
        /// Never returns null. With no matching row, the object keeps a null BookingId and zero
        /// amounts, which is how absence shows.
        /// </summary>
        public async Task<PaymentDetail> GetPaymentDetailByBookingId(string bookingId)
        {
            PaymentDetail paymentDetail = new PaymentDetail();
            await Task.Run(() =>
            {
                using var conn = new SqlConnection(Resources.ConnectionString);
                conn.Open();
                SqlCommand command = new SqlCommand("Select * from PaymentDetail where BookingId=@BookingId", conn);
                command.Parameters.Add("@BookingId", SqlDbType.VarChar).Value = bookingId;
                SqlDataReader reader = command.ExecuteReader();
                // Fields are assigned over the same object, so with duplicate rows the last one
                // read wins.
                while (reader.Read())
                {
                    paymentDetail.BookingId = bookingId;
                    paymentDetail.SeparateRoomCharges = Convert.ToInt32(reader["SeparateRoomCharges"]);
                    paymentDetail.Discount = Convert.ToInt32(reader["Discount"]);
                    paymentDetail.TotalAmount = Convert.ToInt32(reader["TotalAmount"]);
                    paymentDetail.RemainingAmount = Convert.ToInt32(reader["RemainingAmount"]);
                    paymentDetail.PaidAmount = Convert.ToInt32(reader["PaidAmount"]);
                }
                conn.Close();
            });
            return paymentDetail;
        }

        /// <summary>
        /// Binds all six fields for either statement; in the update, BookingId serves only to pick
        /// the row in the WHERE clause.
        /// </summary>
        async Task Execute(string sql, PaymentDetail paymentDetail)
        {
            await Task.Run(() =>
            {
                using var conn = new SqlConnection(Resources.ConnectionString);
                conn.Open();
                SqlCommand command = new SqlCommand(sql, conn);
                command.Parameters.Add("@BookingId", SqlDbType.VarChar).Value = paymentDetail.BookingId;
                command.Parameters.Add("@SeparateRoomCharges", SqlDbType.Int).Value = paymentDetail.SeparateRoomCharges;
                command.Parameters.Add("@Discount", SqlDbType.Int).Value = paymentDetail.Discount;
                command.Parameters.Add("@TotalAmount", SqlDbType.Int).Value = paymentDetail.TotalAmount;
                command.Parameters.Add("@RemainingAmount", SqlDbType.Int).Value = paymentDetail.RemainingAmount;
                command.Parameters.Add("@PaidAmount", SqlDbType.Int).Value = paymentDetail.PaidAmount;
                command.ExecuteNonQuery();
                conn.Close();
            });
        }
    }
}
