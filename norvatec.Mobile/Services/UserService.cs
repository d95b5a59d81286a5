/*
 * Reads and writes rows of the [User] table in SQL Server directly from the app, keyed by the
 * Mobile column. Every method opens its own connection from the configured connection string
 * inside Task.Run, so the blocking ADO.NET calls stay off the caller's thread. All values are
 * passed as typed parameters, never concatenated into the SQL. Only the insert converts SQL errors
 * into returned text; the read and update let failures reach the awaiting caller.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Threading.Tasks;
using norvatec.Mobile.Models;

namespace norvatec.Mobile.Services
{
    public class UserService
    {
        public async Task<User> GetUserById(string userId)
        {
            // When no row matches, this freshly constructed User is returned unchanged rather than
            // null, so callers must inspect its fields to detect a missing user.
            var user = new User();
            await Task.Run(() =>
            {
                using SqlConnection sqlConnection = new SqlConnection(Properties.Resources.ConnectionString);
                sqlConnection.Open();

                string sqlStatement = "Select * from [User] where Mobile=@Mobile";

                SqlCommand sqlCommand = new SqlCommand(sqlStatement, sqlConnection);
                // userId is matched against the Mobile column, so it must be the mobile number.
                sqlCommand.Parameters.Add("@Mobile", SqlDbType.VarChar).Value = userId;

                var sqlDataReader = sqlCommand.ExecuteReader();

                // If several rows match, each overwrites the previous one and the last row read
                // wins. ToString on a NULL column yields an empty string, and the as cast leaves
                // Picture null for a NULL column.
                while (sqlDataReader.Read())
                {
                    user.Mobile = userId;
                    user.FullName = sqlDataReader["FullName"].ToString();
                    user.Email = sqlDataReader["Email"].ToString();
                    user.City = sqlDataReader["City"].ToString();
                    user.Picture = sqlDataReader["Picture"] as byte[];
                    user.DateTime = Convert.ToDateTime(sqlDataReader["DateTime"]);
                    user.FirebaseMessagingToken = sqlDataReader["FirebaseMessagingToken"].ToString();
                    user.IsBlocked = Convert.ToBoolean(sqlDataReader["IsBlocked"]);
                }

                sqlConnection.Close();
            });

            return user;
        }
        public async Task<string> RegisterUser(User user)
        {
            try
            {
                // The insert leaves Picture out, so a new user has none until UpdateUser supplies
                // one. Exceptions thrown inside Task.Run are rethrown at this await, which is what
                // lets the SqlException catch below see them.
                await Task.Run(() =>
                {
                    using SqlConnection sqlConnection = new SqlConnection(Properties.Resources.ConnectionString);
                    sqlConnection.Open();

                    string sqlStatement = "Insert into [User] (Mobile,FullName,Email,City,DateTime,FirebaseMessagingToken,IsBlocked) Values(@Mobile,@FullName,@Email,@City,@DateTime,@FirebaseMessagingToken,@IsBlocked)";

                    SqlCommand sqlCommand = new SqlCommand(sqlStatement, sqlConnection);
                    sqlCommand.Parameters.Add("@Mobile", SqlDbType.VarChar).Value = user.Mobile;
                    sqlCommand.Parameters.Add("@FullName", SqlDbType.VarChar).Value = user.FullName;
                    sqlCommand.Parameters.Add("@Email", SqlDbType.VarChar).Value = user.Email;
                    sqlCommand.Parameters.Add("@City", SqlDbType.VarChar).Value = user.City;
                    sqlCommand.Parameters.Add("@DateTime", SqlDbType.DateTime).Value = user.DateTime;
                    sqlCommand.Parameters.Add("@FirebaseMessagingToken", SqlDbType.VarChar).Value = user.FirebaseMessagingToken;
                    sqlCommand.Parameters.Add("@IsBlocked", SqlDbType.Bit).Value = user.IsBlocked;

                    sqlCommand.ExecuteNonQuery();

                    sqlConnection.Close();
                });
            }
            catch (SqlException ex)
            {
                // Error number 2627 is reported as an existing user, and every other SQL error
                // returns its own message text. Non-SQL exceptions are not caught and propagate to
                // the caller.
                if (ex.Number == 2627)
                    return "User already exists.";
                else
                    return ex.Message;
            }
            return "OK";
        }
        public async Task<string> UpdateUser(string userId, User user)
        {
            await Task.Run(() =>
            {
                using SqlConnection sqlConnection = new SqlConnection(Properties.Resources.ConnectionString);
                sqlConnection.Open();

                // The Picture assignment is included only when a picture is supplied, so a null
                // Picture keeps the stored one. The @Picture parameter is added under the same
                // condition, so the SQL and the parameter list always match. Mobile and IsBlocked
                // are never changed here.
                string sqlStatement = "Update [User] set " +
                        "FullName=@FullName," +
                        "Email=@Email," +
                        "City=@City" +
                        (user.Picture == null ? "" : ",Picture=@Picture") +
                        ",FirebaseMessagingToken=@FirebaseMessagingToken where Mobile=@Mobile";

                SqlCommand sqlCommand = new SqlCommand(sqlStatement, sqlConnection);
                sqlCommand.Parameters.Add("@Mobile", SqlDbType.VarChar).Value = userId;
                sqlCommand.Parameters.Add("@FullName", SqlDbType.VarChar).Value = user.FullName;
                sqlCommand.Parameters.Add("@Email", SqlDbType.VarChar).Value = user.Email;
                sqlCommand.Parameters.Add("@City", SqlDbType.VarChar).Value = user.City;

                if (user.Picture != null)
                    sqlCommand.Parameters.Add("@Picture", SqlDbType.Image).Value = user.Picture;

                sqlCommand.Parameters.Add("@FirebaseMessagingToken", SqlDbType.VarChar).Value = user.FirebaseMessagingToken;

                sqlCommand.ExecuteNonQuery();

                sqlConnection.Close();
            });

            // Returns "OK" even when no row matched userId, because the affected-row count is
            // ignored. SQL errors are not caught and surface at the caller's await.
            return "OK";
        }
    }
}
