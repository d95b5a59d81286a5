/*
 * Looks up a coupon by code in SQL Server on a worker thread through Task.Run.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Threading.Tasks;
using norvatec.Mobile.Models;
using norvatec.Mobile.Properties;

namespace norvatec.Mobile.Services
{
    public class CouponService
    {
        /// <summary>
        /// Returns null when no coupon has the given code; the code is matched exactly as given,
        /// without trimming.
        /// </summary>
        public async Task<Coupon> GetCouponByCode(string code)
        {
            Coupon coupon = null;
            await Task.Run(() =>
            {
                using var conn = new SqlConnection(Resources.ConnectionString);
                conn.Open();
                SqlCommand command = new SqlCommand("Select * from Coupon where Code=@Code", conn);
                command.Parameters.Add("@Code", SqlDbType.VarChar).Value = code;
                SqlDataReader reader = command.ExecuteReader();
                // If several rows share the code, the last one read is returned.
                while (reader.Read())
                {
                    coupon = new Coupon()
                    {
                        Code = reader["Code"].ToString(),
                        Discount = Convert.ToInt32(reader["Discount"]),
                        Expiry = Convert.ToDateTime(reader["Expiry"]),
                        StartFrom = Convert.ToDateTime(reader["StartFrom"])
                    };
                }
                conn.Close();
            });
            return coupon;
        }
    }
}
