/*
 * Data holder for a user's chat thread, which ConversationService reads and creates.
 */
using System;
using System.Collections.Generic;

namespace norvatec.Mobile.Models
{
    public class Conversation
    {
        public int Id { get; set; }
        public string UserId { get; set; }
        public string Title { get; set; }
        public DateTime DateTime { get; set; }
    }
}
