/*
 * One chat message in a thread; IsFromUser marks the messages the user wrote.
 */
using System;
using System.Collections.Generic;

namespace norvatec.Mobile.Models
{
    public class ConversationMessage
    {
        public int Id { get; set; }
        public int ConversationId { get; set; }
        public string Message { get; set; }
        public DateTime DateTime { get; set; }
        public bool IsFromUser { get; set; }
    }
}
