/*
 * Reads and writes chat data directly against SQL Server with ADO.NET, opening a fresh connection
 * from the resource connection string on every call. Each method runs its blocking queries inside
 * Task.Run, so callers can await them without stalling their own thread. GetConversationByUser
 * finds or creates the user's single thread, and its Id then feeds GetConversationMessages and
 * SendMessage. Database exceptions propagate to the awaiting caller.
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
    public class ConversationService
    {
        /// <summary>
        /// Returns the user's conversation, creating one titled Live Chat when none exists, so the
        /// result is never null unless a query throws.
        /// </summary>
        public async Task<Conversation> GetConversationByUser(string userId)
        {
            Conversation conversation = null;
            await Task.Run(() =>
            {
                using var conn = new SqlConnection(Resources.ConnectionString);
                conn.Open();
                SqlCommand command = new SqlCommand("Select * from Conversation where UserId=@UserId", conn);
                command.Parameters.Add("@UserId", SqlDbType.VarChar).Value = userId;
                SqlDataReader reader = command.ExecuteReader();
                // If several rows match, each one overwrites the last, so the final row read wins.
                while (reader.Read())
                {
                    conversation = new Conversation()
                    {
                        Id = Convert.ToInt32(reader["Id"]),
                        UserId = userId,
                        Title = reader["Title"].ToString(),
                        DateTime = Convert.ToDateTime(reader["DateTime"])
                    };
                }
                // The reader must be closed before the same connection runs the insert, because
                // one connection allows only one open reader by default.
                reader.Close();

                if (conversation == null)
                {
                    conversation = new Conversation() { UserId = userId, Title = "Live Chat", DateTime = DateTime.Now };
                    // OUTPUT Inserted.Id returns the new identity value, which ExecuteScalar reads
                    // so the returned object carries its database Id.
                    command = new SqlCommand("Insert into Conversation (UserId,Title,DateTime) OUTPUT Inserted.Id Values(@UserId,@Title,@DateTime)", conn);
                    command.Parameters.Add("@UserId", SqlDbType.VarChar).Value = userId;
                    command.Parameters.Add("@Title", SqlDbType.VarChar).Value = conversation.Title;
                    command.Parameters.Add("@DateTime", SqlDbType.DateTime).Value = conversation.DateTime;
                    conversation.Id = Convert.ToInt32(command.ExecuteScalar());
                }
                conn.Close();
            });
            return conversation;
        }

        /// <summary>
        /// Returns the thread's messages oldest first; an unknown id gives an empty list, not null.
        /// </summary>
        public async Task<List<ConversationMessage>> GetConversationMessages(int conversationId)
        {
            List<ConversationMessage> messages = new List<ConversationMessage>();
            await Task.Run(() =>
            {
                using var conn = new SqlConnection(Resources.ConnectionString);
                conn.Open();
                SqlCommand command = new SqlCommand("Select * from ConversationMessage where ConversationId=@ConversationId order by DateTime", conn);
                command.Parameters.Add("@ConversationId", SqlDbType.Int).Value = conversationId;
                SqlDataReader reader = command.ExecuteReader();
                while (reader.Read())
                {
                    messages.Add(new ConversationMessage()
                    {
                        Id = Convert.ToInt32(reader["Id"]),
                        ConversationId = conversationId,
                        Message = reader["Message"].ToString(),
                        DateTime = Convert.ToDateTime(reader["DateTime"]),
                        IsFromUser = Convert.ToBoolean(reader["IsFromUser"])
                    });
                }
                conn.Close();
            });
            return messages;
        }

        /// <summary>
        /// Inserts one message using its own DateTime and IsFromUser. It returns OK after the
        /// insert, while a failure throws instead.
        /// </summary>
        public async Task<String> SendMessage(ConversationMessage message)
        {
            await Task.Run(() =>
            {
                using var conn = new SqlConnection(Resources.ConnectionString);
                conn.Open();
                SqlCommand command = new SqlCommand("Insert into ConversationMessage (ConversationId,Message,DateTime,IsFromUser) Values(@ConversationId,@Message,@DateTime,@IsFromUser)", conn);
                command.Parameters.Add("@ConversationId", SqlDbType.Int).Value = message.ConversationId;
                // NVarChar keeps non-ASCII message text, unlike the VarChar used for the ids.
                command.Parameters.Add("@Message", SqlDbType.NVarChar).Value = message.Message;
                command.Parameters.Add("@DateTime", SqlDbType.DateTime).Value = message.DateTime;
                command.Parameters.Add("@IsFromUser", SqlDbType.Bit).Value = message.IsFromUser;
                command.ExecuteNonQuery();
                conn.Close();
            });
            return "OK";
        }
    }
}
